/*
 * Pan-tilt-zoom command codes come in bands: 0–1, power switches 2–6, lens 11–16, movement 21–29,
 * memory cruise 34–36, and PROXY_PTZSELZOOM at 99. The gaps 8–9, 30–33 and 37–39 hold the values
 * of enumPTZPresetCommand and enumPTZCruiseCommand.
 */
namespace iVMS5200.Enum
{
    public enum enumPTZControlCommand
    {
        Start = 0,
        Stop = 1,
        LIGHT_PWRON = 2,
        WIPER_PWRON = 3,
        FAN_PWRON = 4,
        HEATER_PWRON = 5,
        AUX_PWRON1 = 6,
        ZOOM_IN = 11,
        ZOOM_OUT = 12,
        FOCUS_NEAR = 13,
        FOCUS_FAR = 14,
        IRIS_OPEN = 15,
        IRIS_CLOSE = 16,
        TILT_UP = 21,
        TILT_DOWN = 22,
        PAN_LEFT = 23,
        PAN_RIGHT = 24,
        UP_LEFT = 25,
        UP_RIGHT = 26,
        DOWN_LEFT = 27,
        DOWN_RIGHT = 28,
        PAN_AUTO = 29,
        STA_MEM_CRUISE = 34,
        STO_MEM_CRUISE = 35,
        RUN_CRUISE = 36,
        PROXY_PTZSELZOOM = 99,
    }
}
