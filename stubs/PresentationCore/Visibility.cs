// Stands in for WPF's System.Windows.Visibility (PresentationCore) under Mono: 062's shown right (PSACShownRight) names it.
namespace System.Windows
{
    public enum Visibility
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2,
    }
}
