/*
 * Names the two camera run modes, live and archive, with fixed values.
 */
namespace PSNVDMacroscop
{
    enum MCRunMode
    {
        Live = 0,
        Archive = 1
    }
}
