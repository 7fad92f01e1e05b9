/*
 * Edits the backend settings in three sections: general, virtual file system and web service.
 * Fetch stores the whole settings result from the backend and exposes its three sections as
 * bindable properties. Persist writes the current section values back into that stored result and
 * sends it, so it needs a successful fetch first. Reload asks the backend to reload and only
 * reports the outcome. All three commands do their backend work through DoBusyAction with the
 * current session token and show every outcome through Message.
 */
using NeocronSuite.Core.DiagnosticsManagement;
using NeocronSuite.Core.EventArgs;
using NeocronSuite.Core.Services;
using NeocronSuite.Core.ViewModels;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.Diagnostics.ViewModels
{
    public class BackendConfigurationViewModel : ManagedViewModel<BackendConfigurationViewModel>
    {
        #region Private Fields

        /// <summary>
        /// The last successful fetch result is kept so that persisting sends back the same object
        /// with only the three edited sections replaced. Any other fields from the fetch are preserved.
        /// </summary>
        private BackendSettingsResult _settingsResult;
        private string _message;
        private WebServiceSettings _webServiceSettings;
        private VirtualFileSystemSettings _virtualFileSystemSettings;
        private GeneralBackendSettings _generalBackendSettings;

        #endregion

        #region Properties

        /// <summary>
        /// Each setter raises a change notification under a string that must match the property
        /// name, or bound controls stop updating.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                Notify("Message");
            }
        }

        public WebServiceSettings WebServiceSettings
        {
            get { return _webServiceSettings; }
            set
            {
                _webServiceSettings = value;
                Notify("WebServiceSettings");
            }
        }

        public VirtualFileSystemSettings VirtualFileSystemSettings
        {
            get { return _virtualFileSystemSettings; }
            set
            {
                _virtualFileSystemSettings = value;
                Notify("VirtualFileSystemSettings");
            }
        }

        public GeneralBackendSettings GeneralBackendSettings
        {
            get { return _generalBackendSettings; }
            set
            {
                _generalBackendSettings = value;
                Notify("GeneralBackendSettings");
            }
        }

        public UiCommand FetchConfigurationCommand { get; set; }
        public UiCommand PersistConfigurationCommand { get; set; }
        public UiCommand ReloadBackendCommand { get; set; }

        #endregion

        #region Ctor

        /// <summary>
        /// The three commands are created once and wired to private handlers, so the view sees only
        /// the UiCommand properties.
        /// </summary>
        public BackendConfigurationViewModel()
        {
            FetchConfigurationCommand = new UiCommand();
            FetchConfigurationCommand.OnExecution += FetchConfigurationCommand_OnExecution;
            PersistConfigurationCommand = new UiCommand();
            PersistConfigurationCommand.OnExecution += PersistConfigurationCommand_OnExecution;
            ReloadBackendCommand = new UiCommand();
            ReloadBackendCommand.OnExecution += ReloadBackendCommand_OnExecution;
        }

        #endregion

        private void ReloadBackendCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            DoBusyAction(() =>
            {
                var result =
                    NeocronBackend.DiagnosticsManagement.ReloadBackend(Session.CurrentSession.Token);

                ExecuteInUiThread(() =>
                {
                    // Failures show the backend's exception text after the prefix; for example, an
                    // ExceptionMessage of "timeout" gives "An error occured: timeout".
                    if (!result.RequestSucceeded)
                        Message = "An error occured: " + result.ExceptionMessage;
                    else
                        Message = "Backend reloaded";
                });
            }
            , message: "Working...");
        }

        #region Event Delegates

        private void PersistConfigurationCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            // PersistSettings and RetrieveSettings are passed in as the busy action itself, so
            // their backend calls happen within it.
            DoBusyAction(PersistSettings, message: "Persisting changes...");
        }

        private void FetchConfigurationCommand_OnExecution(object sender, UiCommandEventArgs<object> e)
        {
            DoBusyAction(RetrieveSettings, message: "Fetching configuration...");
        }

        #endregion

        #region Methods

        private void RetrieveSettings()
        {
            var result = NeocronBackend.DiagnosticsManagement.GetSettings(Session.CurrentSession.Token);

            ExecuteInUiThread(() =>
            {
                // A failed fetch leaves the editor and the kept result as they were.
                if (!result.RequestSucceeded)
                {
                    Message = "An error occured: " + result.ExceptionMessage;
                    return;
                }

                // The result is kept only after the request succeeded. The three properties are
                // then set from it so that each raises its notification.
                _settingsResult = result;
                Message = "Configuration fetched.";
                GeneralBackendSettings = _settingsResult.GeneralBackendSettings;
                VirtualFileSystemSettings = _settingsResult.VirtualFileSystemSettings;
                WebServiceSettings = _settingsResult.WebServiceSettings;
            });
        }

        private void PersistSettings()
        {
            // Nothing has been fetched yet, so there is nothing to persist.
            if (_settingsResult == null)
            {
                Message = "Fetch the configuration before persisting it.";
                return;
            }

            // The sections sent are whatever the properties hold now, including any replaced
            // through the setters since the fetch. Copying all three each time means an untouched
            // section goes back as it was fetched.
            _settingsResult.GeneralBackendSettings = GeneralBackendSettings;
            _settingsResult.WebServiceSettings = WebServiceSettings;
            _settingsResult.VirtualFileSystemSettings = VirtualFileSystemSettings;

            var result = NeocronBackend.DiagnosticsManagement.SetSettings(Session.CurrentSession.Token, _settingsResult);

            // The backend call above has already finished when this runs; the nested busy action
            // only turns its result into a status message.
            DoBusyAction(() =>
            {
                if (!result.RequestSucceeded)
                    Message = "An error occured: " + result.ExceptionMessage;
                else
                    Message = "Configuration persisted.";
            }, message: "Working...");
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Login and session events are ignored, so fetched settings and the kept result survive a
        /// login change and can still be persisted.
        /// </summary>
        protected override void ApplicationIsClosing(AppClosingEventArgs appClosingEventArgs) { }

        protected override void LoginHasChanged(LoginHasChangedEventArgs loginHasChangedEventArgs) { }

        protected override void HasVerifiedSession(SessionVerifiationEventArgs sessionVerifiationEvent) { }

        #endregion
    }
}
