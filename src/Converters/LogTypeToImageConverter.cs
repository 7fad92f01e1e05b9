/*
 * Picks a status icon for a log entry's SystemLogEnums category for WPF bindings. Convert asks
 * ImageSourceHelper for an image from this converter's own assembly and chooses the error, info or
 * warn image for each listed case. It returns null for anything else, and binding back to the enum
 * is not implemented.
 */
using Neocron.Pegasus.Data.Enums;
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.Diagnostics.Converters
{
    /// <summary>
    /// Holds no fields, so one instance can be shared by any number of bindings.
    /// </summary>
    public class LogTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a SystemLogEnums, including null.
            // Spam entries show the error icon, chat, mission chat and info show the info icon,
            // warnings show the warn icon.
            switch ((SystemLogEnums)value)
            {
                case SystemLogEnums.ChatExcessiveSpam:
                    return ImageSourceHelper.GetResourceImage(this.GetType().Assembly, "Assets/Images/error.png");
                case SystemLogEnums.ChatMessage:
                    return ImageSourceHelper.GetResourceImage(this.GetType().Assembly, "Assets/Images/info.png");
                case SystemLogEnums.ChatSpam:
                    return ImageSourceHelper.GetResourceImage(this.GetType().Assembly, "Assets/Images/error.png");
                case SystemLogEnums.MissionChatMessage:
                    return ImageSourceHelper.GetResourceImage(this.GetType().Assembly, "Assets/Images/info.png");
                case SystemLogEnums.Info:
                    return ImageSourceHelper.GetResourceImage(this.GetType().Assembly, "Assets/Images/info.png");
                case SystemLogEnums.Warning:
                    return ImageSourceHelper.GetResourceImage(this.GetType().Assembly, "Assets/Images/warn.png");
            }

            // Any SystemLogEnums value without a case above yields null, which leaves the bound
            // image empty. This includes a number that matches no named member.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
