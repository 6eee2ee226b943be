/*
 * Tracks which native SDK generation, V10 or V20, was called last and sends last-error reads and
 * writes to that SDK's own error slot. The stored version is shared static state, and SetLastError
 * and GetLastError act on whatever version is stored at the moment. A caller should therefore set
 * the version before the error call that belongs to it.
 */
using iVMS5200.Enum;

namespace iVMS5200.Common
{
    class CLastCallVersion
    {
        /// <summary>
        /// Starts at V10, so error calls go to CSDK until SetCurrentCallVersion picks another
        /// version.
        /// </summary>
        internal static enumPlatformVersion m_LastCallVersion = enumPlatformVersion.V10;
        static object m_lock = new object();

        static public void SetCurrentCallVersion(enumPlatformVersion version)
        {
            lock (m_lock)
            {
                m_LastCallVersion = version;
            }
        }

        static public enumPlatformVersion GetCurrentCallVersion()
        {
            return m_LastCallVersion;
        }

        static public void SetLastError(int iErrorCode)
        {
            lock (m_lock)
            {
                if (enumPlatformVersion.V10 == m_LastCallVersion)
                {
                    CSDK.iVMS_SDK_SetLastError(
                        iErrorCode
                        );
                }
                else if (enumPlatformVersion.V20 == m_LastCallVersion)
                {
                    CSDK_V20.iVMS_SDK_SetLastError(
                        iErrorCode
                        );
                }
            }   
        }

        /// <summary>
        /// Returns 0 when the stored version is neither V10 nor V20, because no SDK is asked in
        /// that case.
        /// </summary>
        static public int GetLastError()
        {
            int iErroCode = 0;
            lock (m_lock)
            {
                if (enumPlatformVersion.V10 == m_LastCallVersion)
                {
                    iErroCode = CSDK.iVMS_SDK_GetLastError();
                }
                else if (enumPlatformVersion.V20 == m_LastCallVersion)
                {
                    iErroCode = CSDK_V20.iVMS_SDK_GetLastError();
                }
            }

            return iErroCode;
        }
    }
}
