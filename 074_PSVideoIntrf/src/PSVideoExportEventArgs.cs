/*
 * Event data for ExportEvent, carrying the exporter, its previous and current state and position,
 * and any error.
 */
using System;

namespace PSVideoIntrf
{
  public class PSVideoExportEventArgs: EventArgs
  {
    public IPSMediaExport Exporter { get; private set; }

    public PSVideoExportState PreviousState { get; private set; }

    public PSVideoExportState State { get; private set; }

    public DateTime PreviousPosition { get; private set; }

    public DateTime Position { get; private set; }

    public Exception Error { get; private set; }

    public PSVideoExportEventArgs(IPSMediaExport exporter, PSVideoExportState previous_state, PSVideoExportState state, DateTime previous_position, DateTime position, Exception error)
    {
      if (exporter == null) throw new ArgumentNullException(nameof(exporter));
      // The error must be non-null exactly when the state is Error. For example, Running with an
      // exception, or Error with null, throws ArgumentOutOfRangeException naming both parameters.
      if ((state == PSVideoExportState.Error) != (error != null)) throw new ArgumentOutOfRangeException($"{nameof(state)}, {nameof(error)}");

      Exporter = exporter;
      PreviousState = previous_state;
      State = state;
      PreviousPosition = previous_position;
      Position = position;
      Error = error;
    }
  }
}
