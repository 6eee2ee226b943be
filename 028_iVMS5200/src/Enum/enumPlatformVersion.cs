/*
 * Internal, so usable only inside this assembly; values 1 and 2.
 */
namespace iVMS5200.Enum
{
    internal enum enumPlatformVersion
    {
        V10 =1,//通过M模式获取的SDK
        V20 =2 //通过S模式获取的SDK
    }
}
