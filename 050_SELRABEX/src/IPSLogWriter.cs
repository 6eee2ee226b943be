namespace SELRABEX
{
    /// <summary>
    /// Журнал, в который пишет драйвер старого сервера; sender - имя драйвера.
    /// </summary>
    public interface IPSLogWriter
    {
        void Log(string sender, string format, params object[] pars);
        void Log(string sender, string msg);
    }
}
