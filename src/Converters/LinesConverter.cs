using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace NeocronSuite.Plugins.Diagnostics.Converters
{
    /// <summary>
    /// Shows a list of strings as one line each, and reads the edited text back into a new list,
    /// empty lines left out.
    /// </summary>
    public class LinesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null ? string.Empty : string.Join(Environment.NewLine, (IEnumerable<string>)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new ObservableCollection<string>(((string)value).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
