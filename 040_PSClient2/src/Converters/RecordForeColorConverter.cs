/*
 * Chooses the text colour for a grid record in WPF bindings. It returns the TitlerItem's ForeColor
 * when its record implements IDMColorRecord and does not ask for the default colour; otherwise it
 * returns the binding parameter as the fallback colour.
 */
using System;
using System.Windows.Data;
using TORDENO.DataModel;

namespace PSClient2.Converters
{
    public sealed class RecordForeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TitlerItem)
            {
                TitlerItem ti = (TitlerItem)value;
                if (ti.Record is IDMColorRecord && !((IDMColorRecord)ti.Record).UseDefaultForeColor)
                {
                    return ti.ForeColor;
                }
            }

            return parameter;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only.
            throw new NotSupportedException("Такое преобразование невозможно.");
        }
    }
}
