/*
 * Registers diagnostics panes with the host application and forwards log messages to the real-time
 * logging pane. The constructor sets the plugin's identity. Start needs CommunicationManager to be
 * assigned first; it builds five view models, asks the host to wrap each one in a pane, and adds a
 * ribbon button that toggles each pane. HandlePluginMessage and CanHandleMessage react only to
 * LogAction messages, whose text and level are added to the real-time logging view model created
 * in Start. Start, the button callbacks, Show and the message handler all share the pane and
 * view-model fields.
 */
using System;
using System.Windows.Media;
using NeocronSuite.Contracts;
using NeocronSuite.Contracts.Messages;
using NeocronSuite.Contracts.PluginEnums;
using NeocronSuite.Contracts.ViewModels;
using NeocronSuite.Core.Messages;
using NeocronSuite.Plugins.Diagnostics.View;
using NeocronSuite.Plugins.Diagnostics.ViewModels;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.Diagnostics
{
    public class DiagnosticsPlugin : INeocronSuitePlugin
    {
        #region Private fields

        /// <summary>
        /// Each view model is kept next to the pane the host created for it in Start. The panes are
        /// what the ribbon buttons and Show toggle.
        /// </summary>
        private DockManagerPaneViewModel _realTimeLoggerHostViewModel;
        private RealTimeLogginViewModel _realTimeLoggingViewModel;

        private BackendLoggingViewModel _backendLogging;
        private DockManagerPaneViewModel _backendLoggerHostViewModel;

        private BackendPerformanceViewModel _backendPerformanceViewModel;
        private DockManagerPaneViewModel _backendPerformanceHostViewModel;
        private BackendConfigurationViewModel _backendConfigurationViewModel;
        private DockManagerPaneViewModel _backendConfigurationHostViewModel;
        private ServerConfigurationEditorViewModel _backendServerConfigurationViewModel;
        private DockManagerPaneViewModel _backendServerConfigurationHostViewModel;

        #endregion

        #region Properties

        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public Version Version { get; private set; }
        public ImageSource Icon { get; private set; }
        public IHostCommunicationManager CommunicationManager { get; set; }
        public bool SupressStandardUiCreation { get; set; }

        #endregion

        #region Ctor

        public DiagnosticsPlugin()
        {
            Name = "Diagnostics Tools";
            DisplayName = "Diagnostics Tools";
            // The version comes from the assembly's own metadata, so it follows the assembly
            // version rather than a value kept in code.
            Version = GetType().Assembly.GetName().Version;
            Icon = ImageSourceHelper.GetResourceImage("/Assets/Icons/log_40.png");
            SupressStandardUiCreation = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Start must run after the host has set CommunicationManager, since every step goes
        /// through it. It must also run before Show, whose pane field is filled only here.
        /// </summary>
        public void Start()
        {
            _realTimeLoggingViewModel = new RealTimeLogginViewModel();
            // Each view gets its view model as DataContext and is handed to the host, which
            // returns the pane that wraps it. All five panes share the plugin icon.
            _realTimeLoggerHostViewModel = CommunicationManager.CreateView("Real Time Logging", new RealTimeLogging() { DataContext = _realTimeLoggingViewModel }, Icon);

            _backendLogging = new BackendLoggingViewModel();
            _backendLoggerHostViewModel = CommunicationManager.CreateView("Backend Logging", new View.BackendLogging() { DataContext = _backendLogging }, Icon);

            _backendPerformanceViewModel = new BackendPerformanceViewModel();
            _backendPerformanceHostViewModel = CommunicationManager.CreateView("Backend Performance", new View.BackendPerformance() { DataContext = _backendPerformanceViewModel }, Icon);

            _backendConfigurationViewModel = new BackendConfigurationViewModel();
            _backendConfigurationHostViewModel = CommunicationManager.CreateView("Backend Configuration", new View.BackendConfiguration() { DataContext = _backendConfigurationViewModel }, Icon);

            _backendServerConfigurationViewModel = new View.ServerConfigurationEditorViewModel();
            _backendServerConfigurationHostViewModel = CommunicationManager.CreateView("Backend Server Configuration", new View.ServerConfiguration() { DataContext = _backendServerConfigurationViewModel }, Icon);

            // The performance view model is the only one given a reference to its own pane.
            _backendPerformanceViewModel.HostViewModel = _backendPerformanceHostViewModel;

            // Add Menu Buttons
            CommunicationManager.CreateRibbonButton(CommunicationManager.GeneralTab(), "Real Time Logger", ImageSourceHelper.GetResourceImage("/Assets/Icons/log.png"), x => _realTimeLoggerHostViewModel.IsVisible = !_realTimeLoggerHostViewModel.IsVisible);
            // Like the button above, each ribbon callback reads its pane field when clicked, not
            // when created, and flips IsVisible. Each click therefore shows a hidden pane or hides
            // a shown one.
            CommunicationManager.CreateRibbonButton(CommunicationManager.GeneralTab(), "Backend Logger", ImageSourceHelper.GetResourceImage("/Assets/Icons/log.png"), x => _backendLoggerHostViewModel.IsVisible = !_backendLoggerHostViewModel.IsVisible);
            CommunicationManager.CreateRibbonButton(CommunicationManager.GeneralTab(), "Backend Performance", ImageSourceHelper.GetResourceImage("/Assets/Icons/performance.png"), x => _backendPerformanceHostViewModel.IsVisible = !_backendPerformanceHostViewModel.IsVisible);
            CommunicationManager.CreateRibbonButton(CommunicationManager.GeneralTab(), "Backend Configuration", ImageSourceHelper.GetResourceImage("/Assets/Icons/backendconfig.png"), x => _backendConfigurationHostViewModel.IsVisible = !_backendConfigurationHostViewModel.IsVisible);
            CommunicationManager.CreateRibbonButton(CommunicationManager.GeneralTab(), "Backend Server Configuration", ImageSourceHelper.GetResourceImage("/Assets/Icons/backend.png"), x => _backendServerConfigurationHostViewModel.IsVisible = !_backendServerConfigurationHostViewModel.IsVisible);
        }

        public void Stop()
        {
        }

        public void Show()
        {
            // Show toggles the real-time pane just as its ribbon button does, so calling it twice
            // leaves the pane as it was.
            _realTimeLoggerHostViewModel.IsVisible = !_realTimeLoggerHostViewModel.IsVisible;
        }

        public void Hide()
        {
        }

        public void HandlePluginMessage(INeocronSuitePluginMessage pluginMessage)
        {
            switch (pluginMessage.Type)
            {
                case PluginMessageType.LogAction:
                    var logActionMessage = (LogActionMessage)pluginMessage;
                    // The null-conditional call drops log messages that arrive before Start has
                    // created the view model, instead of throwing. The cast relies on LogAction
                    // messages being LogActionMessage instances; any other type with that Type
                    // value would throw InvalidCastException.
                    _realTimeLoggingViewModel?.AddLogEntry(logActionMessage.Message, logActionMessage.Level);
                    break;
            }
        }

        /// <summary>
        /// A result object means the plugin accepts the message, and null means it does not. Null
        /// is the answer for every type except LogAction.
        /// </summary>
        public CanHandleRequestResult CanHandleMessage(INeocronSuitePluginMessage pluginMessage)
        {
            switch (pluginMessage.Type)
            {
                case PluginMessageType.LogAction:
                    return new CanHandleRequestResult();
            }
            return null;
        }

        public void SaveNow()
        {
        }

        #endregion
    }
}
