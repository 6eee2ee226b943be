using vmintrf;

namespace SELRABEX
{
    /// <summary>
    /// Хост драйвера старого сервера: принимает каждый пакет, выданный драйвером.
    /// </summary>
    public interface IPSHost
    {
        void ProcessPacket(INLBVMPacket p);
    }
}
