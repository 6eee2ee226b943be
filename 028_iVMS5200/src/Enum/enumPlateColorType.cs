namespace iVMS5200.Enum
{
    public enum enumPlateColorType
    {
        /// <summary>
        /// -1 is the filter for all colours, and 255 is the catch-all, far above the listed range.
        /// </summary>
        allcolor = -1,//全部
        blue = 0,//蓝色
        yellow = 1,//黄色
        white = 2,//白色
        black = 3,//黑色
        green = 4,//绿色
        CA_Black =5,//CA加黑
        other = 255//其它
    }
}
