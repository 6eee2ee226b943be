/*
 * Maps a bool to WPF Visibility for bindings: true becomes Visible, and anything else, including
 * null or a non-bool, becomes Collapsed. Converting back yields true only for Visible.
 */
using System;
using System.Windows;

namespace ReportDelivery
{
  public class BooleanToVisibilityConverter : System.Windows.Data.IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is bool && (bool)value) return Visibility.Visible;
      return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is Visibility && (Visibility)value == Visibility.Visible) return true;
      return false;
    }
  }
}
