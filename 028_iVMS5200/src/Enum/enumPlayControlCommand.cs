/*
 * Playback commands numbered 1 to 4; 0, the default, names none.
 */
namespace iVMS5200.Enum
{
    public enum enumPlayControlCommand
    {
        PLAY_START = 1,
        PLAY_PAUSE = 2,
        PLAY_SETSPEED = 3,
        PLAY_OFFSET = 4
    }
}
