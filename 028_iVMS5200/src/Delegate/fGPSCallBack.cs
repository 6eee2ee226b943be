namespace iVMS5200.Delegate
{
    /// <summary>
    /// GPS回调
    /// </summary>
    /// <param name="iEhomeType">0- camera, 1-device</param>
    /// <param name="strEhomeIndexCode">camera keyID, device uuid</param>
    /// <param name="lTime">e.g.1427780113627</param>
    /// <param name="plongitude">经度e.g.37.883159</param>
    /// <param name="platitude">纬度e.g.112.575363</param>
    /// <param name="piDirection">方向</param>
    /// <param name="piSpeed">速度</param>
    public delegate int fGPSCallBack(
        int iEhomeType, 
        string strEhomeIndexCode, 
        long lTime, 
        long plongitude, 
        long platitude,
        int piDirection, 
        int piSpeed);
}
