// Stands in for WPF's PresentationFramework (Windows only) under Mono: the types report signatures name; no UI.
namespace System.Windows
{
    /// <summary>
    /// A window: PSBaseReport.Show takes one as the owner. Nothing is shown under Mono.
    /// </summary>
    public class Window
    {
    }
}

namespace System.Windows.Controls
{
    /// <summary>
    /// A control: reports and their parameters may create one for special parameters (none does by default).
    /// </summary>
    public class Control
    {
    }
}
