/*
 * Preset command codes, disjoint from the control and cruise command values.
 */
namespace iVMS5200.Enum
{
    /// <summary>
    /// 预置位控制命令
    /// </summary>
    public enum enumPTZPresetCommand
    {
        SET_PRESET = 8,
        CLE_PRESET = 9,
        GOTO_PRESET = 39,
        PROXY_GET_PRESET = 109
    }
}
