/*
 * Backs the server configuration editor. It holds one ServerConfigurationViewModel per server
 * configuration; the fetch command fills them from the backend and the persist command sends them
 * back as a whole list. Both commands make their backend call inside DoBusyAction with the current
 * session token, and every change to the bound collection is pushed to the UI thread. The
 * UserControl at the end only loads its XAML, and its view model is assigned as DataContext from
 * outside.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using NeocronSuite.Core.DiagnosticsManagement;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.Services;
using NeocronSuite.Core.ViewModels;
using NeocronSuite.Plugins.Diagnostics.ViewModels;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.Diagnostics.View
{
    public class ServerConfigurationEditorViewModel : ManagedViewModel<ServerConfigurationEditorViewModel>
    {
        #region Ctor

        public ServerConfigurationEditorViewModel()
        {
            Configurations = new ObservableCollection<ServerConfigurationViewModel>();
            FetchConfigurationCommand = new UiCommand();
            FetchConfigurationCommand.OnExecution += FetchConfigurationCommand_OnExecution;
            PersistConfigurationCommand = new UiCommand();
            PersistConfigurationCommand.OnExecution += PersistConfigurationCommand_OnExecution;
        }

        #endregion

        #region Event Delegates

        private void PersistConfigurationCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            DoBusyAction(
                () =>
                {
                    // Every entry now in the editor is turned back into a configuration and sent
                    // in list order. If nothing has been fetched, an empty list is sent.
                    NeocronBackend.DiagnosticsManagement.SetServerConfigurations(Session.CurrentSession.Token,
                        Configurations.Select(serverConfiguration => serverConfiguration.GetConfigruation()).ToList());
                },
                message: "Persisting configurations...");
        }

        private void FetchConfigurationCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            DoBusyAction(
                () =>
                {
                    // The list is cleared before the request, so a failed fetch leaves the editor
                    // empty rather than showing the previous entries.
                    ExecuteInUiThread(Configurations.Clear);

                    var results = NeocronBackend.DiagnosticsManagement.GetServerConfigurations(Session.CurrentSession.Token);

                    if (!results.RequestSucceeded)
                        return;

                    foreach (var serverConfiguration in results.ServerConfigurations)
                    {
                        // Each entry is added on the UI thread because the collection is bound to
                        // the view. Since C# 5 the foreach variable is new for each iteration, so
                        // each queued lambda sees its own configuration.
                        ExecuteInUiThread(() =>
                        {
                            var model = new ServerConfigurationViewModel();
                            model.SetConfigruation(serverConfiguration);
                            Configurations.Add(model);
                        });
                    }
                }
                , message: "Fetching configurations...");
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Login and session events are ignored, so the loaded list stays after a login change.
        /// </summary>
        protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs) { }

        protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs) { }

        protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent) { }

        #endregion

        #region Properties
        public ObservableCollection<ServerConfigurationViewModel> Configurations { get; set; }
        public UiCommand FetchConfigurationCommand { get; set; }
        public UiCommand PersistConfigurationCommand { get; set; }
        #endregion
    }

    /// <summary>
    /// Interaction logic for ServerConfiguration.xaml
    /// </summary>
    public partial class ServerConfiguration : UserControl
    {
        public ServerConfiguration()
        {
            InitializeComponent();
        }
    }
}
