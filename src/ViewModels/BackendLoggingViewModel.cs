/*
 * Fetches backend system logs and their context names through the diagnostics service and keeps a
 * filtered copy in BackendLogs for display. Refresh works on a thread-pool worker after
 * EnsureSession: it rebuilds Contexts on the UI thread, fetches the logs, stores them newest first
 * in _rawLogs and then calls FilterLogs. FilterLogs always rebuilds BackendLogs from _rawLogs. It
 * runs again whenever a Show* flag is set or ContextChangedCommand executes. A 15-second timer
 * calls Refresh only while IsPollEnabled is true, and RefreshCommand calls it on demand.
 */
using Neocron.Pegasus.Data.Dto;
using NeocronSuite.Contracts.ViewModels;
using NeocronSuite.Core;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.Services;
using NeocronSuite.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.Diagnostics.ViewModels
{
    public class BackendLoggingViewModel : ManagedViewModel<BackendLoggingViewModel>
	{
        /// <summary>
        /// Polling timer. It is enabled in the constructor and ticks every 15 s, but its handler
        /// does nothing unless IsPollEnabled is true, which starts out false.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();
        private readonly System.Timers.Timer _performanceTimer = new System.Timers.Timer();

        private string _authenticationKey;
        private ObservableCollection<SystemLog> _backendLogs;
        /// <summary>
        /// The unfiltered result of the last fetch, newest first. It is replaced as a whole, never
        /// edited in place. It starts empty, so any filter pass before the first fetch yields an
        /// empty BackendLogs.
        /// </summary>
        private List<SystemLog> _rawLogs = new List<SystemLog>();
        private bool _showError;
        private bool _showDebug;
        private bool _showInfo;
        private bool _showWarning;
        private bool _showUnknown;
        private bool _showCritical;
        private bool _isPollEnabled;
        private string _context;
        /// <summary>
        /// Filtering is applied through ContextChangedCommand.
        /// </summary>
        public string Context
        {
            get { return _context; }
            set { _context = value; Notify("Context"); }
        }
        private ObservableCollection<string> _contexts;

        public ObservableCollection<string> Contexts
        {
            get { return _contexts; }
            set
            {
                _contexts = value;
                Notify("Contexts");
            }
        }

        public string AuthenticationKey
        {
            get { return _authenticationKey; }
            set { _authenticationKey = value; Notify("AuthenticationKey"); }
        }

        public UiCommand RefreshCommand { get; set; }

        /// <summary>
        /// FilterLogs assigns a new collection here on every pass instead of editing the current
        /// one, so bindings see a fresh list through Notify each time.
        /// </summary>
        public ObservableCollection<SystemLog> BackendLogs
        {
            get { return _backendLogs; }
            set { _backendLogs = value; Notify("BackendLogs"); }
        }

        /// <summary>
        /// Each Show* setter calls FilterLogs right away, so toggling one flag re-filters the last
        /// fetched logs without another backend call.
        /// </summary>
        public bool ShowError
        {
            get { return _showError; }
            set { _showError = value; Notify("ShowError"); FilterLogs(); }
        }

        public bool ShowDebug
        {
            get { return _showDebug; }
            set { _showDebug = value; Notify("ShowDebug"); FilterLogs(); }
        }

        public bool ShowInfo
        {
            get { return _showInfo; }
            set { _showInfo = value; Notify("ShowInfo"); FilterLogs(); }
        }

        public bool ShowWarning
        {
            get { return _showWarning; }
            set { _showWarning = value; Notify("ShowWarning"); FilterLogs(); }
        }

        public bool ShowUnknown
        {
            get { return _showUnknown; }
            set { _showUnknown = value; Notify("ShowUnknown"); FilterLogs(); }
        }

        public bool ShowCritical
        {
            get { return _showCritical; }
            set { _showCritical = value; Notify("ShowCritical"); FilterLogs(); }
        }

        public bool IsPollEnabled
        {
            get { return _isPollEnabled; }
            set { _isPollEnabled = value; Notify("IsPollEnabled"); }
        }

        public UiCommand ContextChangedCommand { get; set; }

        /// <summary>
        /// Context is set before BackendLogs exists; this is harmless because the Context setter
        /// does not filter.
        /// </summary>
        public BackendLoggingViewModel() : base()
        {
            Contexts = new ObservableCollection<string>();
            Context = "All";
            BackendLogs = new ObservableCollection<SystemLog>();
            RefreshCommand = new UiCommand();
            RefreshCommand.OnExecution += RefreshCommand_OnExecution;

            // 15000 ms gives one tick every 15 s. System.Timers.Timer raises Elapsed on a
            // thread-pool thread, not the UI thread.
            _timer.Interval = 15000;
            _timer.Elapsed += _timer_Elapsed;
            _timer.Enabled = true;

            _performanceTimer.Interval = 1000;
            _performanceTimer.Elapsed += _performanceTimer_Elapsed;
            // Each of these setters runs FilterLogs against the still-empty _rawLogs. The defaults
            // show Error, Warning, Unknown and Critical entries and hide Debug and Info.
            ShowError = true;
            ShowDebug = false;
            ShowInfo = false;
            ShowWarning = true;
            ShowUnknown = true;
            ShowCritical = true;
            IsPollEnabled = false;

            ContextChangedCommand = new UiCommand();
            ContextChangedCommand.OnExecution += ContextChangedCommand_OnExecution;
        }

        private void _performanceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
        }

        private void ContextChangedCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            FilterLogs();
        }

        /// <summary>
        /// Automatic refresh happens only while IsPollEnabled is true.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (IsPollEnabled)
                Refresh();
        }

        private void RefreshCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            _performanceTimer.Enabled = true;
            Refresh();
        }

        /// <summary>
        /// IsBusy is set before the login check, so the logged-out path clears it again at once.
        /// Inside the worker, every early return and the normal end reset IsBusy. Exceptions from
        /// the backend calls or from filtering are swallowed and fall through to the final reset at
        /// the end of the worker.
        /// </summary>
        private void Refresh()
        {
            IsBusy = true;

            if (!Session.IsLoggedIn)
            {
                IsBusy = false;
                return;
            }

            EnsureSession((session) =>
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback((_) =>
                {
                    try
                    {
                        var contextsResult = NeocronBackend.DiagnosticsManagement.GetSystemLogsContexts(Session.CurrentSession.Token).Items;

                        if (contextsResult == null)
                        {
                            IsBusy = false;
                            return;
                        }

                        // Contexts is rebuilt on the UI thread at background priority, with "All"
                        // first and then the server's context names in the order returned.
                        ExecuteInUiThread(() =>
                        {
                            Contexts.Clear();
                            Contexts.Add("All");
                            // This is the "All" just added, so every refresh resets the selected
                            // context to "All".
                            Context = Contexts.FirstOrDefault();
                            foreach (var log in contextsResult)
                                Contexts.Add(log);
                                
                        }, DispatcherPriority.Background);

                        // Checked after the contexts call, so an expired session skips the log
                        // fetch.
                        if (!Session.IsSessionValid())
                        {
                            IsBusy = false;
                            return;
                        }

                        // Asks for 300 entries by count. The remaining arguments are passed
                        // exactly as shown.
                        var result = NeocronBackend.DiagnosticsManagement.GetSystemLogsByCount(Session.CurrentSession.Token, 300, string.Empty, true).Logs;

                        if (result == null)
                        {
                            IsBusy = false;
                            return;
                        }

                        // Sorted by TimeStamp descending, so the newest entry comes first in every
                        // filtered view.
                        _rawLogs = result.OrderByDescending(x => x.TimeStamp).ToList();

                        FilterLogs();
                    }
                    catch (Exception)
                    {
                    }

                    IsBusy = false;
                }));
            });
        }

        /// <summary>
        /// Filters in two stages: first by context, then by removing each hidden type in turn, each
        /// step building a new collection. Example: _rawLogs holds Error/A, Info/A and Warning/B,
        /// Context is "a" and ShowInfo is false. The context step keeps Error/A and Info/A, and the
        /// Info step then leaves only Error/A. A log whose Type is none of the six checked values
        /// is never removed.
        /// </summary>
        private void FilterLogs()
        {
            // An empty or whitespace Context counts as "All", and so does "All" in any letter
            // case.
            if (String.IsNullOrWhiteSpace(Context) || Context.ToLower().Equals("all"))
            {
                BackendLogs = new ObservableCollection<SystemLog>(_rawLogs);
            }
            else
            {
                // Context names match ignoring case under the current culture.
                BackendLogs = new ObservableCollection<SystemLog>(_rawLogs.Where(log => string.Equals(log.Context, Context, StringComparison.CurrentCultureIgnoreCase)));
            }

            if (!ShowInfo)
            {
                BackendLogs = new ObservableCollection<SystemLog>(BackendLogs.Where(log => log.Type != Neocron.Pegasus.Data.Enums.SystemLogEnums.Info));                
            }

            if (!ShowCritical)
            {
                BackendLogs = new ObservableCollection<SystemLog>(BackendLogs.Where(log => log.Type != Neocron.Pegasus.Data.Enums.SystemLogEnums.Critical));                
            }

            if (!ShowDebug)
            {
                BackendLogs = new ObservableCollection<SystemLog>(BackendLogs.Where(log => log.Type != Neocron.Pegasus.Data.Enums.SystemLogEnums.Debug));                
            }

            if (!ShowError)
            {
                BackendLogs = new ObservableCollection<SystemLog>(BackendLogs.Where(log => log.Type != Neocron.Pegasus.Data.Enums.SystemLogEnums.Error));                
            }

            if (!ShowUnknown)
            {
                BackendLogs = new ObservableCollection<SystemLog>(BackendLogs.Where(log => log.Type != Neocron.Pegasus.Data.Enums.SystemLogEnums.Unknown));                
            }

            if (!ShowWarning)
            {
                BackendLogs = new ObservableCollection<SystemLog>(BackendLogs.Where(log => log.Type != Neocron.Pegasus.Data.Enums.SystemLogEnums.Warning));                
            }
        }

        protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs)
        {
        }

        protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs)
        {
            // Refreshes on every login change; when logged out, Refresh returns at once.
            Refresh();
        }

        protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent)
        {
        }
    }
}
