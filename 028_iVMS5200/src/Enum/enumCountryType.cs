namespace iVMS5200.Enum
{
    public enum enumCountryType
    {
        /// <summary>
        /// -1 is a query-side "all" filter and never a single country. Value 0 is not defined.
        /// </summary>
        COUNTRY_all = -1,// 全部
        COUNTRY_NONSUPPORT = 1,	//不支持国家或地区
        CZE = 2,		//捷克
        FRA = 3,		//法国
        DEU = 4,		//德国
        ESP = 5,		//西班牙
        ITA = 6,		//意大利
        NLD = 7,		//荷兰
        POL = 8,		//波兰
        SVK = 9,		//斯洛伐克
        BLR = 10,		//白俄罗斯
        MDA = 11,		//摩尔多瓦
        RUS = 12,		//俄罗斯
        UKR = 13,		//乌克兰
        BEL = 14,		//比利时
        BGR = 15,		//保加利亚
        DNK = 16,		//丹麦
        FIN = 17,		//芬兰
        GBR = 18,		//英国
        GRC = 19,		//希腊
        HRV = 20,		//克罗地亚
        HUN = 21,		//匈牙利
        ISR = 22,		//以色列
        LUX = 23,		//卢森堡
        MKD = 24,		//马其顿
        NOR = 25,		//挪威
        PRT = 26,		//葡萄牙
        ROU = 27,		//罗马尼亚
        SRB = 28,		//塞尔维亚
        AZE = 29,		//阿塞拜疆
        GEO = 30,		//格鲁吉亚
        KAZ = 31,		//哈萨克斯坦
        LTU = 32		//立陶宛
    }
}
