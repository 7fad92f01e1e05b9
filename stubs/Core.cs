// Stand-in for the host's shared library (NeocronSuite.Core), which is not in the repository: the
// log message, the managed view model base, and the data that the backend's diagnostics calls carry.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using NeocronSuite.Contracts.Logging;
using NeocronSuite.Contracts.Messages;
using NeocronSuite.Contracts.PluginEnums;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.Services;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Core
{
    /// <summary>
    /// What every backend call answers: whether it succeeded, and why not.
    /// </summary>
    public class RequestResult
    {
        public bool RequestSucceeded { get; set; }
        public string ExceptionMessage { get; set; }
    }
}

namespace NeocronSuite.Core.Messages
{
    /// <summary>
    /// A log line that the host offers its plug-ins.
    /// </summary>
    public class LogActionMessage : INeocronSuitePluginMessage
    {
        public PluginMessageType Type => PluginMessageType.LogAction;
        public string Message { get; set; }
        public LogLevel Level { get; set; }
    }
}

namespace NeocronSuite.Core.EventArgs
{
    public class AppClosingEventArgs : System.EventArgs
    {
    }

    public class LoginHasChangedEventArgs : System.EventArgs
    {
    }

    public class SessionVerifiationEventArgs : System.EventArgs
    {
    }
}

namespace NeocronSuite.Core.ViewModels
{
    /// <summary>
    /// View model base that follows the session and runs work off and on the UI thread.
    /// </summary>
    public abstract class ManagedViewModel<T> : ViewModel<T>
    {
        /// <summary>
        /// The dispatcher of the thread that created the view model; null where that thread has none.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
        private bool _isBusy;

        protected ManagedViewModel()
        {
            Session.LoginChanged += (sender, e) => LoginHasChanged(e);
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; Notify(nameof(IsBusy)); }
        }

        /// <summary>
        /// Runs the action on a worker thread, busy until it ends.
        /// </summary>
        protected void DoBusyAction(Action action, string message = null)
        {
            IsBusy = true;
            Task.Run(action).ContinueWith(task => IsBusy = false);
        }

        protected void ExecuteInUiThread(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            if (_dispatcher == null)
                action();
            else
                _dispatcher.Invoke(priority, action);
        }

        /// <summary>
        /// Logs in again where the session is logged in but no longer valid, then runs the action.
        /// </summary>
        protected void EnsureSession(Action<Session> action)
        {
            if (Session.IsLoggedIn && !Session.IsSessionValid())
                Session.Relog();
            action(Session.CurrentSession);
        }

        protected abstract void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs);

        protected abstract void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs);

        protected abstract void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent);
    }
}

namespace NeocronSuite.Core.EnvironmentManagement
{
    [Flags]
    public enum ServerFlags
    {
        Production = 1,
        Testing = 2,
        Maintenance = 4,
        Restricted = 8
    }
}

namespace NeocronSuite.Core.DiagnosticsManagement
{
    public class GeneralBackendSettings
    {
        public string ServerName { get; set; }
        public int MaxConnections { get; set; }
    }

    public class VirtualFileSystemSettings
    {
        public string RootPath { get; set; }
        public int CacheSizeInMegaBytes { get; set; }
    }

    public class WebServiceSettings
    {
        public string BaseAddress { get; set; }
        public int TimeoutInSeconds { get; set; }
    }

    public class BackendSettingsResult : RequestResult
    {
        public GeneralBackendSettings GeneralBackendSettings { get; set; }
        public VirtualFileSystemSettings VirtualFileSystemSettings { get; set; }
        public WebServiceSettings WebServiceSettings { get; set; }
    }

    public class BackendCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class ServerConfiguration
    {
        public string Name { get; set; }
        public int Flags { get; set; }
        public bool IsPublic { get; set; }
        public string VirtualFileSystemSection { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public BackendCredentials Credentials { get; set; }
        public List<string> Addresses { get; set; }
    }

    public class ServerConfigurationsResult : RequestResult
    {
        public List<ServerConfiguration> ServerConfigurations { get; set; }
    }

    public class BackendInformationResult : RequestResult
    {
        public string Version { get; set; }
        public string MachineName { get; set; }
        public string ProcessName { get; set; }
        public int ProcessId { get; set; }
        public Guid ServiceInstanceIdentifier { get; set; }
        public long MemoryUsage { get; set; }
        public long TotalMemory { get; set; }
        public long VirtualMemory { get; set; }
        public double CpuUsageInPercent { get; set; }
        public long AvailableMemoryInMegaBytes { get; set; }
        public int Threads { get; set; }
        public int Handles { get; set; }
    }

    public class SystemLogsContextsResult : RequestResult
    {
        public List<string> Items { get; set; }
    }

    public class SystemLogsResult : RequestResult
    {
        public List<Neocron.Pegasus.Data.Dto.SystemLog> Logs { get; set; }
    }
}
