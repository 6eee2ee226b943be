using vmintrf;

namespace SELRABEX
{
    /// <summary>
    /// Драйвер старого сервера (PSServer): получает сырые данные источника и отдаёт разобранные
    /// пакеты зарегистрированному хосту (IPSHost.ProcessPacket).
    /// </summary>
    public interface IPSDriver
    {
        void SetLogger(IPSLogWriter logger);
        void RegisterHost(IPSHost host);
        void LoadConfig(INLBConfiguration config);
        void Start();
        void Stop();
        void ProcessData(byte[] data);
    }
}
