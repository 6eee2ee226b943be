/*
 * Declares P/Invoke bindings to two functions exported by the native DVR_NET_SDK.dll, passing time
 * structs from DVR_NET_SDK by reference.
 */
using System.Runtime.InteropServices;

namespace SELNOVIK {
    public class DVR_NET_SDK32 {
        [DllImport("DVR_NET_SDK.dll", EntryPoint="NET_SDK_FindTime")]
        public static extern int NET_SDK_FindTime(int lUserID, int lChannel, ref DVR_NET_SDK.DD_TIME lpStartTime, ref DVR_NET_SDK.DD_TIME lpStopTime);

        /// <summary>
        /// Passing lpRecTime by ref lets the native code write into the caller's struct.
        /// </summary>
        [DllImport("DVR_NET_SDK.dll", EntryPoint="NET_SDK_FindNextTime")]
        public static extern int NET_SDK_FindNextTime(int lFindHandle, ref DVR_NET_SDK.NET_SDK_REC_TIME lpRecTime);
    }
}
