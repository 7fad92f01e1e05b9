/*
 * Shortens log text for display. It strips two bracketed segments located by Extract, then returns
 * the text as it is if it is under 150 characters. Otherwise it returns the first non-empty line,
 * cut to 150 characters, with an ellipsis added.
 */
using System;
using System.Linq;
using System.Windows.Data;
using uneX.Hurricane.Extensions;

namespace NeocronSuite.Plugins.Diagnostics.Converters
{
    public class TextShorteningConverter : IValueConverter
    {
        const int StringLenght = 150;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null and blank values are returned unchanged rather than converted to a string.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return value;
            }

            string text = value.ToString();

            var serverInfo = text.Extract("<",">");
            // Replace removes every occurrence of that bracketed segment, not just the first one.
            text = text.Replace($"<{serverInfo}>", string.Empty);

            serverInfo = text.Extract("<", ">");
            text = text.Replace($"<{serverInfo}>", string.Empty);

            if (text.Length < StringLenght)
            {
                return text;
            }

            var lines = text.Split(new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);

            if (lines.FirstOrDefault().Length <= StringLenght)
            {
                return lines.FirstOrDefault() + "...";
            }

            // A 200-character first line becomes its first 150 characters plus '...', which is 153
            // characters in all.
            return lines.FirstOrDefault().Substring(0, StringLenght) + "...";


        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
