/*
 * Moves the PTZ preset number, camera key and name between the SDK structs and PTZPresetInfo.
 * Reading works from either CSDK or CSDK_V20, but ToStruct writes only the CSDK form.
 */
namespace iVMS5200.Data
{
    /// <summary>
    /// 云台预置点信息
    /// </summary>
    public class PTZPresetInfo
    {
        /// <summary>预置点号</summary>
        public int iPresetNo { get; set; }

        /// <summary>摄像机的Key id</summary>
        public string szCameraKeyID { get; set; }

        /// <summary>预置点名称</summary>
        public string szPresetName { get; set; }

        internal PTZPresetInfo FromStruct(CSDK.PLAT_PTZPreset s_Info)
        {
            this.iPresetNo = s_Info.iPresetNo;
            this.szCameraKeyID = s_Info.szCameraKeyID;
            this.szPresetName = s_Info.szPresetName;
            return this;
        }
        internal PTZPresetInfo FromStruct(CSDK_V20.PLAT_PTZPreset s_Info)
        {
            this.iPresetNo = s_Info.iPresetNo;
            this.szCameraKeyID = s_Info.szCameraKeyID;
            this.szPresetName = s_Info.szPresetName;
            return this;
        }

        /// <summary>
        /// Builds a new CSDK.PLAT_PTZPreset from the three properties. This class produces no
        /// CSDK_V20 preset struct.
        /// </summary>
        internal CSDK.PLAT_PTZPreset ToStruct()
        {
            CSDK.PLAT_PTZPreset s_presetinfo = new CSDK.PLAT_PTZPreset();
            s_presetinfo.iPresetNo = this.iPresetNo;
            s_presetinfo.szCameraKeyID = this.szCameraKeyID;
            s_presetinfo.szPresetName = this.szPresetName;
            return s_presetinfo;
        }
    }
}
