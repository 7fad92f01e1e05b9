/*
 * Shows live information about the backend process: text fields plus four time series (CPU,
 * available memory, threads, handles). A one-second timer, switched on and off by LoginHasChanged,
 * calls RefreshPerformance only when HostViewModel is set and active and the session is logged in.
 * RefreshPerformance runs the backend call on a thread-pool worker, sets the scalar properties
 * there, then appends one sample per series on the UI thread and trims each series to the last 59
 * s. Four commands send relog, reload, shutdown and information-with-flag requests.
 */
using NeocronSuite.Contracts.ViewModels;
using NeocronSuite.Core;
using NeocronSuite.Core.DiagnosticsManagement;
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
    public class BackendPerformanceViewModel : ManagedViewModel<BackendPerformanceViewModel>
    {
        /// <summary>
        /// Created with a 1000 ms interval but not enabled in the constructor. Polling starts only
        /// when LoginHasChanged runs while logged in.
        /// </summary>
        private readonly System.Timers.Timer _timer;

        /// <summary>
        /// Each series entry pairs a sample timestamp with a boxed value. All four series get the
        /// same timestamp per tick, so their points line up.
        /// </summary>
        private ObservableCollection<KeyValuePair<DateTime, object>> _cpuUsage;
        private ObservableCollection<KeyValuePair<DateTime, object>> _availableMemoryUsage;
        private ObservableCollection<KeyValuePair<DateTime, object>> _threadsUsage;
        private ObservableCollection<KeyValuePair<DateTime, object>> _handlesUsage;
        private string _processName;
        private Guid _serviceId;
        private int _processId;
        private string _memoryUsage;
        private string _machineName;
        private string _totalMemory;
        private long _virtualMemory;
        private string _version;

        public ObservableCollection<KeyValuePair<DateTime, object>> CpuUsage
        {
            get { return _cpuUsage; }
            set { _cpuUsage = value; Notify("CpuUsage"); }
        }

        public ObservableCollection<KeyValuePair<DateTime, object>> AvailableMemoryUsage
        {
            get { return _availableMemoryUsage; }
            set { _availableMemoryUsage = value; Notify("AvailableMemoryUsage"); }
        }

        public ObservableCollection<KeyValuePair<DateTime, object>> ThreadsUsage
        {
            get { return _threadsUsage; }
            set { _threadsUsage = value; Notify("ThreadsUsage"); }
        }

        public ObservableCollection<KeyValuePair<DateTime, object>> HandlesUsage
        {
            get { return _handlesUsage; }
            set { _handlesUsage = value; Notify("HandlesUsage"); }
        }

        /// <summary>
        /// Assigned from outside. While it is null, every timer tick returns without polling.
        /// </summary>
        public DockManagerPaneViewModel HostViewModel { get; set; }

        public String ProcessName
        {
            get { return _processName; }
            set { _processName = value; Notify("ProcessName"); }
        }

        public Guid ServiceId
        {
            get { return _serviceId; }
            set { _serviceId = value; Notify("ServiceId"); }
        }

        public Int32 ProcessId
        {
            get { return _processId; }
            set { _processId = value; Notify("ProcessId"); }
        }

        public String MemoryUsage
        {
            get { return _memoryUsage; }
            set { _memoryUsage = value; Notify("MemoryUsage"); }
        }

        public String MachineName
        {
            get { return _machineName; }
            set { _machineName = value; Notify("MachineName"); }
        }

        public String TotalMemory
        {
            get { return _totalMemory; }
            set { _totalMemory = value; Notify("TotalMemory"); }
        }

        public Int64 VirtualMemory
        {
            get { return _virtualMemory; }
            set { _virtualMemory = value; Notify("VirtualMemory"); }
        }

        public String Version
        {
            get { return _version; }
            set { _version = value; Notify("Version"); }
        }

        public UiCommand ShutdownCommand { get; set; }

        public UiCommand ReloadCommand { get; set; }

        public UiCommand GcCommand { get; set; }

        public UiCommand ForceLoginCommand { get; set; }

        public BackendPerformanceViewModel() : base()
        {
            _timer = new System.Timers.Timer()
            {
                Interval = 1000
            };
            _timer.Elapsed += _timer_Elapsed;

            CpuUsage = new ObservableCollection<KeyValuePair<DateTime, object>>();
            AvailableMemoryUsage = new ObservableCollection<KeyValuePair<DateTime, object>>();
            ThreadsUsage = new ObservableCollection<KeyValuePair<DateTime, object>>();
            HandlesUsage = new ObservableCollection<KeyValuePair<DateTime, object>>();

            ShutdownCommand = new UiCommand();
            ShutdownCommand.OnExecution += ShutdownCommand_OnExecution;

            ReloadCommand = new UiCommand();
            ReloadCommand.OnExecution += ReloadCommand_OnExecution;

            GcCommand = new UiCommand();
            GcCommand.OnExecution += GcCommand_OnExecution;

            ForceLoginCommand = new UiCommand();
            ForceLoginCommand.OnExecution += ForceLoginCommand_OnExecution;
        }

        private void ForceLoginCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            Session.Relog();
        }

        /// <summary>
        /// Makes the same call as the polling path but passes true as the second argument. The
        /// returned information is discarded.
        /// </summary>
        private void GcCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            NeocronBackend.DiagnosticsManagement.GetBackendInformation(Session.CurrentSession.Token, true);
        }

        private void ReloadCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            NeocronBackend.DiagnosticsManagement.ReloadBackend(Session.CurrentSession.Token);
        }

        private void ShutdownCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            NeocronBackend.DiagnosticsManagement.ShutdownBackend(Session.CurrentSession.Token);
        }

        /// <summary>
        /// Ticks are skipped while the host pane is inactive, so no samples are collected for a
        /// hidden pane.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (HostViewModel == null)
                return;

            if (HostViewModel.IsActive && Session.IsLoggedIn)
                RefreshPerformance();
        }

        /// <summary>
        /// The scalar properties are assigned on the worker thread, while the series collections
        /// are changed only inside ExecuteInUiThread.
        /// </summary>
        private void RefreshPerformance()
        {
            if (!Session.IsLoggedIn)
            {
                return;
            }

            EnsureSession((session) =>
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback((_) =>
                {
                    var backendInfoResult = NeocronBackend.DiagnosticsManagement.GetBackendInformation(Session.CurrentSession.Token, false);

                    if (backendInfoResult == null)
                    {
                        IsBusy = false;
                        return;
                    }

                    Version = backendInfoResult.Version;
                    VirtualMemory = backendInfoResult.VirtualMemory;
                    // Divides by 1024 twice and rounds to 2 decimals, treating the value as bytes.
                    // For example, 1,500,000 becomes 1.430511… and is shown as "1.43 MB".
                    // MemoryUsage below is formatted the same way.
                    TotalMemory = $"{Math.Round(backendInfoResult.TotalMemory / 1024d / 1024d, 2)} MB";
                    MachineName = backendInfoResult.MachineName;
                    MemoryUsage = $"{Math.Round(backendInfoResult.MemoryUsage / 1024d / 1024d, 2)} MB";
                    ProcessId = backendInfoResult.ProcessId;
                    ServiceId = backendInfoResult.ServiceInstanceIdentifier;
                    ProcessName = backendInfoResult.ProcessName;

                    ExecuteInUiThread(() =>
                    {
                        // One timestamp is taken for all four samples of this tick.
                        DateTime timeStamp = DateTime.Now;

                        CpuUsage.Add(new KeyValuePair<DateTime, object>(timeStamp, backendInfoResult.CpuUsageInPercent));
                        CleanUp(CpuUsage);

                        AvailableMemoryUsage.Add(new KeyValuePair<DateTime, object>(timeStamp, backendInfoResult.AvailableMemoryInMegaBytes));
                        CleanUp(AvailableMemoryUsage);

                        ThreadsUsage.Add(new KeyValuePair<DateTime, object>(timeStamp, backendInfoResult.Threads));
                        CleanUp(ThreadsUsage);

                        HandlesUsage.Add(new KeyValuePair<DateTime, object>(timeStamp, backendInfoResult.Handles));
                        CleanUp(HandlesUsage);
                    }, DispatcherPriority.Background);

                    IsBusy = false;
                }));
            });
        }

        /// <summary>
        /// Removes entries whose timestamp is more than 59 s before now; at one sample per second
        /// that keeps about 60 points. The matches are copied with ToList first because removing
        /// from the collection while the Where enumeration is still running over it would throw.
        /// Example: at 12:01:00 the cutoff is 12:00:01, so an entry from 12:00:00.5 is removed.
        /// </summary>
        private void CleanUp(ICollection<KeyValuePair<DateTime, object>> collection)
        {
            foreach (var item in collection.Where((keyValuePair) => keyValuePair.Key < DateTime.Now.AddSeconds(-59)).ToList())
            {
                collection.Remove(item);
            }
        }

        protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs)
        {
        }

        /// <summary>
        /// The timer follows the login state: logging out stops polling. The series are not cleared
        /// here.
        /// </summary>
        protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs)
        {
            _timer.Enabled = Session.IsLoggedIn;
        }

        protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent)
        {
        }
    }
}
