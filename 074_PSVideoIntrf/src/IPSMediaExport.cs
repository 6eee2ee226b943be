/*
 * Describes a disposable exporter that is set up through properties and then driven by Start and
 * Stop. The properties cover the channel, camera and titler source, the From/Till range, a time
 * offset, the target file, and a format and container picked from the available lists. They also
 * cover fonts and brushes for titler text and camera text. While it works, the exporter exposes
 * its progress as State, Position and Error, and reports changes through ExportEvent.
 */
using PS3Intrf;
using System;
using System.Drawing;
using System.Threading;

namespace PSVideoIntrf
{
  /// <summary>
  /// Handler for ExportEvent; the args carry the exporter, previous and new state and position, and
  /// any error.
  /// </summary>
  public delegate void PSVideoExportEventHandler(object sender, PSVideoExportEventArgs args);

  public interface IPSMediaExport : IDisposable
  {
    bool IsTitlingAvailable { get; }

    string Name { get; }

    PSFrameFormat[] AvailableFormats { get; }

    PSVideoContainer[] AvailableContainers { get; }

    PSFrameFormat Format { get; set; }

    PSVideoContainer Container { get; set; }

    object Lock { get; }

    PSVideoExportState State { get; }

    DateTime Position { get; }

    Exception Error { get; }

    IPSMediaChannel VideoChannel { get; set; }

    IPSDBCamera Camera { get; set; }

    IPSTitlerForwardSource TitlerSource { get; set; }

    DateTime From { get; set; }

    DateTime Till { get; set; }

    TimeSpan TimeOffset { get; set; }

    string ExportFile { get; set; }

    // For titler
    Brush TitlerForeground { get; set; }

    Font TitlerFont { get; set; }

    // For camera text
    Brush CamForeground { get; set; }

    Font CamFont { get; set; }

    event PSVideoExportEventHandler ExportEvent;

    void Start();

    void Stop();
  }
}
