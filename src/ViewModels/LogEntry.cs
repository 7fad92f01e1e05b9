/*
 * Bindable row for the real-time log list, holding an icon, a timestamp already formatted as text
 * and a message, each raising Notify when set.
 */
using System;
using System.Windows.Media;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.Diagnostics.ViewModels
{
    public class LogEntry : ViewModel<LogEntry>
    {
        private ImageSource _icon;
        private string _timeStamp;
        private string _message;

        public ImageSource Icon
        {
            get { return _icon; }
            set { _icon = value; Notify("Icon"); }
        }

        public String TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; Notify("TimeStamp"); }
        }

        public String Message
        {
            get { return _message; }
            set { _message = value; Notify("Message"); }
        }
    }
}
