/*
 * A device that creates media sources, lists its exporters and reports its video capabilities
 * through an out parameter.
 */
using PSDeviceIntrf;

namespace PSVideoIntrf
{
  public interface IPSMediaChannel: IPSDevice 
  {
    IPSMediaSource CreateSource();

    IPSMediaExport[] GetExporters();

    bool GetVideoCaps(out PSVideoCaps caps);
  }
}
