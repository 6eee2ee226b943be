/*
 * Holds process-wide proxy settings in static properties. The static constructor starts with the
 * proxy and its low-quality mode switched off, the host set to localhost and the port set to
 * 19998.
 */
namespace PSVideoIntrf
{
  public static class PSMediaConfig
  {
    public static bool UseProxy { get; set; }

    public static bool UseProxyLowQuality { get; set; }

    public static string ProxyHost { get; set; }

    public static int ProxyPort { get; set; }

    static PSMediaConfig()
    {
      UseProxy = false;
      UseProxyLowQuality = false;
      ProxyHost = "localhost";
      ProxyPort = 19998;
    }
  }
}
