/*
 * Declares the managed side of a native client library for a camera, alarm, parking and vehicle
 * platform: constants that size fixed buffers, sequential-layout structs that mirror the native
 * records, and static extern entry points that take those structs by reference. A caller
 * initialises the library and logs in to get an Int32 user handle. It then passes that handle to
 * the query, streaming, talk, broadcast, alarm, PTZ, parking and vehicle calls, which fill the ref
 * structs or return further handles for streams, talks, downloads and subscriptions. Paged results
 * come back as a count plus an IntPtr to a native array that the caller reads one record at a
 * time. The class keeps no state beyond constants, and each struct's byte layout follows only from
 * its field order, field types and SizeConst values.
 */
using System;
using System.Runtime.InteropServices;

namespace iVMS5200
{
    /// <summary>
    /// Holds only constants, nested structs and static extern methods, so it has no instances and
    /// nothing to keep in step at run time. Every extern is bound by name to an export of one
    /// native library. No DllImport here sets CharSet, CallingConvention or SetLastError, so string
    /// fields and string parameters marshal as ANSI and calls use the platform default convention.
    /// Marshal.GetLastWin32Error is not set by these calls, so error detail has to come from the
    /// returned Int32 or from iVMS_SDK_GetLastError.
    /// </summary>
    class CSDK_V20
    {
        //宏定义
        public const int MAX_CENTER = 128;
        /// <summary>
        /// Where these constants are used, they serve as SizeConst values, so each one fixes a byte
        /// count in a struct's marshaled layout rather than acting as a runtime limit. Changing one
        /// shifts every later field in each struct that uses it, and the native side would then
        /// read those fields at the wrong offsets.
        /// </summary>
        public const int MAX_AREA = 1024;
        /// <summary>
        /// Name buffers such as PLAT_AREAINFO.szName are 128 ANSI bytes inline, and that count
        /// includes the terminating zero. A longer managed string is cut to fit. Characters outside
        /// the single-byte range take more than one byte in the ANSI code page, so fewer of them
        /// fit.
        /// </summary>
        public const int MAX_NAME_LEN = 128;
        public const int MAX_DEVICE = 1024;
        public const int MAX_CAMERA = 3072;
        public const int MAX_IO = 2048;
        /// <summary>
        /// Key IDs and index codes all use 64 bytes. So a key read from a result record, such as
        /// PLAT_CAMERAINFO.szCameraKeyID, fits without loss into a request field of the same width,
        /// such as QUERY_REALSTREAM_URL_INFO.sCameraKeyID.
        /// </summary>
        public const int MAX_KEYID_LEN = 64;
        public const int IO_INDEXCODE_LEN = 128;
        /// <summary>
        /// Sizes PLAT_PTZPresetList. That struct therefore always marshals 256 PLAT_PTZPreset
        /// records of 196 bytes each (4 + 64 + 128), or 50,176 bytes, however many presets the
        /// camera actually has.
        /// </summary>
        public const int MAX_CYCLE_NUM = 256;
        /// <summary>
        /// Used well beyond addresses: many name, contact and plate-number fields below are also
        /// sized at 128 bytes through this constant.
        /// </summary>
        public const int ADDRESS_MAX_LEN = 128;
        public const int LOGIN_USERNAME_MAX_LEN = 64;
        public const int LOGIN_PASSWD_MAX_LEN = 64;
        public const int LOGIN_VERIFICATIONCODE_MAX_LEN = 64;
        /// <summary>
        /// Gives QUERY_REALSTREAM_URL_INFO.sUrl 256 bytes, so a returned URL can hold at most 255
        /// single-byte characters before the terminator.
        /// </summary>
        public const int URL_MAX_LEN = 256;
        /// <summary>
        /// Most request structs end with a 256-byte byRes. A ByValArray field is laid out as
        /// exactly SizeConst elements inline, and the marshaler expects the managed array to match.
        /// Allocating new byte[RESERVE_MAX_LEN] meets the layout.
        /// </summary>
        public const int RESERVE_MAX_LEN = 256;
        public const int RESERVE_LEN_8 = 8;
        public const int RESERVE_LEN_16 = 16;
        public const int RESERVE_LEN_32 = 32;
        /// <summary>
        /// Despite the name, this constant also sets a real element count:
        /// PLATFORM_CAPABILITY.SubSysInfo holds 64 SUBSYSINFO records, each 260 bytes.
        /// </summary>
        public const int RESERVE_LEN_64 = 64;
        /// <summary>
        /// Also sizes USER_CAPABILITY.resourceIds, which holds 128 Int32 slots (512 bytes) rather
        /// than reserved space.
        /// </summary>
        public const int RESERVE_LEN_128 = 128;
        /// <summary>
        /// Sets the capacity of the subscription lists: up to 256 alarm types in
        /// SUBSCRIBE_ES_ALARM_INFO and SUBSCRIBE_PES_ALARM_INFO, and 256 camera entries in
        /// SUBSCRIBE_ES_LPR_INFO.
        /// </summary>
        public const int RESERVE_LEN_256 = 256;

        //2.0新增
        public const int MAX_PARKINGLOT = 32;
        public const int MAX_GATEWAY = 128;
        public const int MAX_DISPLAY_CONTENT = 256;
        public const int MAX_LOG_REMARK_LEN = 256;


        //数组长度
        public const int ARRAY_LEN_32 = 32;
        public const int ARRAY_LEN_64 = 64;
        /// <summary>
        /// Serves as a string length in some structs (PARKINGLOT_INFO.sParkingLotName) and as an
        /// element count in others: PARKINGLOT_INFO.stGatewayInfo holds 128 complete GATEWAY_INFO
        /// records inline.
        /// </summary>
        public const int ARRAY_LEN_128 = 128;
        public const int ARRAY_LEN_256 = 256;
        /// <summary>
        /// Used as a record count in PLATFORM_VERSION.SubSystems (32 SUBSYSTEM entries) and as a
        /// byte count in the reserve fields of the platform-config structs.
        /// </summary>
        public const int VERSION_LEN_32 = 32;

        //2.0新增
        public const int PLATFORM_CONTENT_LEN_32 = 64;

        //平台数量
        public const int MAX_PLATFORM_COUNT = 32;

        //--------------------------------------------------------------------------
        //公共接口 SDK初始化、用户登录注销等，接口返回: int,成功: 0,失败：错误码
        //--------------------------------------------------------------------------
        /*
         * 函数名：iVMS_SDK_Init
         * 描述：  初始化SDK，SDK本身并不依赖GDI资源，可以运行于Windows各类服务器版本及精简版中
         * 参数：  无
         * 返回值：成功: iVMS_SDK_MALLOC_MEM_ERROR, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_Init();

        /*
         * 函数名：iVMS_SDK_Free
         * 描述：  释放SDK初始化资源
         * 参数：  无
         * 返回值：成功: iVMS_SDK_MALLOC_MEM_ERROR, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_Free();

        //用户登录信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct USER_LOGIN_INFO
        {
            /// <summary>
            /// Carries the struct length, and Marshal.SizeOf(typeof(USER_LOGIN_INFO)) gives the
            /// marshaled figure. In a 64-bit process that is 736 bytes: 464 bytes of fields come
            /// before pVerificationCodeImage (already 8-aligned), then 8 for the pointer, 4 for the
            /// image length, 256 reserved, and 4 bytes of tail padding. In a 32-bit process it is
            /// 728.
            /// </summary>
            public UInt32 dwSize;                                               //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sCPMAddress;                                          //CPM地址（域名或者IP最大长度为128）   
            public UInt32 dwCPMPort;                                            //CPM端口
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string sCMSAddress;                                          //CMS地址（域名或者IP最大长度为128）
            /// <summary>
            /// A struct created with new leaves this at 0, and per the field's note that value asks
            /// the library to find the CMS port itself. Any other value is passed through as the
            /// port.
            /// </summary>
            public UInt32 dwCMSPort;                                            //CMS端口，若为==0接口会自动获取CMS端口号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LOGIN_USERNAME_MAX_LEN)]
            public string sUserName;                                            //登录用户名
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LOGIN_PASSWD_MAX_LEN)]
            public string sPassword;                                            //登录密码
            /// <summary>
            /// The resource records returned by the queries below carry a field of the same name.
            /// That lets a later request name the platform a given camera, device or IO point came
            /// from.
            /// </summary>
            public UInt32 dwPlatformType;                                                //平台类型，指定要登录的平台编号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LOGIN_VERIFICATIONCODE_MAX_LEN)]
            public string sVerificationCode;                                    //验证码，当用户名密码错误的次数超过指定次数后，需要在登录接口添加验证码参数，
                                                                                //验证码String类型，如果不需要则置空
            public IntPtr pVerificationCodeImage;                               //验证码图片
            public UInt32 dwVerificationCodeImageLen;                           //保存验证码图片缓冲区字节数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                                                //保留字段，置为NULL
        };

        //用户登录接口，接口返回用户ID，如果ID值>=0表示登录成功，否则登录失败返回错误码
        /*
         * 函数名：iVMS_SDK_Login
         * 描述：  用户登录
         * 参数：
         *        pLoginInfo：                            待保存的结构体USER_LOGIN_INFO指针
         *        fMsgCB：                                消息回调接口指针，一般不需要注册MSGCallBack回调函数，如有需求请参考相关回调函数实现
         *        pUserData：                             指向用户数据的指针(预留字段)
         * 返回值：成功: >=0（登录用户ID）, 失败：<0（错误码）
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_Login(ref USER_LOGIN_INFO pLoginInfo, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate.fLoginCallBack fMsgCB, IntPtr pUserData);

        /*
         * 函数名：iVMS_SDK_Logout
         * 描述：  用户注销
         * 参数：
         *        iUserhandle：                           用户登录句柄
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_Logout(Int32 iUserhandle);

        //--------------------------------------------------------------------------
        //系统资源管理接口，接口返回: int,成功: 0,失败：错误码
        //--------------------------------------------------------------------------

        //资源查询信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct QUERY_RESOURCE_INFO
        {
            /// <summary>
            /// Five UInt32 fields plus 256 reserved bytes give a 276-byte struct in both 32-bit and
            /// 64-bit processes, since it contains no pointer.
            /// </summary>
            public UInt32 dwSize;                                 //结构体体长度                                                                     
            /// <summary>
            /// The native call receives only a pointer to the result struct, so this value, not the
            /// C# overload chosen, is what can tell it which record type to build. The five result
            /// list structs share one shape, so a mismatch here would not fail to marshal; the
            /// records behind the list pointer would simply be read with the wrong layout.
            /// </summary>
            public UInt32 dwResourceType;                         //查询的资源类型，详情参考宏定义RESOURCE_TYPE_XXX;
            public UInt32 dwPlatformType;                         //平台类型，指定要登录的平台编号
            /// <summary>
            /// Paging starts at 0. With dwPageSize 100, page 2 covers records 200 to 299. A list
            /// reporting iTotal 250 therefore has pages 0, 1 and 2, and the last page's iSize is
            /// 50.
            /// </summary>
            public UInt32 dwPage;                                 //查询页码，从0开始
            public UInt32 dwPageSize;                             //每页返回的设备数量，最大为（1024）
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                                  //保留字段  
        };

        //平台区域信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_AREAINFO
        {
            /// <summary>
            /// Each record marshals as 204 bytes: two Int32 fields, 64 and 128 ANSI bytes, and one
            /// UInt32. That is the stride between consecutive records behind
            /// PLAT_AREALIST.pAreaInfo.
            /// </summary>
            public Int32 iAreaID;                                                  //区域ID   
            /// <summary>
            /// Areas form a tree by ID. Rebuilding the hierarchy means matching this value against
            /// the iAreaID of other records across all fetched pages.
            /// </summary>
            public Int32 iParentAreaID;                                            //上级区域ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szAreaKeyID;                                             //设备唯一标示  
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szName;                                                  //区域名称  
            public UInt32 dwPlatformType;                                          //平台类型
        };

        //平台区域信息列表
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_AREALIST
        {
            /// <summary>
            /// iTotal counts matches across all pages, while iSize counts only the records behind
            /// pAreaInfo for this call. A loop over the array has to stop at iSize.
            /// </summary>
            public Int32 iTotal;             //返回的资源总条数
            public Int32 iSize;              //返回的资源条数
            /// <summary>
            /// Record i starts at pAreaInfo + i * Marshal.SizeOf(typeof(PLAT_AREAINFO)), so with
            /// the 204-byte stride the third record (i = 2) begins 408 bytes in. The struct holds
            /// only the pointer value, so every record must be copied out with
            /// Marshal.PtrToStructure before the memory behind it is released.
            /// </summary>
            public IntPtr pAreaInfo;         //返回的区域列表信息指针
        }

        //平台设备信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_DEVICEINFO
        {
            /// <summary>
            /// A record marshals to 432 bytes: eleven Int32 fields (44 bytes), four 64-byte buffers
            /// and one 128-byte ANSI buffer (384 bytes), then dwPlatformType (4 bytes).
            /// </summary>
            public Int32 iRegType;                                                   //设备类型 1: DS_30XX;2: DS_80XX 5:DS_9000
            /// <summary>
            /// PLAT_CAMERAINFO and PLAT_IOINFO have a field of the same name. Cameras and IO points
            /// from the other queries can be grouped under the device whose value matches.
            /// </summary>
            public Int32 iDeviceID;                                                  //设备ID
            public Int32 iDeviceTalk;                                                //for 8000
            public Int32 iDeviceDigitalTalkStartNO;                                  //for 8000
            public Int32 iDeviceAnalogChan;                                          //for 8000
            public Int32 iDeviceDigitalChan;                                         //for 8000
            public Int32 iDeviceDigitalStartChanNO;                                  //for 8000
            public Int32 iDevicePort;                                                //for 8000
            public Int32 iDeviceAlarmIn;
            public Int32 iDeviceAlarmOut;
            public Int32 iCompanyType;                                               //厂商类型
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szDeviceKeyID;                                             //设备唯一信息
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szDeviceName;                                              //设备n名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szIPAddress;                                               //设备IP
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szDeviceSeriNO;                                            //设备系列号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szIndexCode;                                            //指示码,兼容OpenAPI
            public UInt32 dwPlatformType;                                                 //平台类型
        };

        /// <summary>
        /// Same shape as the area, camera, IO and user lists: Int32, Int32, IntPtr, which is 16
        /// bytes in a 64-bit process and 12 in a 32-bit one. Only the element type read through
        /// pDeviceInfo differs, which is how one native export can serve all five QueryAllResource
        /// overloads.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_DEVICELIST
        {
            public Int32 iTotal;            //返回的资源总条数
            public Int32 iSize;             //返回的资源条数
            public IntPtr pDeviceInfo;         //返回的设备列表信息指针
        };



        //平台摄像机信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_CAMERAINFO
        {
            /// <summary>
            /// Records are 224 bytes: seven Int32 fields (28), a 64-byte key, a 128-byte name and
            /// the UInt32 platform type. In PLAT_CAMERALIST.pCameraInfo, record 10 therefore starts
            /// at byte 2,240.
            /// </summary>
            public Int32 iCameraID;                                                    //摄像机ID
            /// <summary>
            /// Links the camera to the PLAT_AREAINFO record with the same iAreaID.
            /// </summary>
            public Int32 iAreaID;                                                      //区域ID
            public Int32 iDeviceID;                                                    //设备ID
            public Int32 iCameraNO;                                                    //摄像机NO
            public Int32 iStreamType;                                                  //起始码流类型
            public Int32 iChannelType;
            public Int32 iConnectionType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szCameraKeyID;                                               //摄像机KeyID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szCamerName;                                                 //摄像机名称
            public UInt32 dwPlatformType;                                                   //平台类型
        };

        /// <summary>
        /// Read pCameraInfo with a 224-byte stride and stop at iSize; iTotal may be larger when
        /// more pages remain.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_CAMERALIST
        {
            public Int32 iTotal;            //返回的资源总条数
            public Int32 iSize;             //返回的资源条数
            public IntPtr pCameraInfo;         //返回的摄像机列表信息指针
        };

        //报警输入输出信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_IOINFO
        {
            /// <summary>
            /// Records are 216 bytes: five Int32 fields, a 128-byte name, a 64-byte key and the
            /// UInt32 platform type.
            /// </summary>
            public Int32 iIOID;
            public Int32 iIONO;
            public Int32 iType;
            public Int32 iDeviceID;
            public Int32 iAreaID;                                                      //区域ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szIOName;                                                    //报警输入输出名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szIOKeyID;                                                   //报警输入输出唯一标示
            public UInt32 dwPlatformType;                                                   //平台类型
        };

        /// <summary>
        /// pIOInfo is read with the 216-byte PLAT_IOINFO stride, up to iSize records.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_IOLIST
        {
            public Int32 iTotal;            //返回的资源总条数
            public Int32 iSize;             //返回的资源条数
            public IntPtr pIOInfo;          //返回的报警输入输出列表信息指针
        };

        //平台用户信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_USERINFO
        {
            /// <summary>
            /// Records are 140 bytes: Int32, a 128-byte name, Int32 and UInt32.
            /// </summary>
            public Int32 iUserID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szUserName;
            public Int32 ptzPriority;
            public UInt32 dwPlatformType;                                                   //平台类型
        };

        /// <summary>
        /// pUserInfo is read with the 140-byte PLAT_USERINFO stride, up to iSize records.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_USERLIST
        {
            public Int32 iTotal;            //返回的资源总条数
            public Int32 iSize;             //返回的资源条数
            public IntPtr pUserInfo;         //返回的用户列表信息指针
        };

        /*
         * 函数名：iVMS_SDK_QueryAllResource
         * 描述：  查询摄像机列表接口，通过不同结构体重载，实现服务器侧不同查询功能
         * 参数：
         *        iUserhandle：                            出参，返回的登录句柄
         *        pQueryResourceInfo：                     设置的查询条件
         *        pResourceList：                          输出的摄像机列表信息
         * 返回值：成功: iVMS_SDK_MALLOC_MEM_ERROR, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryAllResource(Int32 iUserhandle, ref QUERY_RESOURCE_INFO pQueryResourceInfo, ref PLAT_AREALIST pResourceList);

        /*
         * 函数名：iVMS_SDK_QueryAllResource
         * 描述：  查询摄像机列表接口，通过不同结构体重载，实现服务器侧不同查询功能
         * 参数：
         *        iUserhandle：                            出参，返回的登录句柄
         *        pQueryResourceInfo：                     设置的查询条件
         *        pResourceList：                          输出的摄像机列表信息
         * 返回值：成功: iVMS_SDK_MALLOC_MEM_ERROR, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryAllResource(Int32 iUserhandle, ref QUERY_RESOURCE_INFO pQueryResourceInfo, ref PLAT_DEVICELIST pResourceList);

        /*
         * 函数名：iVMS_SDK_QueryAllResource
         * 描述：  查询摄像机列表接口，通过不同结构体重载，实现服务器侧不同查询功能
         * 参数：
         *        iUserhandle：                            出参，返回的登录句柄
         *        pQueryResourceInfo：                     设置的查询条件
         *        pResourceList：                          输出的摄像机列表信息
         * 返回值：成功: iVMS_SDK_MALLOC_MEM_ERROR, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryAllResource(Int32 iUserhandle, ref QUERY_RESOURCE_INFO pQueryResourceInfo, ref PLAT_CAMERALIST pResourceList);

        /*
         * 函数名：iVMS_SDK_QueryAllResource
         * 描述：  查询摄像机列表接口，通过不同结构体重载，实现服务器侧不同查询功能
         * 参数：
         *        iUserhandle：                            出参，返回的登录句柄
         *        pQueryResourceInfo：                     设置的查询条件
         *        pResourceList：                          输出的摄像机列表信息
         * 返回值：成功: iVMS_SDK_MALLOC_MEM_ERROR, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryAllResource(Int32 iUserhandle, ref QUERY_RESOURCE_INFO pQueryResourceInfo, ref PLAT_IOLIST pResourceList);

        /*
         * 函数名：iVMS_SDK_QueryAllResource
         * 描述：  查询用户列表接口，通过不同结构体重载，实现服务器侧不同查询功能
         * 参数：
         *        iUserhandle：                             出参，返回的登录句柄
         *        pQueryResourceInfo：                      设置的查询条件
         *        pResourceList：                           输出的用户列表信息
         * 返回值：成功: iVMS_SDK_MALLOC_MEM_ERROR, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryAllResource(Int32 iUserhandle, ref QUERY_RESOURCE_INFO pQueryResourceInfo, ref PLAT_USERLIST pResourceList);

        /*
         * 函数名：iVMS_SDK_QueryRealStreamURL
         * 描述：  获取播放URL接口，支持增强解码可选
         * 参数：
         *        iUserhandle：                             用户登录句柄
         *        pQueryRealStreamUrlInfo：                 设置的查询URL条件
         * 返回值：成功: iVMS_SDK_MALLOC_MEM_ERROR, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct QUERY_REALSTREAM_URL_INFO
        {
            /// <summary>
            /// 588 bytes in all: 4 + 64 + 4 + 4, then the 256-byte URL and 256 reserved bytes.
            /// There is no padding, because every field is a 4-byte value or a byte buffer.
            /// </summary>
            public UInt32 dwSize;                                       //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sCameraKeyID;                                 //要查询实时码流URL通道keyid
            public UInt32 dwPlatformType;                                    //平台类型，指定该设备接入的平台编号
            public UInt32 dwStreamType;                                      //获取URL的码流类型，码流类型见宏RESOURCE_TYPE，提供主码流，子码流，第三码流，第四码流
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = URL_MAX_LEN)]
            public string sUrl;                                         //输出的URL 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                                        //保留字段  
        };

        /// <summary>
        /// The URL arrives only through the copied-back struct, not through the Int32 result. The
        /// caller reads sUrl from the same variable it passed, after checking the status.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryRealStreamURL(Int32 iUserHandle, ref QUERY_REALSTREAM_URL_INFO pQueryRealStreamUrlInfo);

        /*
         * 函数名：iVMS_SDK_QueryRecordFile
         * 描述：  本地或平台录像检索接口
         * 参数：
         *        iUserhandle：                             用户登录句柄
         *        pQueryRecordFileInfo：                    设置的查询录像条件
         * 返回值：成功: 录像条数, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct QUERY_RECORD_FILE_INFO
        {
            /// <summary>
            /// In a 64-bit process this struct is 424 bytes. The two Int64 times start at offset 72
            /// with no gap, sQueryuuid runs from 92 to 156, and pResList moves to offset 160 after
            /// 4 bytes of padding for 8-byte alignment, followed by 256 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                               //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sCameraKeyID;                         //查询摄像机keyid
            public UInt32 dwPlatformType;                       //平台类型平台编号
            /// <summary>
            /// These times are Int64, while iVMS_SDK_StartDownLoad declares its start and end times
            /// as Int32. Passing a value from here to that call needs an explicit narrowing cast in
            /// C#.
            /// </summary>
            public Int64 lStartTime;                           //开始时间
            public Int64 lEndtime;                             //结束时间
            public UInt32 dwQueryCondition;                     //查询录像条件,uiQueryCondition,按位表示，0:最老的录像的时间,1:最近一个月的录像
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sQueryuuid;                           //保留参数，置空
            /// <summary>
            /// The marshaler copies only the address. The call does not allocate, move or free this
            /// memory, so it must already be valid unmanaged memory, for example from
            /// Marshal.AllocHGlobal, for as long as the native side writes to it. The caller is the
            /// one who releases it.
            /// </summary>
            public IntPtr pResList;                            //[out],ResourceSearchResult*,存储录像文件信息，需要上层申请
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                                //保留字段
        };

        /// <summary>
        /// Per its note, a successful call returns the number of record entries rather than 0. Any
        /// check for success has to accept positive results, and that count is how many entries to
        /// read from pResList.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryRecordFile(Int32 iUserHandle, ref QUERY_RECORD_FILE_INFO pQueryRecordFileInfo);

        //开始对讲信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct START_TALK_INFO
        {
            /// <summary>
            /// 396 bytes: dwSize, two 64-byte keys, two UInt32 fields and 256 reserved bytes.
            /// iVMS_SDK_StartTalk returns a talk handle, and iVMS_SDK_StopTalk needs that handle
            /// together with the same user handle it was obtained under.
            /// </summary>
            public UInt32 dwSize;                                                   //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sDeviceKeyID;                                             //设备Keyid
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sCameraKeyID;                                             //查询摄像机keyid
            public UInt32 dwPlatformType;                                                //平台类型平台编号
            /// <summary>
            /// Chooses the device's voice channel. A new struct leaves it at 0.
            /// </summary>
            public UInt32 dwVoiceChan;                                                   //语音对讲通道
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                                                    //保留参数，置空
        };

        //启用对讲，返回对讲句柄
        /*
         * 函数名：iVMS_SDK_StartTalk
         * 描述：  启用语音对讲
         * 参数：
         *        iUserhandle：                                             用户登录句柄
         *        startTalkInfo：                                           待设置的对讲参数
         * 返回值：成功: 对讲句柄号, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_StartTalk(Int32 iUserHandle, ref START_TALK_INFO startTalkInfo);

        /*
         * 函数名：iVMS_SDK_StopTalk
         * 描述：  结束语音对讲
         * 参数：
         *        iUserhandle：                                             用户登录句柄
         *        iTalkHandle：                                             待关闭的对讲句柄 
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_StopTalk(Int32 iUserHandle, Int32 iTalkHandle);

        //设置组广播,接口返回: int,成功: 广播句柄,失败: 错误码
        /*
         * 函数名：iVMS_SDK_StartBroadcast
         * 描述：  开始组广播
         * 参数：
         *        iUserhandle：                                             用户登录句柄
         * 返回值：成功: 组广播句柄号, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_StartBroadcast(Int32 iUserHandle);

        //添加广播设备信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct ADD_BROADCAST_INFO
        {
            /// <summary>
            /// The broadcast calls work on one user handle: iVMS_SDK_StartBroadcast, then one
            /// iVMS_SDK_AddDevicetoBroadcast per device using this struct,
            /// iVMS_SDK_DelDevicefromBroadcast with the handle its note ties to an add, and
            /// iVMS_SDK_StopBroadcast. The handle returned by the start call is not a parameter of
            /// any of the others, which name the session only by the user handle.
            /// </summary>
            public UInt32 dwSize;                                  //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sDeviceKeyID;                            //添加的设备Keyid
            public UInt32 dwPlatformType;                               //平台类型，指定该设备接入的平台编号
            public UInt32 dwVoiceChan;                                  //语音播放通道
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                                   //保留参数，置空
        };

        //向组广播中增加设备
        /*
         * 函数名：iVMS_SDK_AddDevicetoBroadcast
         * 描述：  开始组广播
         * 参数：
         *        iUserhandle：                                   用户登录句柄
         *        addBroadcastInfo：                              向组广播中增加设备的信息
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_AddDevicetoBroadcast(Int32 iUserHandle, ref ADD_BROADCAST_INFO addBroadcastInfo);

        //删除组广播中设备
        /*
         * 函数名：iVMS_SDK_DelDevicefromBroadcast
         * 描述：  删除组广播中设备
         * 参数：
         *        iUserhandle：                                   用户登录句柄
         *        iHandle：                                       iVMS_SDK_AddDevicetoBroadcast  返回的对讲句柄 
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_DelDevicefromBroadcast(Int32 iUserHandle, Int32 iHandle);

        //停止组广播
        /*
         * 函数名：iVMS_SDK_StopBroadcast
         * 描述：  停止组广播
         * 参数：
         *        iUserhandle：                        用户登录句柄
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_StopBroadcast(Int32 iUserHandle);

        //报警信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct ALARM_OUT_CONTROL_INFO
        {
            /// <summary>
            /// 332 bytes: dwSize, a 64-byte key, two UInt32 fields and 256 reserved bytes. The key
            /// is the IO point's key as returned in PLAT_IOINFO.szIOKeyID.
            /// </summary>
            public UInt32 dwSize;                    //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sAlarmOutKeyID;            //设备Keyid
            public UInt32 dwPlatformType;                 //平台类型，指定该设备接入的平台编号
            public UInt32 dwCommand;                      //报警输出控制, 详见宏ALARM_OUT_CONTROL_CMD
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                     //保留参数，置空
        };

        /*
         * 函数名：iVMS_SDK_AlarmOutControl
         * 描述：  报警输出控制接口
         * 参数：
         *        iUserhandle：                        用户登录句柄
         *        alarmOutControlInfo：                 报警输出控制参数
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_AlarmOutControl(Int32 iUserHandle, ref ALARM_OUT_CONTROL_INFO alarmOutControlInfo);

        /*
         * 函数名：iVMS_SDK_PlayVideo
         * 描述：  播放视频连接接口，接口返回: int,大于0: 视频播放句柄
         * 参数：
         *        iUserhandle：                                               用户登录句柄
         *        URL                                                         iVMS_SDK_QueryRealStreamURL 接口返回的视频URL
         *        fStreamFun                                                  流数据回调函数
         *        pUserData                                                   预留字段
         * 返回值：成功: 视频播放句柄号, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_PlayVideo(Int32 iUserHandle, string URL, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate.fStreamCallback fStreamFun, IntPtr pUserData);

        /*
         * 函数名：iVMS_SDK_PlayControl
         * 描述：  播放视频连接接口，接口返回: int,大于0: 视频播放句柄
         * 参数：
         *        iStreamHandle：                                                视频播放句柄
         *        iCommand：                                                     控制命令，参考宏CONTROL_STATE
         *        iParam                                                         预留参数
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_PlayControl(Int32 iStreamHandle, Int32 iCommand, float iParam);

        /*
         * 函数名：iVMS_SDK_StopVideo
         * 描述：  停止视频播放句柄
         * 参数：
         *        iUserhandle：                            用户登录句柄
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_StopVideo(Int32 iStreamHandle);

        //获取报警状态信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct GET_ALARM_OUT_STATUS_INFO
        {
            /// <summary>
            /// dwIOStatus is an output inside an input struct. It reaches managed code only through
            /// the copy-back after the call, so the caller reads it from the same variable it
            /// passed by ref.
            /// </summary>
            public UInt32 dwSize;                        //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sAlarmOutKeyID;                //报警设备Keyid
            public UInt32 dwPlatformType;                     //平台类型，指定该设备接入的平台编号
            /// <summary>
            /// Meaningful only after a successful call. Before that it holds whatever the caller
            /// left there, which is 0 for a newly created struct.
            /// </summary>
            public UInt32 dwIOStatus;                         //输出端口状态，0正常，1报警
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                         //保留参数，置空
        };

        //获取报警状态
        /**
         * 函数名：iVMS_SDK_GetAlarmOutStatus
         * 描述：  获取输出端口状态
         * 参数：
         *        iUserhandle：                          用户登录句柄
         *        pGetAlarmOutStatusInfo：               输入的查询参数，设置查询端口的基本配置参数
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetAlarmOutStatus(Int32 iUserHandle, ref GET_ALARM_OUT_STATUS_INFO pGetAlarmOutStatusInfo);

        //ptz控制
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PTZ_CONTROL_INFO
        {
            /// <summary>
            /// 348 bytes: dwSize, a 64-byte key, six UInt32 fields and 256 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                      //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sCameraKeyID;                //E家Keyid, sCameraKeyID有效，dwCameraID无效
            public UInt32 dwPlatformType;                   //平台类型，指定该设备接入的平台编号   
            public UInt32 dwPTZCommand;                     // PTZ 命令码，参考PTZ_CONTROL_CMD
            /// <summary>
            /// The four speeds are documented as 1 to 100. A newly created struct leaves all four
            /// at 0, outside that range, so each speed that dwPTZCommand uses has to be set
            /// explicitly.
            /// </summary>
            public UInt32 dwParam1;                         // 命令码控制参数。水平动作速度 取值范围1-100
            public UInt32 dwParam2;                         //命令码控制参数。垂直动作速度 取值范围1-100
            public UInt32 dwParam3;                         //命令码控制参数。镜头变倍速度 取值范围1-100
            public UInt32 dwParam4;                         //命令码控制参数。光圈调整速度 取值范围1-100
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                       //保留参数，置空  
        };

        /*
         * 函数名：iVMS_SDK_PTZControl
         * 描述：  云台控制接口
         * 参数：
         *        iUserhandle：                         用户登录句柄
         *        pPtzControlInfo：                     输入的ptz参数，参考宏PTZ_CONTROL_CMD
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_PTZControl(Int32 iUserHandle, ref PTZ_CONTROL_INFO pPtzControlInfo);



        //设置预置点信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PTZ_PRESRT_INFO
        {
            /// <summary>
            /// 336 bytes: dwSize, a 64-byte key, three UInt32 fields and 256 reserved bytes. The
            /// same request serves both overloads of iVMS_SDK_PTZPreset.
            /// </summary>
            public UInt32 dwSize;                                                 //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sCameraKeyID;                                           //查询预置点设备Keyid
            public UInt32 dwPlatformType;                                               //平台类型，指定该设备接入的平台编号
            public UInt32 dwPTZCommand;                                                 //预置点命令，参考
            /// <summary>
            /// Picks the preset slot that dwPTZCommand acts on.
            /// </summary>
            public UInt32 dwPresetIndex;                                                //预置点编号
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                                                  //保留参数，置空
        };

        //预置点返回信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_PTZPreset
        {
            /// <summary>
            /// 196 bytes: the preset number, a 64-byte camera key and a 128-byte name.
            /// </summary>
            public Int32 iPresetNo;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szCameraKeyID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string szPresetName;
        };

        //返回结果
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_PTZPresetList
        {
            /// <summary>
            /// Always 256 inline records. This struct has no count field, so nothing in it says how
            /// many slots hold real presets. The managed array must still be allocated at the full
            /// 256 length for the marshaler.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_CYCLE_NUM)]
            public PLAT_PTZPreset[] stPresetInfo;
        };

        /*
         * 函数名：iVMS_SDK_PTZPreset
         * 描述：  获取预置点列表，摄像头预置点操作接口
         * 参数：
         *        iUserhandle：                         用户登录句柄
         *        pPtzControlInfo：                     输入的摄像机编号和操作命令，参考宏PTZ_PRESET_CMD
         *        pPrestInfo：                          返回的结果
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_PTZPreset(Int32 iUserHandle, ref PTZ_PRESRT_INFO pPtzPresetInfo, ref PLAT_PTZPresetList pPrestInfo);
        /// <summary>
        /// The same export, taking a raw pointer for the result. A caller can pass its own
        /// unmanaged buffer of Marshal.SizeOf(typeof(PLAT_PTZPresetList)) bytes (50,176 here)
        /// instead of having the marshaler convert the 256-record array in and out on every call,
        /// and then read only the records it needs.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_PTZPreset(Int32 iUserHandle, ref PTZ_PRESRT_INFO pPtzPresetInfo, IntPtr pPrestInfo);

        //巡航信息
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct GET_PTZ_CRUISE_INFO
        {
            /// <summary>
            /// 332 bytes: dwSize, a 64-byte key, two UInt32 fields and 256 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                       //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sCameraKeyID;                 //查询预置点Keyid
            public UInt32 dwPlatformType;                    //平台类型，指定该设备接入的平台编号
            public UInt32 dwCruiseNO;                        //查询的巡航点编号，最大取值值为CRUISE_MAX_NUM
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                        //保留参数，置空
        };

        //设置巡航点返回结果
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct CRUISE_POINT
        {
            /// <summary>
            /// Four Int32 fields, 16 bytes per cruise point.
            /// </summary>
            public Int32 iPresetNum;
            public Int32 iDwell;
            public Int32 iSpeed;
            public Int32 iReserve;
        };

        //设置巡航点返回结果
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct CRUISE_POINT_LIST
        {
            /// <summary>
            /// 32 entries of 16 bytes, so CRUISE_POINT_LIST marshals as exactly 512 bytes. Like the
            /// preset list it has no count field, and the managed array must be created with 32
            /// elements.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ARRAY_LEN_32)]
            public CRUISE_POINT[] CruisePoint;
        };

        /*
         * 函数名：iVMS_SDK_GetPTZCruise
         * 描述：  获取ptz巡航路径
         * 参数：
         *        iUserhandle：               用户登录句柄
         *        pGetPTZCruiseInfo：         输入的查询信息（Keyid）
         *        pList：                     出参，返回的巡航路径
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetPTZCruise(Int32 iUserHandle, ref GET_PTZ_CRUISE_INFO pGetPTZCruiseInfo, ref CRUISE_POINT_LIST pList);

        //手动录像
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct START_MANUAL_RECORD_INFO
        {
            /// <summary>
            /// 336 bytes: dwSize, a 64-byte key, three UInt32 fields and 256 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                 //结构体体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sCameraKeyID;           //Keyid
            public UInt32 dwPlatformType;           //平台类型，指定该设备接入的平台编号
            /// <summary>
            /// Per its note, 0 selects platform storage and 1 local storage. A new struct therefore
            /// defaults to platform storage.
            /// </summary>
            public UInt32 dwStoreType;              //平台录像：0，本地录像：1
            /// <summary>
            /// A length in whole seconds, so 300 asks for five minutes of recording.
            /// </summary>
            public UInt32 dwSeconds;                //L录像时间，单位秒
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;              //保留参数，置空
        };

        /*
         * 函数名：iVMS_SDK_StartManualRecord
         * 描述：  开始手动录像
         * 参数：
         *        iUserhandle：                     用户登录句柄
         *        pStartManualRecordInfo：          输入的录像指令（通道编号等）
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_StartManualRecord(Int32 iUserHandle, ref START_MANUAL_RECORD_INFO pStartManualRecordInfo);

        /*
         * 函数名：iVMS_SDK_StartDownLoad
         * 描述：  开始回放下载
         * 参数：
         *        iUserhandle：                                      用户登录句柄
         *        pURL：                                             设置的待下载URL
         *        pSaveFilePath：                                    保存的文件下载路径
         *        lStartTime：                                       下载开始时间
         *        lEndtime：                                         下载结束时间
         *        lMAXFileSize：                                     下载文件最大限制
         * 返回值：成功: 下载句柄, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_StartDownLoad(Int32 iUserHandle, string pURL, string pSaveFilePath, Int32 lStartTime, Int32 lEndtime, UInt64 lMAXFileSize);

        /*
         * 函数名：iVMS_SDK_GetDownLoadFilePercent
         * 描述：  获取下载文件的进度
         * 参数：
         *        iStreamHandle：                                 下载句柄
         *        pVal：                                          下载任务百分比
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetDownLoadFilePercent(Int32 iStreamHandle, ref Int32 pVal);

        /*
         * 函数名：iVMS_SDK_StopDownLoad
         * 描述：  结束文件回放下载
         * 参数：
         *        iStreamHandle：                        用户下载句柄
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_StopDownLoad(Int32 iStreamHandle);

        /*
         * 函数名：iVMS_SDK_GetPlaybackPercent
         * 描述：  获取回放进度
         * 参数：
         *        iStreamHandle：                                 回放句柄
         *        pVal：                                          回放任务百分比
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetPlaybackPercent(Int32 iStreamHandle, ref Int32 pVal);

        /// <summary>
        /// In a 64-bit process, pAlarmType follows two UInt32 fields at offset 8 with no padding,
        /// giving 8 + 8 + 256 = 272 bytes. In a 32-bit process the struct is 268 bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSCRIBE_ALARM_INFO
        {
            /// <summary>
            /// iVMS_SDK_SubscribeAlarm takes this struct together with an fAlarmCallback delegate
            /// that is converted to a native function pointer. Alarms can arrive after that call
            /// returns, so the delegate instance has to stay referenced, for example in a field,
            /// until iVMS_SDK_UnSubscribeAlarm. Otherwise the collector may reclaim it while the
            /// native side still holds the pointer.
            /// </summary>
            public UInt32 dwSize;                             //结构体体长度，用于版本匹配
            public UInt32 dwPlatformType;                        //平台类型
            /// <summary>
            /// IntPtr.Zero selects every alarm type. Otherwise the bytes must sit in unmanaged
            /// memory that stays valid through the call. The struct carries no length for this
            /// list, so how the native side finds the end is not set by anything declared here.
            /// </summary>
            public IntPtr pAlarmType;                            // 报警类型指针，联动所有请参考，开发平台报警类型及联动定义，SDK支持订阅多个报警，一个字节存储一个报警类型，NULL：订阅所有报警，否则只订阅指定报警
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                             //保留字段
        };

        /*
         * 函数名：iVMS_SDK_SubscribeAlarm
         * 描述：  订阅报警
         * 参数：
         *        iUserhandle：                                   用户登录句柄
         *        pSubscribeAlarmInfo：                           输入的需要报警订阅参数
         *        fAlarmFun：                                     回调函数，首先需要预先实现回调函数并注册回调函数指针
         *        pUserData                                       预留参数
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_SubscribeAlarm(Int32 iUserHandle, ref SUBSCRIBE_ALARM_INFO pSubscribeAlarmInfo, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate.fAlarmCallback fAlarmFun, IntPtr pUserData);

        /*
         * 函数名：iVMS_SDK_UnSubscribeAlarm
         * 描述：  取消订阅报警
         * 参数：
         *        iUserhandle：                                   用户登录句柄
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_UnSubscribeAlarm(Int32 iUserHandle);

        //--------------------------------------------------------------------------
        //2.0新增
        //--------------------------------------------------------------------------
        //2.0订阅列表
        /*
         * 函数名：iVMS_SDK_SubscribeEvent_V21
         * 描述：  订阅事件，通过不同结构体重载，实现服务器侧不同查询功能
         * 参数：
         *        lLoginId：                                      登录请求的句柄
         *        dwPaltformType：                                平台类型平台编号
         *        iSubscribType：                                 订阅类型；返回订阅句柄送
         *        pCond：                                         订阅条件
         *        fMSGCallBack_V21：                              事件回调函数
         *        pUserData：                                     预留字段
         * 返回值：成功: 订阅句柄, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_SubscribeEvent_V21(Int32 iUserHandle, UInt32 dwPaltformType, Int32 iSubscribType, ref SUBSCRIBE_ES_ALARM_INFO pCond, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate.MSGCallBack_V21 fMSGCallBack_V21, IntPtr pUserData);

        /// <summary>
        /// The five SubscribeEvent_V21 overloads share one export and differ only in which
        /// condition struct pCond is marshaled from. iSubscribType is what can tell the native side
        /// which layout it is reading, so it has to match the struct passed. The MSGCallBack_V21
        /// delegate needs to stay referenced for as long as the subscription lasts. Cancelling goes
        /// through UNSUBSCRIBE_INFO by type, not through the handle returned here.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_SubscribeEvent_V21(Int32 iUserHandle, UInt32 dwPaltformType, Int32 iSubscribType, ref SUBSCRIBE_PES_ALARM_INFO pCond, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate.MSGCallBack_V21 fMSGCallBack_V21, IntPtr pUserData);

        /// <summary>
        /// This condition struct holds only dwSize and 64 reserved bytes (68 in all), so this
        /// overload carries no filter beyond the platform and subscription-type arguments.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_SubscribeEvent_V21(Int32 iUserHandle, UInt32 dwPaltformType, Int32 iSubscribType, ref SUBSCRIBE_MES_GPS_INFO pCond, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate.MSGCallBack_V21 fMSGCallBack_V21, IntPtr pUserData);

        /// <summary>
        /// The condition here is a single 64-byte parking-lot ID plus 64 reserved bytes, 132 bytes
        /// in all.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_SubscribeEvent_V21(Int32 iUserHandle, UInt32 dwPaltformType, Int32 iSubscribType, ref SUBSCRIBE_PES_VEHICLES_INFO pCond, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate.MSGCallBack_V21 fMSGCallBack_V21, IntPtr pUserData);

        /// <summary>
        /// This condition struct is 24,648 bytes because it holds 256 SUBSCRIBE_CAMERA_INFO records
        /// of 96 bytes inline. Passed by ref, the whole block is converted before the call and
        /// copied back after it, even when only a few cameras are listed.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_SubscribeEvent_V21(Int32 iUserHandle, UInt32 dwPaltformType, Int32 iSubscribType, ref SUBSCRIBE_ES_LPR_INFO pCond, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate.MSGCallBack_V21 fMSGCallBack_V21, IntPtr pUserData);

        //取消订阅
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct UNSUBSCRIBE_INFO
        {
            /// <summary>
            /// 76 bytes: three 4-byte fields and 64 reserved bytes. Its layout is unrelated to any
            /// of the subscription condition structs.
            /// </summary>
            public UInt32 dwSize;                      //结构体长度，用于版本匹配
            public UInt32 dwPlatformType;                   //平台类型平台编号
            public Int32 iSubscribeType;                   //订阅类型，删除为，置空,删除指定类型填对应订阅类型
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_64)]
            public byte[] byRes;                       //保留字段
        };

        /*
         * 函数名：iVMS_SDK_UnSubscribeEvent_V21
         * 描述：  取消订阅事件
         * 参数：
         *        iUserhandle：                      用户登录句柄
         *        pCond：                            取消订阅的输入条件（指定事件类型，自定义数据）
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_UnSubscribeEvent_V21(Int32 iUserHandle, ref UNSUBSCRIBE_INFO pCond);

        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSCRIBE_ES_ALARM_INFO
        {
            /// <summary>
            /// 1,096 bytes: dwSize, the count, 256 Int32 slots (1,024 bytes) and 64 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                             //结构体长度，用于版本匹配
            /// <summary>
            /// Tells the native side how many leading entries of iAlarmTypeList are meaningful. To
            /// subscribe to three types, set 3 and fill slots 0, 1 and 2. The array holds no more
            /// than 256 types.
            /// </summary>
            public Int32 iSubscribeAlarmTypeNum;             //订阅的报警类型个数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_256)]
            public Int32[] iAlarmTypeList;                    //订阅的报警类型列表,结合平台报警类型
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_64)]
            public byte[] byRes;                         //保留
        };

        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSCRIBE_ES_LPR_INFO
        {
            /// <summary>
            /// 24,648 bytes: dwSize, the count, 256 camera records of 96 bytes each, and 64
            /// reserved bytes.
            /// </summary>
            public UInt32 dwSize;                              //结构体长度，用于版本匹配
            /// <summary>
            /// Number of leading entries of stCameraInfoList that are in use. Entries past this
            /// count are still marshaled.
            /// </summary>
            public Int32 iSubscribeCameraNum;                 //订阅车载摄像机个数iCameraNum
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_256)]
            public SUBSCRIBE_CAMERA_INFO[] stCameraInfoList;   //订阅车载摄像机信息列表 SUBSCRIBE_CAMERA_INFO
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_64)]
            public byte[] byRes;                          //保留
        };

        //订阅GPS信息 SUBSCRIBE_GPS_INFO
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSCRIBE_GPS_INFO
        {
            /// <summary>
            /// 264 bytes. This struct goes with iVMS_SDK_SubscribeGPS, a separate path from the V21
            /// overload that takes SUBSCRIBE_MES_GPS_INFO. Its fGPSCallBack delegate needs to stay
            /// referenced until iVMS_SDK_UnSubscribeGPS.
            /// </summary>
            public UInt32 dwSize;                              //结构体长度，用于版本匹配
            public UInt32 dwPlatformType;                         //平台类型平台编号
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                          //保留
        };

        /*
        * 函数名：iVMS_SDK_SubscribeGPS
        * 描述：  订阅GPS
        * 参数：
        *        iUserhandle：                     用户登录句柄
        *        pSubscribeGPSInfo：               输入的gps订阅参数（平台类型\保留字段）
        *        fGPSFun：                         GPS上报回调函数
        * 返回值：成功: 0, 失败：错误标识
        */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_SubscribeGPS(Int32 iUserHandle, ref SUBSCRIBE_GPS_INFO pSUBSCRIBE_GPS_INFO, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate.fGPSCallBack fGPSFun);

        /*
         * 函数名：iVMS_SDK_UnSubscribeGPS
         * 描述：  取消订阅GPS
         * 参数：
         *        iUserhandle：                                   用户登录句柄
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_UnSubscribeGPS(Int32 iUserHandle);

        /*
        * 函数名：iVMS_SDK_SendVehicleMsg
        * 描述：  发送车机消息
        * 参数：
        *        iUserhandle：                         用户登录句柄
        *        pSEND_VEHICLE_MSG_INFO：              输入待发送信息
        * 返回值：成功: 0, 失败：错误标识
        */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SEND_VEHICLE_MSG_INFO
        {
            /// <summary>
            /// In a 64-bit process the pointer sits at offset 72 right after the 64-byte key,
            /// giving 72 + 8 + 256 = 336 bytes.
            /// </summary>
            public UInt32 dwSize;                             //结构体长度，用于版本匹配
            public UInt32 dwPlatformType;                        //平台类型平台编号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sDeviceKeyID;                       //车载设备Keyid
            /// <summary>
            /// Only the address is marshaled. The message bytes, their encoding and their lifetime
            /// through the call are entirely up to the caller.
            /// </summary>
            public IntPtr pMsg;                                  //需要发送的消息
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                         //保留
        };

        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_SendVehicleMsg(Int32 iUserHandle, ref SEND_VEHICLE_MSG_INFO pSEND_VEHICLE_MSG_INFO);

        //历史数据查询条件 SUBSCRIBE_ES_VEHICLES_INFO
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSCRIBE_PES_VEHICLES_INFO
        {
            /// <summary>
            /// 132 bytes: dwSize, a 64-byte parking-lot ID and 64 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                                                //结构体长度，用于版本匹配
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sParkingLotID;                                          //停车场ID
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_64)]
            public byte[] byRes;                                            //保留
        };

        //SUBSCRIBE_CAMERA_INFO
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSCRIBE_CAMERA_INFO
        {
            /// <summary>
            /// Several comma-joined codes have to share one 64-byte buffer that includes the
            /// terminator. For example, three 20-character codes with two commas take 62 bytes plus
            /// the terminator, 63, which just fits. A fourth code would be cut off.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sCameraIndexCodes;                                 //摄像机唯一标识集合，多个用逗号隔开 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_32)]
            public byte[] byRes;                                       //保留
        };

        //SUBSCRIBE_PES_ALARM_INFO
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSCRIBE_PES_ALARM_INFO
        {
            /// <summary>
            /// 1,160 bytes: dwSize, the count, 256 Int32 slots, the 64-byte parking-lot key and 64
            /// reserved bytes. The count and array follow the same rules as in
            /// SUBSCRIBE_ES_ALARM_INFO.
            /// </summary>
            public UInt32 dwSize;                             //结构体长度，用于版本匹配
            public Int32 iSubscribeAlarmTypeNum;             //订阅的报警类型个数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_256)]
            public Int32[] iAlarmTypeList;                    //订阅的报警类型列表,结合平台报警类型
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sParkingLotID;                      //停车场KeyID
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_64)]
            public byte[] byRes;                           //保留
        };

        //SUBSCRIBE_MES_GPS_INFO
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSCRIBE_MES_GPS_INFO
        {
            public UInt32 dwSize;                            //结构体长度，用于版本匹配
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_64)]
            public byte[] byRes;                          //保留
        };
        /*
        * 函数名：iVMS_SDK_QueryGPSHistoryData
        * 描述：  查询历史GPS数据
        * 参数：
        *        iUserhandle：                         用户登录句柄
        *        pQUERY_GPS_HISTORY_DATA_INFO：        输入的查询参数
        *        pPLAT_GPSLIST：                       出参：返回的GPS结果
        * 返回值：成功: 0, 失败：错误标识
        */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct QUERY_GPS_HISTORY_DATA_INFO
        {
            /// <summary>
            /// 352 bytes: 72 bytes up to the key's end, two Int64 times at 72 and 80 with no
            /// padding, page fields at 88 and 92, then 256 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                      //结构体长度
            public UInt32 dwPlatformType;                   //平台类型
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string sDeviceKeyID;                //车载设备(DeviceKeyID)
            public Int64 lStartTime;                   //查询起始时间
            public Int64 lEndTime;                     //查询结束时间
            public UInt32 dwPage;                           //查询页码,自然数
            public UInt32 dwPageSize;                       //每页数量,自然数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                        //保留字段
        };

        /// <summary>
        /// Results come back through PLAT_GPSLIST. The records behind its pGPSInfo are read as
        /// GPS_INFO with a 96-byte stride.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryGPSHistoryData(Int32 iUserHandle, ref QUERY_GPS_HISTORY_DATA_INFO pQUERY_GPS_HISTORY_DATA_INFO, ref PLAT_GPSLIST pPLAT_GPSLIST);


        //GPS查询列表
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct GPS_INFO
        {
            /// <summary>
            /// 96 bytes: a 64-byte device code, three Int64 values starting at offset 64 (already
            /// 8-aligned), and two int fields.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_KEYID_LEN)]
            public string szEhomeIndexCode;                //EHome车载设备唯一标识
            public Int64 lTime;                        //GPS时间（UTC）
            public Int64 lLongitude;                   //经度                                      
            public Int64 lLatitude;                    //纬度                                          
            public int iDirection;                   //方向角（C度）
            public int iSpeed;                       //车速（km/h）
        };


        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_GPSLIST
        {
            public UInt32 dwTotal;          //设备记录总条数
            /// <summary>
            /// Unlike the request structs, where dwSize is a byte length, this field is described
            /// as the number of records returned. It is the loop bound when reading pGPSInfo;
            /// dwTotal counts across all pages.
            /// </summary>
            public UInt32 dwSize;           //已返回设备记录数
            /// <summary>
            /// Record i starts at pGPSInfo + i * 96, so the fifth record (i = 4) begins at byte
            /// 384.
            /// </summary>
            public IntPtr pGPSInfo;       // 查询结果数组 LPGPS_INFO
        };

        /*
            * 函数名：iVMS_SDK_GetPlatformVersion
            * 描述：  获取各组件软件版本信息
            * 参数：
            *        iUserhandle：                            登陆句柄
            *        pPlatformVersionInfo：                   出参，平台地址信息，在打开各子系统页面时需携带
            *        pPLATFORM_VERSION：                      出参，各子系统名称、软件版本号以及访问地址
            * 返回值：成功: 0, 失败：错误编码
            */
        //版本号
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLATFORM_VERSION
        {
            /// <summary>
            /// 8,580 bytes: two 128-byte strings, the UInt32 platform type, then 32 SUBSYSTEM
            /// records of 260 bytes inline.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string strPlatfromName;                      //平台名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string strPlatfromVersion;                   //产品版本,Eg:5.20.1

            public UInt32 dwPlatformType;                            //平台类型平台编号
            /// <summary>
            /// A fixed 32 slots with no count field. The managed array must be allocated at 32
            /// elements before the call, even though the call only fills it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = VERSION_LEN_32)]
            public SUBSYSTEM[] SubSystems;                          //出参，列表，各子系统名称、软件版本号以及访问地址
        };

        /// <summary>
        /// 260 bytes: two 128-byte strings around a UInt32.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSYSTEM
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string strName;                              //子系统名称，如：enterprise-cmsV3.5
            public UInt32 dwPlatformType;                            //平台类型
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string strVersion;                           //子系统对应的软件版本号
        };

        /// <summary>
        /// 524 bytes. It starts with the same address and port fields as
        /// GET_PLATFORM_VERSION_IN_PARAM, but its 256 reserved bytes (against 32 there) make the
        /// two different sizes, so they cannot stand in for each other.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLATFORM_VERSION_INFO
        {
            public UInt32 dwSize;                                //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sCPMAddress;                           //CPM地址（域名或者IP最大长度为128），可为空
            public UInt32 dwCPMPort;                                //CPM端口
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string sCMSAddress;                           //CMS地址（域名或者IP最大长度为128）,可为空
            public UInt32 dwCMSPort;                                //CMS端口，若为==0接口会自动获取CMS端口号
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                                //保留字段
        };

        /// <summary>
        /// Takes no user handle. Its only inputs are the addresses and ports in
        /// pPlatformVersionInfo, and the output arrives through the copy-back of the second struct.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetPlatformVersion(ref PLATFORM_VERSION_INFO pPlatformVersionInfo, ref PLATFORM_VERSION pPLATFORM_VERSION);

        /*
        * 函数名：iVMS_SDK_GetPlatformConfig
        * 描述：  获取各组件访问地址信息
        * 参数：
        *        pInParam：                                 输入平台地址信息
        *        pOutParam：                                输出各平台信息
        * 返回值：成功: 0, 失败：错误标识
        */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct GET_PLATFORM_VERSION_IN_PARAM
        {
            /// <summary>
            /// 300 bytes: 268 bytes of address and port fields plus 32 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                         //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sCPMAddress;                    //CPM地址（域名或者IP最大长度为128）   
            public UInt32 dwCPMPort;                           //CPM端口
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sCMSAddress;                    //CMS地址（域名或者IP最大长度为128）
            public UInt32 dwCMSPort;                           //CMS端口，若为==0接口会自动获取CMS端口号
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = VERSION_LEN_32)]
            public byte[] byRes;                         //保留字段
        };

        //================获取平台各组件的软件版本号
        //PLATFORM_VERSION_INFO
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLATFORM_VERSION_INFO_V20
        {
            /// <summary>
            /// 264 bytes: dwSize, a 128-byte name, a 32-byte version, the UInt32 platform type, a
            /// 64-byte context string and 32 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                                //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string strPlatfromName;                       //平台名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VERSION_LEN_32)]
            public string strPlatfromVersion;                             //产品版本,Eg:5.20.1
            public UInt32 dwPlatformType;                                     //平台类型平台编号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PLATFORM_CONTENT_LEN_32)]
            public string sPlatformContext;                                   //平台上下文信息
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = VERSION_LEN_32)]
            public byte[] byRes;                                     //保留字段
        };

        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct GET_PLATFORM_VERSION_OUT_PARAM
        {
            /// <summary>
            /// 32 records of 264 bytes, so the out struct is 8,448 bytes. There is no count field,
            /// so unused slots are told apart only by their contents.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_PLATFORM_COUNT)]
            public PLATFORM_VERSION_INFO_V20[] pPLATFORM_VERSION_INFO_V20;                                 //平台类型平台编号
        };

        /// <summary>
        /// The first argument is passed by value and selects what is fetched. The input is the
        /// address block, and the platform list arrives through the copy-back of pOutParam. No
        /// login handle is involved.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetPlatformConfig(UInt32 iGetPlatformConfigType, ref GET_PLATFORM_VERSION_IN_PARAM pInParam, ref GET_PLATFORM_VERSION_OUT_PARAM pOutParam);

        /*
        * 函数名：iVMS_SDK_GetPlatformCapability
        * 描述：  获取平台能力集
        * 参数：
        *        lUserId                          用户ID
        *        pPLATFORM_CAPABILITY             平台能力集
        * 返回值：成功: 0, 失败：错误标识
        */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SUBSYSINFO
        {
            /// <summary>
            /// 260 bytes: a 128-byte name, the UInt32 platform type and a 128-byte access string.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string strName;                           //子系统名称，例：cms...
            public UInt32 dwPlatformType;                         //平台类型 enumPlatformType
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string strAccessURL;                      //访问协议
        };

        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLATFORM_CAPABILITY
        {
            /// <summary>
            /// PLATFORM_CAPABILITY is 16,776 bytes: 4 + 128 + 4 bytes of header, then 64 SUBSYSINFO
            /// records of 260 bytes.
            /// </summary>
            public Int32 iSDKSupport;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string strPlatformName;                       //平台名称
            public UInt32 dwPlatformType;                             //平台类型 enumPlatformType
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_64)]
            public SUBSYSINFO[] SubSysInfo;                          //子系统信息集（cms，ftp，cpm，ss）
        };

        /// <summary>
        /// Unlike the version and config calls, this one needs the login handle.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetPlatformCapability(Int32 iUserHandle, ref PLATFORM_CAPABILITY pPLATFORM_CAPABILITY);

        /*
        * 函数名：iVMS_SDK_GetPlatformPermission
        * 描述：  获取平台用户资源页面权限
        * 参数：
        *        lUserId                     用户ID
        *        pUSER_CAPABILITY_INFO           查询信息
        *        pUSER_CAPABILITY            用户权限
        * 返回值：成功: 0, 失败：错误标识
        */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct USER_CAPABILITY_INFO
        {
            /// <summary>
            /// 268 bytes: three UInt32 fields and 256 reserved bytes. dwPermissionType selects
            /// which permission set is returned.
            /// </summary>
            public UInt32 dwSize;                         //结构体体长度
            public UInt32 dwPlatformType;                      //平台类型，指定要登录的平台编号   
            public UInt32 dwPermissionType;                    //权限类型，参考SDK_PERMISSION_TYPE_XXXX
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_MAX_LEN)]
            public byte[] byRes;                         //保留字段
        };

        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct USER_CAPABILITY
        {
            /// <summary>
            /// 516 bytes: a UInt32 and 128 Int32 slots. There is no count, so how many resourceIds
            /// are valid is not carried in the struct.
            /// </summary>
            public UInt32 dwPermissionType;                    //平台类型，指定要登录的平台编号   
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_128)]
            public Int32[] resourceIds;                      //权限ID集合
        };

        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetPlatformPermission(Int32 iUserHandle, ref USER_CAPABILITY_INFO pUSER_CAPABILITY_INFO, ref USER_CAPABILITY pUSER_CAPABILITY);

        /*
        * 函数名：iVMS_SDK_GetAllParkingInfo
        * 描述：  获取停车场信息
        * 参数：
        *        iUserhandle                     用户登录句柄
        *        ptr                             停车场结构体列表
        * 返回值：成功: 0, 失败：错误标识
        */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PARKINGLOT_INFO
        {
            /// <summary>
            /// After the 4-byte dwSize and the 64- and 128-byte strings (196 bytes), lCreateTime
            /// moves to offset 200 through 4 bytes of padding for 8-byte alignment.
            /// </summary>
            public UInt32 dwSize;                            //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sParkingLotID;                    //停车场ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_128)]
            public string sParkingLotName;                  //停车场名称
            public Int64 lCreateTime;                     //添加时间
            public Int64 lUpdateTime;                     //更新时间
            /// <summary>
            /// The same total/remaining pair that iVMS_SDK_GetRemainParkCount returns in
            /// PLAT_PARKINGLOT_REMAINING_INFO, as UInt32 and Int32.
            /// </summary>
            public UInt32 dwTotal;                           //停车场总数
            public Int32 iRemaining;                        //剩余车位数
            public Int32 iReleaseRule;                     //放行规则
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ARRAY_LEN_128)]
            public GATEWAY_INFO[] stGatewayInfo;            //封装结构体
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_64)]
            public byte[] byRes;                     //保留字段
        };

        //停车场列表
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_PARKINGLOTLIST
        {
            /// <summary>
            /// A fixed 32 slots with no count. Which entries are filled has to be judged from their
            /// contents.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_PARKINGLOT)]
            public PARKINGLOT_INFO[] pPARKINGLOT_INFO;
        };

        /// <summary>
        /// 4 + 64 + 128 + 64 = 260 bytes of header, so lCreateTime moves to offset 264 after 4
        /// bytes of padding.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct GATEWAY_INFO
        {
            public UInt32 dwSize;                                    //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sGatewayID;                                //车道ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sGatewayName;                              //车道名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sParkingLotID;                             //停车场ID
            public Int64 lCreateTime;                             //添加时间
            public Int64 lUpdateTime;                             //更新时间
            /// <summary>
            /// entrances and exit are full PASSAGES_INFO values laid out inline one after the
            /// other, not pointers, so each copy's nested barrier, screen and arming blocks repeat
            /// twice per gateway.
            /// </summary>
            public PASSAGES_INFO entrances;                          //入口通道
            public PASSAGES_INFO exit;                               //出口通道
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                                 //保留
        };

        /// <summary>
        /// Nested structs sit inline in declaration order. After dwSize, the 64-byte ID and the two
        /// Int32 IDs, barrierController starts at offset 76, followed by screen and armed4Passages.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PASSAGES_INFO
        {
            public UInt32 dwSize;                                //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sPassagesID;                           //通道ID
            /// <summary>
            /// An ID with the same name as PLAT_CAMERAINFO.iCameraID, which lets the lane camera be
            /// matched to a record from the camera query.
            /// </summary>
            public Int32 iCameraID;                               //车道内摄像机ID
            public Int32 iDeviceID;                               //车道内摄像机对应的设备ID
            public BARRIERCONTROLLER_INFO barrierController;     //通道内道闸控制器配置
            public SCREEN_INFO screen;                           //通道内显示屏配置
            public ARMED4PASSAGES_INFO armed4Passages;           //通道内布下防状态
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                             //保留
        };

        /// <summary>
        /// 216 bytes. The single flag byte is followed by a struct whose Int32 fields need 4-byte
        /// alignment, so sequential layout pads 3 bytes and barrierControllerConfig starts at
        /// offset 4.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct BARRIERCONTROLLER_INFO
        {
            /// <summary>
            /// A byte, not a bool. 0 or 1 is stored in exactly one byte, matching the native
            /// layout.
            /// </summary>
            public byte bEnableBarrierController;                //是否启用通道道闸控制器：0 否，1 是
            public BARRIERCONTROLLER_CONFIG_INFO barrierControllerConfig;//通道内道闸控制器配置
        };

        /// <summary>
        /// 212 bytes: a 128-byte name, an Int32 type, then two 40-byte BARRIERPARAM_INFO blocks.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct BARRIERCONTROLLER_CONFIG_INFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_128)]
            public string sBarrierName;                          //道闸控制器名称
            public Int32 iBarrierType;                           //道闸控制器类型
            /// <summary>
            /// Opening and closing are described by the same struct type in two separate inline
            /// copies, so each can carry its own channel, relay and serial settings.
            /// </summary>
            public BARRIERPARAM_INFO barrierOpenParam;                //开闸参数
            public BARRIERPARAM_INFO barrierCloseParam;               //关闸参数
        };

        /// <summary>
        /// 40 bytes: six 4-byte fields and 16 reserved bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct BARRIERPARAM_INFO
        {
            public UInt32 dwSize;                            //结构体长度
            public Int32 iBaudRate;                          //波特率：9025，9033为0（通过RS485）
            public Int32 iChannelNo;                         //道闸控制器和控制电脑之间桥接口通道编号
            public Int32 iIOID;                              //iobox类型道闸时，对应的继电器输出点
            public Int32 iRelayNumber;                       //常开松开继电器的输出路数
            public Int32 iSerialNumber;                      //道闸控制器序列号，9025，9033填写控制电脑上虚拟串口号

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                        //保留
        };

        /// <summary>
        /// Same pattern as BARRIERCONTROLLER_INFO: one flag byte, 3 bytes of padding, then the
        /// 812-byte SCREENCONFIG_INFO at offset 4.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SCREEN_INFO
        {
            public byte bEnableScreen;                           //是否启用通道柜显示屏：0 否，1 是
            public SCREENCONFIG_INFO screenConfig;               //通道内显示屏配置  
        };

        /// <summary>
        /// 812 bytes: three 4-byte fields, two 256-byte strings, an Int32, a 128-byte IP string, an
        /// Int32, a 128-byte name, two Int32 fields and 16 reserved bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct SCREENCONFIG_INFO
        {
            public UInt32 dwSize;                           //结构体长度
            public Int32 iCommunicationMode;                //屏和控制电脑通信方式：1 通过RS485，2 通过TCP/IP网路，
            /// <summary>
            /// The listed control letters are character codes stored in an Int32, so 'A' is passed
            /// as 65 and 'E' as 69.
            /// </summary>
            public Int32 iControlCode;                      //屏控制代码，高亮（‘A’），闪烁（‘B’），滚动（C）， 左移（’D’）和右移（‘E’）
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_256)]
            public string sDefaultDisplayContent;           //默认显示内容
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_256)]
            public string displayContent;                   //待显示信息
            public Int32 iFontColor;                        //字体颜色：0 红，1 绿
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sIpAddress;                       //屏详细信息，IP地址
            public Int32 iPlaySpeed;                        //播放速度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sScreenName;                      //屏名称
            public Int32 iScrollWay;                        //滚动显示方式，顺时针：0，逆时针：1
            public Int32 iSerialNumber;                     //屏序列号
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                       //保留
        };

        /// <summary>
        /// 92 bytes. dwSize takes 0 to 3 and the flag byte 4, the 64-byte session string runs from
        /// 5 to 69, iArmingPersonId is pushed to offset 72 by 3 bytes of padding, and the 16
        /// reserved bytes end at 92.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct ARMED4PASSAGES_INFO
        {
            public UInt32 dwSize;                                   //结构体长度
            public byte bArmedState;                                //是否启用通道布防：1 布防，0 撤防
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sArmingClientSession;                     //布防客户端Session，布下防返回的值，非空表示已启用
            public Int32 iArmingPersonId;                          //布防人员ID
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                               //保留
        };

        /// <summary>
        /// Takes a raw pointer, so nothing is converted on the way in or out. The caller supplies
        /// unmanaged memory big enough for the layout it will read, for example
        /// Marshal.SizeOf(typeof(PLAT_PARKINGLOTLIST)) bytes, and gets managed values only through
        /// an explicit Marshal.PtrToStructure afterwards.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetAllParkingInfo(Int32 iUserHandle, IntPtr ptr);


        /*
         * 函数名：iVMS_SDK_RegBarrierGate
         * 描述：  设备注册
         * 参数：
         *        iUserhandle                      用户登录句柄
         *        pPLAT_REG_BARRIERGATE_INFO       设备信息
         * 返回值：成功: 0, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_REG_BARRIERGATE_INFO
        {
            /// <summary>
            /// 328 bytes: dwSize, a 128-byte IP, the port, 64-byte user name and password buffers,
            /// and 64 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                                   //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sDeviceIP;                                //设备的IP地址
            public UInt32 dwDevicePort;                                 //设备的服务端口
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sDeviceUserName;                          //设备登录的用户名
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sDevicePassword;                          //设备登录的密码
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_64)]
            public byte[] byRes;                              //保留
        };

        /// <summary>
        /// Registration, control and unregistration form one sequence. The registration handle is
        /// carried in dwRegHandle by both PLAT_CONTROL_BARRIERGATE_INFO and
        /// PLAT_UNREG_BARRIERGATE_INFO.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_RegBarrierGate(Int32 iUserHandle, ref PLAT_REG_BARRIERGATE_INFO pCond);


        /*
         * 函数名：iVMS_SDK_ControlBarrierGate
         * 描述：  远程控制道闸
         * 参数：
         *        iUserhandle                              用户登录句柄
         *        pPLAT_CONTROL_BARRIERGATE_INFO           远程道闸控制参数
         * 返回值：成功: 0, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_CONTROL_BARRIERGATE_INFO
        {
            /// <summary>
            /// 32 bytes: four UInt32 fields and 16 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                                   //结构体长度
            public UInt32 dwRegHandle;                                  //道闸注册句柄
            public UInt32 dwBarrierGateCtrlType;                        //道闸控制类型，参考枚举BarrierGateCtrlType
            /// <summary>
            /// A new struct leaves this at 0, the channel the note gives as the default.
            /// </summary>
            public UInt32 dwChannelNo;                                 //通道号，如果未指定则默认0
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                              //保留
        };

        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_ControlBarrierGate(Int32 iUserHandle, ref PLAT_CONTROL_BARRIERGATE_INFO pCond);


        /*
         * 函数名：iVMS_SDK_UnRegBarrierGate
         * 描述：  设备注销
         * 参数：
         *        iUserhandle                              用户登录句柄
         *        pPLAT_UNREG_BARRIERGATE_INFO             设备注销参数
         * 返回值：成功: 0, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_UNREG_BARRIERGATE_INFO
        {
            /// <summary>
            /// 24 bytes: two UInt32 fields and 16 reserved bytes. dwRegHandle must carry the same
            /// value used for control.
            /// </summary>
            public UInt32 dwSize;                                   //结构体长度
            public UInt32 dwRegHandle;                                  //注册句柄
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                              //保留
        };

        /// <summary>
        /// After this call the registration handle should not appear in another control request.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_UnRegBarrierGate(Int32 iUserHandle, ref PLAT_UNREG_BARRIERGATE_INFO pCond);

        /*
         * 函数名：iVMS_SDK_GetLastPassVehicle
         * 描述：  查询上一辆车信息
         * 参数：
         *        iUserhandle                      用户登录句柄
         *        pPLAT_QUERY_LASTPASSVEHICLE_INFO 查询最后一辆车辆信息
         *        pPLAT_VEHICLE_INFO               查询结果
         * 返回值：成功: 0, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_QUERY_LASTPASSVEHICLE_INFO
        {
            /// <summary>
            /// 296 bytes: dwSize, two 64-byte IDs, the UInt32 passage type, the 128-byte plate and
            /// 32 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                                   //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sParkingLotID;                            //停车场ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sPassagesID;                              //通道ID
            /// <summary>
            /// Uses the same 1000 and 2000 codes as PLAT_VEHICLE_INFO.iPassageType, stored here as
            /// UInt32 rather than Int32.
            /// </summary>
            public UInt32 dwPassageType;                                //过车类型：1000：入场，2000：出场
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sPlateLicense;                            //车牌明文信息
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_32)]
            public byte[] byRes;                              //保留
        };

        /// <summary>
        /// The result arrives through the copy-back of pResult. Nothing useful is in it unless the
        /// call reports success.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetLastPassVehicle(Int32 iUserHandle, ref PLAT_QUERY_LASTPASSVEHICLE_INFO pCond, ref PLAT_VEHICLE_INFO pResult);

        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_VEHICLE_INFO
        {
            /// <summary>
            /// 1,480 bytes. The Int64 lPassTime lands at offset 720, already 8-aligned. The fields
            /// end at 1,476, and 4 bytes of tail padding follow. That is also the stride for the
            /// records behind PLAT_VEHICLESLIST.pVehiclesInfo.
            /// </summary>
            public UInt32 dwSize;                                   //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sCharge;                                  //车主名称
            public Int32 iVehicleColorType;                         //车身颜色
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sContact;                                 //车主联系方式
            public Int32 iCountry;                                  //国家，0-中国,1-美国,2-德国,3-法国
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sDepartment;                              //车主所属部门
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sGatewayId;                               //车道ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sOwnerName;                               //车主名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sParkingLotId;                            //停车场ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sPassageId;                               //车路ID
            public Int32 iParkingType;                              //停车类型，临时、储值、免费
            public Int64 lPassTime;                                 //通过时间
            public Int32 iPassageType;                              //过车类型：1000-入场，2000-出场
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sPlateLicense;                            //车牌明文信息
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_256)]
            public string sPlateLicenseImageUrl;                    //车牌小图
            public Int32 iReleaseRule;                              //放行规则：0-不限车位，1-限制车位，2-仅无牌车入场
            public Int32	iGenderType;							//性别，0-未知，1-男，2-女
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sVehicleId;                               //车辆记录ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_256)]
            public string sVehicleImageUrl;                         //车辆图片URL
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ARRAY_LEN_32)]
            public byte[] byRes;                              //保留
        };

        /*
         * 函数名：iVMS_SDK_DownLoadCarCapture
         * 描述：  下载过车抓拍图片
         * 参数：
         *        iUserhandle                              用户登录句柄
         *        pPLAT_DOWNLOAD_CAR_CAPTURE_INFO          车辆抓拍保存指令
         * 返回值：成功: 0, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_DOWNLOAD_CAR_CAPTURE_INFO
        {
            /// <summary>
            /// 644 bytes: dwSize, two 256-byte strings and 128 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                                   //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_256)]
            public string sFileName;                                //保存文件绝对路径
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_256)]
            public string sImageUrl;                                //车辆抓拍图储存路径
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_128)]
            public byte[] byRes;                              //保留
        };

        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_DownLoadCarCapture(Int32 iUserHandle, ref PLAT_DOWNLOAD_CAR_CAPTURE_INFO pCond);


        /*
         * 函数名：iVMS_SDK_GetVehicleStatistics
         * 描述：  车辆流量统计
         * 参数：
         *        iUserhandle                              用户登录句柄
         *        pPLAT_QUERY_VEHICLE_STATISTICS_INFO      车辆流量统计指令
         * 返回值：成功: 0, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_QUERY_VEHICLE_STATISTICS_INFO
        {
            /// <summary>
            /// 136 bytes up to the end of iPassageType, so the Int64 times sit at 136 and 144 with
            /// no padding, giving 168 bytes with the reserve.
            /// </summary>
            public UInt32 dwSize;                                    //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sParkingLotID;                             //停车场ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sPassagesID;                               //通道ID
            public Int32 iPassageType;                               //过车类型 1000：进场 2000：出场 5000：其它，暂时没有此类型，可为非必选
            public Int64 lStartTime;                                 //统计开始时间
            public Int64 lEndTime;                                   //统计截止时间
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                               //保留
        };

        /// <summary>
        /// The signature has no output struct, so the returned Int32 is the only channel for any
        /// result this call produces.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetVehicleStatistics(Int32 iUserHandle, ref PLAT_QUERY_VEHICLE_STATISTICS_INFO pCond);

        /*
         * 函数名：iVMS_SDK_GetRemainParkCount
         * 描述：  查询停车场剩余车位数
         * 参数：
         *        iUserhandle                              用户登录句柄
         *        pPLAT_QUERY_PARKINGLOT_REMAINING_INFO    停车库信息
         *        pPLAT_PARKINGLOT_REMAINING_INFO          查询结果
         * 返回值：成功: 0, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_QUERY_PARKINGLOT_REMAINING_INFO
        {
            /// <summary>
            /// 84 bytes: dwSize, a 64-byte parking-lot ID and 16 reserved bytes.
            /// </summary>
            public UInt32 dwSize;                                   //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sParkingLotID;                            //停车场ID
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                              //保留
        };

        /// <summary>
        /// 28 bytes: two 4-byte counts after dwSize, and 16 reserved bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_PARKINGLOT_REMAINING_INFO
        {
            public UInt32 dwSize;                                                 //结构体长度
            public UInt32 dwTotal;                                                    //总数
            public Int32 iRemainingNum;                                          //空余停车位数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                                            //保留
        };

        /// <summary>
        /// The counts arrive through the copy-back of pResult, which is read only after the call
        /// reports success.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetRemainParkCount(Int32 iUserHandle, ref PLAT_QUERY_PARKINGLOT_REMAINING_INFO pCond, ref PLAT_PARKINGLOT_REMAINING_INFO pResult);

        /*
         * 函数名：iVMS_SDK_QueryVehicleRecognitionData
         * 描述：  车牌智能分析检索接口
         * 参数：
         *        iUserhandle                              用户登录句柄
         *        pCond                                    查询车辆分析结果的条件
         *        pResultList                              查询到的车辆记录
         * 返回值：成功: 0, 失败：错误标识
         */
        //检索
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_QUERY_VEHICLE_RECOGNITION_DATA_INFO
        {
            /// <summary>
            /// With natural alignment, the 4-byte dwSize is followed by 4 bytes of padding, so
            /// lStartTime sits at offset 8, not 4. The fields end at 100, and the struct rounds up
            /// to 104 bytes.
            /// </summary>
            public UInt32 dwSize;                                   //结构体长度
            public Int64 lStartTime;                                //检索结果开始时间
            public Int64 lEndTime;                                  //检索结果结束时间
            public Int32 iCameraId;                                 //摄像机编号
            public Int32 iPlatColorType;                            //牌照颜色枚举
            public Int32 iVehicleType;                              //车辆类型
            public Int32 iVehicleColorType;                         //车身颜色类型
            public Int32 iVehicleLogo;                              //车辆品牌
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_32)]
            public string sPlateLicense;                            //车牌号
            /// <summary>
            /// Zero-based like the resource query: page 0 is the first dwPageSize records.
            /// </summary>
            public UInt32 dwPage;                                   //查询页码，从0开始
            public UInt32 dwPageSize;                               //每页数量
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                              //保留
        };

        //结果
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_VEHICLE_LOG_INFO
        {
            /// <summary>
            /// After 4 + 32 + 20 + 64 + 256 + 4 = 380 bytes, lTriggerTime is padded to offset 384,
            /// and the record ends at 408 bytes. That is the stride for pVehicleLogInfo.
            /// </summary>
            public UInt32 dwSize;                                    //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_32)]
            public string sPlateLicense;                             //车牌明文信息
            public Int32 iVehicleType;                               //车辆类型
            public Int32 iVehicleColorType;                          //车身颜色类型
            public Int32 iVehicleLogo;                               //车辆品牌
            public Int32 iPlateColorType;                            //牌照颜色类型
            public Int32 iCameraId;                                  //该记录对应摄像机编号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sCameraName;                               //摄像机名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_256)]
            public string sVehicleImageURL;                          //车辆图片URL地址
            public Int32 iImageSaveResult;                           //图片保存结果
            public Int64 lTriggerTime;                               //触发时间
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                               //保留
        };

        /// <summary>
        /// Holds only a total and a pointer, with no per-page count, so the struct itself does not
        /// say how many records are behind pVehicleLogInfo for this call. In a 64-bit process the
        /// pointer sits at offset 8 after 4 bytes of padding.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_VEHICLELOGLIST
        {
            public UInt32 dwTotalNum;          //结果总数
            public IntPtr pVehicleLogInfo;       // 查询结果结构 LPPLAT_VEHICLE_LOG_INFO
        };

        /// <summary>
        /// The result list arrives through the copy-back of pResultList. Its records are read with
        /// the 408-byte PLAT_VEHICLE_LOG_INFO stride.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryVehicleRecognitionData(Int32 iUserHandle, ref PLAT_QUERY_VEHICLE_RECOGNITION_DATA_INFO pCond, ref PLAT_VEHICLELOGLIST pResultList);

        /*
         * 函数名：iVMS_SDK_QueryLPRAlarmLogData
         * 描述：  车牌智能分析报警检索
         * 参数：
         *        iUserhandle                              用户登录句柄
         *        pCond                                    检索报警的条件
         *        pResultList                              查询的报警结果
         * 返回值：成功: 0, 失败：错误标识
         */
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_QUERY_LPR_ALARM_LOG_INFO
        {
            /// <summary>
            /// Exactly 256 bytes. dwSize is followed by 4 bytes of padding, the Int64 times sit at
            /// 8 and 16, the 128-byte name runs from 24 to 152, the minor-type array takes 160 to
            /// 228 after three Int32 fields, and the count, paging fields and reserve fill the
            /// rest.
            /// </summary>
            public UInt32 dwSize;                                   //结构体长度
            public Int64 lStartTime;                                //开始时间
            public Int64 lEndTime;                                  //结束时间
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sAlarmName;                               //报警名称
            public Int32 iSourceId;                                 //报警源编号

            /// <summary>
            /// Each search type uses different fields. Per the notes, iMainType applies with types
            /// 1 and 2, and the minor-type array with types 1 and 3.
            /// </summary>
            public Int32 iAlarmLogSearchType;                       //检索类型。1：getAllAlarmLog接口 2：getAlarmLog接口 3：getAlarmLogFromRelation接口
            public Int32 iMainType;                                 //报警大类型。1：getAllAlarmLog接口  2：getAlarmLog接口
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public Int32[] iMinorType;                              //报警小类型数组,iMainType=无效值时生效。1：getAllAlarmLog接口  3：getAlarmLogFromRelation接口
            public Int32 iMinorTypeLength;                          //报警小类型数组的成员个数
            public UInt32 dwPage;                                   //查询页码，从0开始
            public UInt32 dwPageSize;                               //每页返回的记录数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                              //保留
        };

        //结果
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_LPR_ALARM_LOG_INFO
        {
            /// <summary>
            /// 1,272 bytes per record. After five Int32 fields (up to 100), lTriggerTime is padded
            /// to offset 104 and lEndTime follows at 112. The string and Int32 fields after that
            /// bring the total to 1,272 with no tail padding, which is the stride for
            /// pAlarmLogInfo.
            /// </summary>
            public UInt32 dwSize;                                    //结构体长度
            public Int32 iAlarmType;                                 //报警类型。1：摄像机报警，2：报警设备报警2
            public Int32 iEventId;                                   //事件编号
            public Int32 iCameraId;                                  //摄像机编号 
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sCameraName;                               //摄像机名称
            public Int32 iGroupId;                                   //防区编号
            public Int32 iEventElemType;                             //事件元素类型，0（摄像机）
            public Int32 iAlarmLogId;                                //报警记录编号
            public Int32 iMainType;                                  //车牌报警大类。0全部，1黑名单报警，2智能过车，3给车辆加黑报警，4白名单报警，5白名单无入场报警，6白名单无出场报警
            public Int32 iMinorType;                                 //车牌报警小类。400黑名单_出场报警，422黑名单_入场报警，431智能过车，401黑名单_入场杠未打开报警，402黑名单_强行开闸报警，500布控成功_入场杠打开报警，502布控成功_强行开闸报警，432加白报警，433全屏焦点检测超时但回读焦点清晰报警，434系统重启事件报警，3201白名单抓拍_出场杠未打开报警，3202白名单抓拍_强行开闸报警，411黑名单强行关闸报警，503布控成功强行关闸报警，412黑名单_出场杠未打开报警，504布控成功_出场杠打开出场杠未打开报警 3201白名单抓拍强行关闸报警，1553白名单保存失败报警 3203白名单抓拍障碍物检测，806加白车辆返校使用期限即将过期（3个月、20天）303车辆加黑失败，306车辆加白失败
            public Int64 lTriggerTime;                              //发生报警的时间
            public Int64 lEndTime;                                  //报警结束的时间
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sVehicleListIndexcode;                    //名单唯一标识
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sVehicleIndexcode;                        //车辆唯一标识
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_32)]
            public string sPlateNumber;                             //车牌号码
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_32)]
            public string sOwnerName;                               //车主姓名
            public Int32 iOwnerGender;                              //车主性别 性别：0-未知，1-男，2-女
            public Int32 iCountry;                                  //国家
            public Int32 iVehicleColorType;                         //车身颜色类型
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_32)]
            public string sVehicleBrand;                            //品牌
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_32)]
            public string sVehicleModel;                            //型号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_32)]
            public string sPhone;                                   //电话
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sEMail;                                   //邮箱
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_128)]
            public string sContactAddress;                          //联系地址
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_256)]
            public string sVehicleImageUrl;                         //车辆照片URL
            /// <summary>
            /// Any non-zero value means recording was triggered, so tests should compare against 0
            /// rather than 1.
            /// </summary>
            public Int32 iTriggerRecord;                            // 报警触发是否录像 0(不录像)，非0(录像)
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sMonitoringPoint;                         //监控点名称
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_256)]
            public string sLogRemark;                               //日志详情
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                              //保留
        };

        /// <summary>
        /// Like the vehicle log list, it carries a total and a pointer but no count for the current
        /// page.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_LPRALARMLOGLIST
        {
            public UInt32 dwTotalNum;          //结果总数
            public IntPtr pAlarmLogInfo;       // 查询结果数组 LPPLAT_LPR_ALARM_LOG_INFO
        };

        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_QueryLPRAlarmLogData(Int32 iUserHandle, ref PLAT_QUERY_LPR_ALARM_LOG_INFO pCond, ref PLAT_LPRALARMLOGLIST pResultList);


        /*
         * 函数名：iVMS_SDK_GetBlackWhiteList
         * 描述：  查询黑白名单信息
         * 参数：
         *        iUserhandle                              用户登录句柄
         *        pPLAT_GET_BLACKWHITELIST_INFO            查询黑白名单条件
         *        pPLAT_BLACKWHITELIST                     查询结果
         * 返回值：成功: 0, 失败：错误标识
         */
        //配置条件
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_GET_BLACKWHITELIST_INFO
        {
            /// <summary>
            /// 92 bytes: dwSize, a 64-byte ID, the zero-based page, the page size and 16 reserved
            /// bytes.
            /// </summary>
            public UInt32 dwSize;                               //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sParkingLotId;                        //停车场ID
            public UInt32 dwPage;                                   //查询页码，从0开始
            public UInt32 dwPageSize;                               //每页大小
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_16)]
            public byte[] byRes;                              //保留
        };

        //配置结果
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_BLACKWHITE_INFO
        {
            /// <summary>
            /// 712 bytes. The fields up to iSex end at 660, so lEffectiveStartTime is padded to
            /// offset 664 and lEffectiveEndTime sits at 672. The 32 reserved bytes then end the
            /// record at 712, which is the stride for pBlackWhiteInfo.
            /// </summary>
            public UInt32 dwSize;                               //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sBlackWhiteId;                        //黑白名单ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sParkingLotId;                        //停车场ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sPlateLicense;                        //车辆牌照明文信息
            public Int32 iParkingType;                          //停车类型 0-临时，1-储值、2-白名单
            public Int32 iReleaseRule;                          //放行规则 0-不限车位，1-限制车位，2-仅无牌车入场
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sOwnerName;                           //车主名称
            /// <summary>
            /// Signed, because -1 is one of the listed values, so it should not be stored in an
            /// unsigned type.
            /// </summary>
            public Int32 iIsAlarm;                              //是否报警：在名单中不报警：0 在名单中报警：1 全部报警：-1
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sContact;                             //车主联系方式
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sDepartment;                          //车主所属部门
            public Int32 iSex;                                  //性别，0-保密，1-男，2-女
            public Int64 lEffectiveStartTime;                   //白名单有效期起始时间 若是黑名单则为0
            public Int64 lEffectiveEndTime;                     //白名单有效期截止时间 若是黑名单则为0
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_32)]
            public byte[] byRes;                              //保留
        };

        /// <summary>
        /// Total plus pointer only. The records behind pBlackWhiteInfo are read with the 712-byte
        /// stride.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_BLACKWHITELIST
        {
            public UInt32 dwTotalNum;          //结果总数
            public IntPtr pBlackWhiteInfo;       // 查询结果数组 LPPLAT_BLACKWHITE_INFO
        };

        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetBlackWhiteList(Int32 iUserHandle, ref PLAT_GET_BLACKWHITELIST_INFO pCond, ref PLAT_BLACKWHITELIST pResultList);


        /*
         * 函数名：iVMS_SDK_GetCarParkInfo
         * 描述：  查询停车记录
         * 参数：
         *        iUserhandle                              用户登录句柄
         *        pPLAT_QUERY_VEHICLES_INFO                查询停车信息
         *        pPLAT_VEHICLESLIST                       查询结果
         * 返回值：成功: 0, 失败：错误标识
         */
        //配置条件
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_QUERY_VEHICLES_INFO
        {
            /// <summary>
            /// 528 bytes: string and Int32 fields up to offset 464, already 8-aligned for the Int64
            /// times, then four more 4-byte fields, the 32-byte reserve, and 4 bytes of tail
            /// padding.
            /// </summary>
            public UInt32 dwSize;                               //结构体长度
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sParkingLotId;                        //检索所在停车场ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sPassageId;                           //检索所在车道ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ARRAY_LEN_64)]
            public string sGatewayId;                           //检索所在出入口ID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sPlateLicense;                        //车辆牌照明文信息
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADDRESS_MAX_LEN)]
            public string sOwnerName;                           //车主姓名
            public Int32 iVehicleColor;                         //车身颜色
            public Int32 iCountry;                              //国家 0-中国，1-美国，2-德国，3-法国
            public Int32 iParkingType;                          //停车类型 0-临时，1-储值
            public Int64 lStartTime;                            //停车起始时间
            public Int64 lEndTime;                              //停车截止时间
            public Int32 iReleaseRule;                          //放行规则：0-不限车位，1-限制车位，2-仅无牌车入场
            public UInt32 dwPage;                                      //查询页码，从0开始
            public UInt32 dwPageSize;                                  //每页大小
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = RESERVE_LEN_32)]
            public byte[] byRes;                                 //保留
        };

        //查询结果
        [StructLayoutAttribute(LayoutKind.Sequential)]
        public struct PLAT_VEHICLESLIST
        {
            /// <summary>
            /// Records behind pVehiclesInfo are PLAT_VEHICLE_INFO with a 1,480-byte stride, so
            /// record 3 starts at byte 4,440. As with the other total-only lists, the struct does
            /// not carry the count for this page.
            /// </summary>
            public UInt32 dwTotalNum;          //结果总数
            public IntPtr pVehiclesInfo;       // 查询结果数组 LPPLAT_VEHICLE_INFO
        };


        /// <summary>
        /// The results arrive through the copy-back of pResultList. The pointer inside must be read
        /// while the native memory it names is still valid.
        /// </summary>
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetCarParkInfo(Int32 iUserHandle, ref PLAT_QUERY_VEHICLES_INFO pCond, ref PLAT_VEHICLESLIST pResultList);

        //--------------------------------------------------------------------------
        //辅助接口
        //--------------------------------------------------------------------------

        /*
         * 函数名：iVMS_SDK_FreeTemporaryData
         * 描述：  释放指针，相关连接接口的返回值进行释放处理
         * 参数：
         *         ptr：                  释放指针
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_FreeTemporaryData(IntPtr ptr);

        /*
         * 函数名：iVMS_SDK_GetLastError
         * 描述：  通过接口错误码，查询接口对应错误类型
         * 参数：  无
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_GetLastError();

        /*
         * 函数名：iVMS_SDK_SetLastError
         * 描述：  设置接口错误码，自定义SDK的错误码
         * 参数：
         *         iError：               接口返回的错误码
         * 返回值：成功: 0, 失败：错误标识
         */
        [DllImport("iVMS5200_SDK_V20.dll")]
        public static extern Int32 iVMS_SDK_SetLastError(Int32 iError);

    }
}
