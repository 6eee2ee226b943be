namespace iVMS5200.Enum
{
    public enum enumPassageType
    {
        /// <summary>
        /// -1 means the direction is unknown, matching the note on
        /// PES_VEHICLES_INFO_RESULT.iPassageType.
        /// </summary>
        PT_NA = -1,// NA
        PT_IN = 0,// 进口
        PT_OUT = 1// 出口
    }
}
