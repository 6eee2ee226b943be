/*
 * Colour settings for a record. Each UseDefault flag says whether the default colour applies
 * instead.
 */
using System.Windows.Media;

namespace TORDENO.DataModel
{
    public interface IDMColorRecord
    {
        bool UseDefaultBackColor { get; }
        bool UseDefaultForeColor { get; }
        
        Color BackColor { get; }
        Color ForeColor { get; }

        Brush BackColorBrush { get; }
        Brush ForeColorBrush { get; }
    }
}
