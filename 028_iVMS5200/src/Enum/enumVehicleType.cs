namespace iVMS5200.Enum
{
    // 车辆类型
    public enum enumVehicleType
    {
        /// <summary>
        /// -99 is a filter for all types and lies outside the 0 to 6 range of real types.
        /// </summary>
        alltype = -99,
        Other = 0, //其它
        SmallCar = 1, // 小型车
        BigCar = 2,//大型车
        PedestrianTrigger = 3, // 行人
        BicycleTrigger = 4,//骑行
        TricycleTrigger = 5,//三轮车
        MotorTrigger = 6,//摩托车
    }
}
