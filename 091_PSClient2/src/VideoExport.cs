using System;
using PS3Intrf;
using PSBase;
using PSDeviceIntrf;
using PSVideoIntrf;

namespace PSClient2
{
    /// <summary>
    /// The export the start page runs: the camera's channel and the exporters its driver offers, one exporter set up
    /// for the chosen span and file, and how far it has come.
    /// </summary>
    public class VideoExport
    {
        public IPSMediaChannel Channel { get; private set; }

        /// <summary>
        /// Empty when the driver exports nothing.
        /// </summary>
        public IPSMediaExport[] Exporters { get; private set; }

        /// <summary>
        /// Opens the camera's channel as the client's video host does (driver file, allocators, ident) and asks it
        /// for its exporters.
        /// </summary>
        public VideoExport(string driver_file, string ident)
        {
            IPSDeviceDriver driver = DeviceDriverManager.Get(driver_file);
            driver.SetAllocators(PSAllocator.Managed, PSAllocator.Unmanaged);
            IPSDevice device = driver.CreateDeviceFromIdent(ident);
            if (!device.PossiblySupportsType(PSVideoType.ID))
                throw new NotSupportedException("Устройство не является источником видео.");
            Channel = (IPSMediaChannel)device;
            Exporters = Channel.GetExporters() ?? new IPSMediaExport[0];
        }

        /// <summary>
        /// Sets the exporter up for the span from–till of the camera's channel and the file, and starts it. Positions
        /// are shifted by time_offset (the server's time zone); the titler goes in only where the exporter can title.
        /// </summary>
        public void Start(IPSMediaExport exporter, IPSDBCamera camera, DateTime from, DateTime till, TimeSpan time_offset,
            string file, IPSTitlerForwardSource titler)
        {
            if (from >= till)
                throw new ArgumentException("Дата начала не может быть равна или больше даты окончания.");
            if (string.IsNullOrWhiteSpace(file))
                throw new ArgumentException("Не задано имя файла.");

            exporter.VideoChannel = Channel;
            exporter.Camera = camera;
            exporter.From = from;
            exporter.Till = till;
            exporter.TimeOffset = time_offset;
            exporter.ExportFile = file;
            exporter.TitlerSource = exporter.IsTitlingAvailable ? titler : null;
            exporter.Start();
        }

        /// <summary>
        /// Per cent of the exporter's span done at the position.
        /// </summary>
        public static double Progress(IPSMediaExport exporter, DateTime position)
        {
            double span = (exporter.Till - exporter.From).TotalSeconds;
            if (span <= 0)
                return 0;
            return Math.Max(0, Math.Min(100, (position - exporter.From).TotalSeconds * 100 / span));
        }
    }
}
