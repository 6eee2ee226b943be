/*
 * Carries login details to and from the V20 USER_LOGIN_INFO struct: CPM and CMS endpoints,
 * credentials, platform type, and a verification code with its image. Text fields go both ways,
 * but the image only comes back from the SDK, because ToStruct always sends no image.
 */
using System;
using System.Runtime.InteropServices;

namespace iVMS5200.Data
{
    /// <summary>
    /// 用户的登录信息
    /// </summary>
    public class UserLoginInfo
    {
        /// <summary>
        /// CPM ip地址
        /// </summary>
        public string sCPMAddress { get; set; }

        /// <summary>
        /// CPM端口号
        /// </summary>
        public UInt32 dwCPMPort { get; set; }

        /// <summary>
        /// CMS ip地址
        /// </summary>
        public string sCMSAddress { get; set; }

        /// <summary>
        /// CMS端口号
        /// </summary>
        public UInt32 dwCMSPort { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string sUserName { get; set; }

        /// <summary>
        /// 用户密码
        /// </summary>
        public string sPassword { get; set; }

        /// <summary>
        /// 平台类型
        /// </summary>
        public Enum.enumPlatformType dwPlatformType { get; set; }

        /// <summary>
        /// 保留字段，8字节对齐用
        /// </summary>
        public byte[] byRes = new byte[256];

        /// <summary>
        /// 验证码
        /// </summary>
        public string sVerificationCode { get; set; }

        /// <summary>
        /// 验证图片
        /// </summary>
        public Byte[] sVerificationCodeImage { get; set; }

        internal UserLoginInfo FromStruct(CSDK_V20.USER_LOGIN_INFO s_login_info)
        {
            sCPMAddress = s_login_info.sCPMAddress;
            dwCPMPort = s_login_info.dwCPMPort;
            sCMSAddress = s_login_info.sCMSAddress;
            dwCMSPort = s_login_info.dwCMSPort;
            sUserName = s_login_info.sUserName;
            sPassword = s_login_info.sPassword;
            dwPlatformType = (Enum.enumPlatformType)s_login_info.dwPlatformType;  
            sVerificationCode = s_login_info.sVerificationCode;

            // The image is copied out of unmanaged memory only when the pointer is set. Otherwise
            // sVerificationCodeImage keeps its earlier value, which is null on a new instance.
            if (IntPtr.Zero != s_login_info.pVerificationCodeImage)
            {
                // The managed array is sized by dwVerificationCodeImageLen and exactly that many
                // bytes are copied, so this length must match the buffer behind the pointer. A
                // length of 0 gives an empty array.
                sVerificationCodeImage = new Byte[s_login_info.dwVerificationCodeImageLen];
                Marshal.Copy(s_login_info.pVerificationCodeImage, sVerificationCodeImage, 0, Convert.ToInt32(s_login_info.dwVerificationCodeImageLen));
            }
           
            byRes = s_login_info.byRes;
            return this;
        }
        internal CSDK_V20.USER_LOGIN_INFO ToStruct()
        {
            CSDK_V20.USER_LOGIN_INFO s_login_info = new CSDK_V20.USER_LOGIN_INFO();
            s_login_info.sCPMAddress = sCPMAddress;
            s_login_info.dwCPMPort = dwCPMPort;
            s_login_info.sCMSAddress = sCMSAddress;
            s_login_info.dwCMSPort = dwCMSPort;
            s_login_info.sUserName = sUserName;
            s_login_info.sPassword = sPassword;
            // This uses a plain cast, so in the default unchecked context a negative enum value
            // wraps instead of throwing as Convert.ToUInt32 would.
            s_login_info.dwPlatformType = (UInt32)dwPlatformType;
            s_login_info.sVerificationCode = sVerificationCode;
            // Outgoing requests never carry an image: a zero pointer and a length of 0 are always
            // sent, whatever sVerificationCodeImage holds.
            s_login_info.pVerificationCodeImage = IntPtr.Zero;
            s_login_info.dwVerificationCodeImageLen = 0;
            s_login_info.byRes = (byRes == null) ? new byte[256] : byRes;
            // dwSize is written last, after byRes has been set to 256 zero bytes if it was null.
            s_login_info.dwSize = Convert.ToUInt32(Marshal.SizeOf(s_login_info));
            return s_login_info;
        }
    }
}
