/*
 * Collects log messages into LogEntries for display. AddLogEntry does all its work inside
 * ExecuteInUiThread at background priority: it builds a LogEntry, picks an icon by level and
 * appends the entry. Nothing in this class removes entries.
 */
using NeocronSuite.Contracts.Logging;
using NeocronSuite.Core;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.Diagnostics.ViewModels
{
    public class RealTimeLogginViewModel : ManagedViewModel<RealTimeLogginViewModel>
    {
        private ObservableCollection<LogEntry> _logEntries;

        public ObservableCollection<LogEntry> LogEntries
        {
            get { return _logEntries; }
            set { _logEntries = value; Notify("LogEntries"); }
        }

        public RealTimeLogginViewModel() : base()
        {
            LogEntries = new ObservableCollection<LogEntry>();
        }

        protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs)
        {
        }

        protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs)
        {
        }

        protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent)
        {
        }

        /// <summary>
        /// The timestamp is DateTime.Now formatted when the UI callback runs, not when this method
        /// is called, in the current culture's default format. If the icon lookup throws, the catch
        /// skips the Add, so that message is dropped.
        /// </summary>
        public void AddLogEntry(string message, LogLevel level)
        {
            ExecuteInUiThread(() =>
            {
                try
                {
                    LogEntry logEntry = new LogEntry() { Message = message, TimeStamp = DateTime.Now.ToString() };

                    // Debug and Info share the info icon, and Error and Critical share the error
                    // icon. Any other level leaves Icon null but the entry is still added.
                    switch (level)
                    {
                        case LogLevel.Debug:
                            {
                                logEntry.Icon = ImageSourceHelper.GetResourceImage("Assets/Images/info.png");
                            }
                            break;
                        case LogLevel.Info:
                            {
                                logEntry.Icon = ImageSourceHelper.GetResourceImage("Assets/Images/info.png");
                            }
                            break;
                        case LogLevel.Warning:
                            {
                                logEntry.Icon = ImageSourceHelper.GetResourceImage("Assets/Images/warn.png");
                            }
                            break;
                        case LogLevel.Error:
                            {
                                logEntry.Icon = ImageSourceHelper.GetResourceImage("Assets/Images/error.png");
                            }
                            break;
                        case LogLevel.Critical:
                            {
                                logEntry.Icon = ImageSourceHelper.GetResourceImage("Assets/Images/error.png");
                            }
                            break;
                    }
                    LogEntries.Add(logEntry);
                }
                catch 
                { }

            }, DispatcherPriority.Background   );
        }
    }
}
