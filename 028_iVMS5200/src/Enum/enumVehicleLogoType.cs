/*
 * Vehicle logo kinds, each carrying a Chinese display name in a System.ComponentModel Description
 * attribute. Callers reach that text through reflection, for example GetField with the member name
 * followed by GetCustomAttribute for DescriptionAttribute, so the text and the identifier are
 * separate. Values run from VLR_ALL at -1 through 62 with no gaps, so any integer in that range
 * casts to a named member, and anything else fails Enum.IsDefined.
 */
using System.ComponentModel;

namespace iVMS5200.Enum
{
    /// <summary>
    /// VLR_ALL is -1 and VLR_OTHER is 0, so an uninitialised value of this type is VLR_OTHER, not
    /// VLR_ALL.
    /// </summary>
    public enum enumVehicleLogoType
    {
        /// <summary>
        /// The description lives only in metadata; Enum.ToString still returns the identifier, such
        /// as VLR_ALL, not this text.
        /// </summary>
        [Description("所有")]
        VLR_ALL = -1,
        /// <summary>
        /// The zero member, which fields and new arrays of this type hold until assigned.
        /// </summary>
        [Description("其它")]
        VLR_OTHER = 0,
        [Description("大众")]
        VLR_VOLKSWAGEN = 1,
        [Description("别克")]
        VLR_BUICK = 2,
        [Description("宝马")]
        VLR_BMW = 3,
        [Description("本田")]
        VLR_HONDA = 4,
        [Description("标志")]
        VLR_PEUGEOT = 5,
        [Description("丰田")]
        VLR_TOYOTA = 6,
        [Description("福特")]
        VLR_FORD = 7,
        [Description("日产")]
        VLR_NISSAN = 8,
        [Description("奥迪")]
        VLR_AUDI = 9,
        [Description("马自达")]
        VLR_MAZDA = 10,
        [Description("雪佛兰")]
        VLR_CHEVROLET = 11,
        [Description("雪铁龙")]
        VLR_CITROEN = 12,
        [Description("现代")]
        VLR_HYUNDAI = 13,
        [Description("奇瑞")]
        VLR_CHERY = 14,
        [Description("起亚")]
        VLR_KIA = 15,
        [Description("荣威")]
        VLR_ROEWE = 16,
        [Description("三菱")]
        VLR_MITSUBISHI = 17,
        [Description("斯柯达")]
        VLR_SKODA = 18,
        [Description("吉利")]
        VLR_GEELY = 19,
        [Description("中华")]
        VLR_ZHONGHUA = 20,
        [Description("沃尔沃")]
        VLR_VOLVO = 21,
        [Description("雷克萨斯")]
        VLR_LEXUS = 22,
        [Description("菲亚特")]
        VLR_FIAT = 23,
        [Description("帝豪")]
        VLR_EMGRAND = 24,
        [Description("东风")]
        VLR_DONGFENG = 25,
        [Description("比亚迪")]
        VLR_BYD = 26,
        [Description("铃木")]
        VLR_SUZUKI = 27,
        [Description("金杯")]
        VLR_JINBEI = 28,
        [Description("海马")]
        VLR_HAIMA = 29,
        [Description("上海通用五菱")]
        VLR_SGMW = 30,
        [Description("江淮")]
        VLR_JAC = 31,
        [Description("斯巴鲁")]
        VLR_SUBARU = 32,
        [Description("大宇")]
        VLR_ENGLON = 33,
        [Description("哈弗")]
        VLR_GREATWALL = 34,
        [Description("哈飞")]
        VLR_HAFEI = 35,
        [Description("五十铃")]
        VLR_ISUZU = 36,
        [Description("东利行")]
        VLR_SOUEAST = 37,
        [Description("长安")]
        VLR_CHANA = 38,
        [Description("福田")]
        VLR_FOTON = 39,
        [Description("夏利")]
        VLR_XIALI = 40,
        [Description("奔驰")]
        VLR_BENZ = 41,
        [Description("一汽")]
        VLR_FAW = 42,
        [Description("纳威科")]
        VLR_NAVECO = 43,
        [Description("力帆")]
        VLR_LIFAN = 44,
        [Description("佳宝")]
        VLR_BESTURN = 45,
        [Description("皇冠")]
        VLR_CROWN = 46,
        [Description("雷诺")]
        VLR_RENAULT = 47,
        [Description("江铃")]
        VLR_JMC = 48,
        [Description("MG")]
        VLR_MG = 49,
        [Description("卡玛")]
        VLR_KAMA = 50,
        [Description("众泰")]
        VLR_ZOTYE = 51,
        [Description("昌河")]
        VLR_CHANGHE = 52,
        [Description("厦门金龙")]
        VLR_XMKINGLONG = 53,
        [Description("黄海")]
        VLR_HUIZHONG = 54,
        [Description("苏州金龙")]
        VLR_SZKINGLONG = 55,
        [Description("海格")]
        VLR_HIGER = 56,
        [Description("宇通")]
        VLR_YUTONG = 57,
        [Description("中国重汽")]
        VLR_CNHTC = 58,
        [Description("北奔")]
        VLR_BEIBEN = 59,
        [Description("星马")]
        VLR_XINGMA = 60,
        [Description("跃进")]
        VLR_YUEJIN = 61,
        /// <summary>
        /// This description repeats the text on VLR_HUIZHONG, so mapping a description back to a
        /// member cannot tell these two apart by text alone.
        /// </summary>
        [Description("黄海")]
        VLR_HUANGHAI = 62
    }
}
