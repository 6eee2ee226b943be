/*
 * Collects facts about the machine: operating system, processor, memory, fixed disks and IPv4
 * addresses, each wrapped in ResultDiagnostic.Run under its own element name. Processor and memory
 * values come from WMI through the Wmi helper, the rest from .NET classes. HardDisks is the one
 * check here that adds a recommendation, when a disk runs low on free space.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace DiagnosticUtils
{
    /// <summary>
    /// Оборудование и ОС.
    /// </summary>
    public static class DiagnosticHardware
    {
        /// <summary>
        /// Bytes in a gigabyte as the texts here count it, 2^30.
        /// </summary>
        private const long GB = 1024L * 1024 * 1024;

        public static ResultDiagnostic OperationSystem()
        {
            return ResultDiagnostic.Run("OperationSystem", "Операционная система", rd =>
                string.Format("{0}, {1}-разрядная{2}Имя компьютера: {3}", Environment.OSVersion.VersionString,
                    Environment.Is64BitOperatingSystem ? 64 : 32, Environment.NewLine, Environment.MachineName));
        }

        public static ResultDiagnostic Processor()
        {
            return ResultDiagnostic.Run("Processor", "Процессор", rd =>
            {
                // Information keeps just the processor count, while the returned text puts the WMI
                // names above it.
                rd.Information = string.Format("Логических процессоров: {0}", Environment.ProcessorCount);
                return string.Format("{0}{1}{2}", Wmi("SELECT Name FROM Win32_Processor", "Name"), Environment.NewLine, rd.Information);
            });
        }

        public static ResultDiagnostic RAM()
        {
            return ResultDiagnostic.Run("RAM", "Оперативная память", rd =>
            {
                // TotalPhysicalMemory is in bytes, so dividing by GB gives gigabytes directly.
                double total = Convert.ToDouble(Wmi("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem", "TotalPhysicalMemory")) / GB;
                // FreePhysicalMemory is in kilobytes, hence the extra factor 1024: 2097152 KB make
                // 2.0 GB.
                double free = Convert.ToDouble(Wmi("SELECT FreePhysicalMemory FROM Win32_OperatingSystem", "FreePhysicalMemory")) * 1024 / GB;
                return string.Format("Всего: {0:0.0} ГБ, свободно: {1:0.0} ГБ", total, free);
            });
        }

        public static ResultDiagnostic HardDisks()
        {
            return ResultDiagnostic.Run("HardDisks", "Жёсткие диски", rd =>
            {
                var sb = new StringBuilder();
                // Only fixed drives that are ready; drives that are not ready are skipped, since
                // their format and sizes cannot be read.
                foreach (var d in DriveInfo.GetDrives().Where(i => i.DriveType == DriveType.Fixed && i.IsReady))
                {
                    sb.AppendFormat("{0} ({1}): всего {2:0.0} ГБ, свободно {3:0.0} ГБ{4}", d.Name, d.DriveFormat,
                        (double)d.TotalSize / GB, (double)d.AvailableFreeSpace / GB, Environment.NewLine);
                    // Integer form of "free is under 10% of total": 40 GB free of 500 GB gives 400
                    // < 500, so a note is added; notes for several disks are appended one after
                    // another.
                    if (d.AvailableFreeSpace * 10 < d.TotalSize)
                        rd.Recomendation += string.Format("На диске {0} свободно меньше 10%: освободите место. ", d.Name);
                }
                // TrimEnd drops the newline after the last disk; with no fixed disk the text is
                // empty.
                return sb.ToString().TrimEnd();
            });
        }

        public static ResultDiagnostic IPAdresses()
        {
            return ResultDiagnostic.Run("IPAdresses", "IP-адреса", rd =>
            {
                var sb = new StringBuilder();
                // Only interfaces that are up, loopback excluded.
                foreach (var ni in NetworkInterface.GetAllNetworkInterfaces().Where(i => i.OperationalStatus == OperationalStatus.Up &&
                    i.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    // Only IPv4 addresses; an interface with two of them gives two lines.
                    foreach (var a in ni.GetIPProperties().UnicastAddresses.Where(i => i.Address.AddressFamily == AddressFamily.InterNetwork))
                        sb.AppendFormat("{0}: {1}{2}", ni.Name, a.Address, Environment.NewLine);
                }
                return sb.ToString().TrimEnd();
            });
        }

        /// <summary>
        /// Значения свойства по запросу WMI, через запятую.
        /// </summary>
        internal static string Wmi(string query, string property)
        {
            // The property of every returned object is joined with ", "; a null value becomes an
            // empty string through Convert.ToString.
            using (var searcher = new ManagementObjectSearcher(query))
                return string.Join(", ", searcher.Get().Cast<ManagementBaseObject>().Select(i => Convert.ToString(i[property])));
        }
    }
}
