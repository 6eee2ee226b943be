/*
 * Plain holder for a report server URL and its domain login.
 */
namespace SSRSUtils
{
    public struct SSRSConfig
    {
        public string URL { get; set; }
        public string Domain { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
