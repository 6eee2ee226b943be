/*
 * Holds one PTZ cruise step and fills it from either SDK's CRUISE_POINT struct. Both overloads
 * copy the same four integers unchanged and return this.
 */
namespace iVMS5200.Data
{
    /// <summary>
    /// 云台巡航点
    /// </summary>
    public class CruisePoint
    {
        /// <summary>预置点号 </summary>
        public int iPresetNum { get; set; }

        /// <summary>预置点停顿时间 </summary>
        public int iDwell { get; set; }

        /// <summary>云台从当前预置点至下一个点的速度 </summary>
        public int iSpeed { get; set; }

        /// <summary>预留 </summary>
        public int iReserve { get; set; }

        /// <summary>
        /// No platform type is involved here, so the V10 and V20 overloads are identical apart from
        /// the source struct type.
        /// </summary>
        internal CruisePoint FromStruct(CSDK.CRUISE_POINT s_Info)
        {
            this.iPresetNum = s_Info.iPresetNum;      
            this.iDwell = s_Info.iDwell;           
            this.iSpeed = s_Info.iSpeed;            
            this.iReserve = s_Info.iReserve;
            return this;
        }
        internal CruisePoint FromStruct(CSDK_V20.CRUISE_POINT s_Info)
        {
            this.iPresetNum = s_Info.iPresetNum;
            this.iDwell = s_Info.iDwell;
            this.iSpeed = s_Info.iSpeed;
            this.iReserve = s_Info.iReserve;
            return this;
        }
    }
}
