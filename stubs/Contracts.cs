// Stand-in for the host application's plug-in contracts (NeocronSuite.Contracts), which are not in
// the repository: only the members that the plug-in uses.
using System;
using System.Windows.Media;
using NeocronSuite.Contracts.Messages;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Contracts
{
    /// <summary>
    /// What the host calls on a plug-in that it loads.
    /// </summary>
    public interface INeocronSuitePlugin
    {
        string Name { get; }
        string DisplayName { get; }
        Version Version { get; }
        ImageSource Icon { get; }
        IHostCommunicationManager CommunicationManager { get; set; }
        bool SupressStandardUiCreation { get; set; }
        void Start();
        void Stop();
        void Show();
        void Hide();
        void HandlePluginMessage(INeocronSuitePluginMessage pluginMessage);
        CanHandleRequestResult CanHandleMessage(INeocronSuitePluginMessage pluginMessage);
        void SaveNow();
    }

    /// <summary>
    /// What the host offers a plug-in: panes and ribbon buttons.
    /// </summary>
    public interface IHostCommunicationManager
    {
        ViewModels.DockManagerPaneViewModel CreateView(string title, object content, ImageSource icon);
        void CreateRibbonButton(object tab, string label, ImageSource image, Action<object> action);
        object GeneralTab();
    }

    /// <summary>
    /// A plug-in's answer that it handles a message.
    /// </summary>
    public class CanHandleRequestResult
    {
    }
}

namespace NeocronSuite.Contracts.Messages
{
    public interface INeocronSuitePluginMessage
    {
        PluginEnums.PluginMessageType Type { get; }
    }
}

namespace NeocronSuite.Contracts.PluginEnums
{
    public enum PluginMessageType
    {
        LogAction
    }
}

namespace NeocronSuite.Contracts.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}

namespace NeocronSuite.Contracts.ViewModels
{
    /// <summary>
    /// The host's pane around a plug-in view: the host shows it while IsVisible and sets IsActive
    /// while it is the pane in front.
    /// </summary>
    public class DockManagerPaneViewModel : ViewModel<DockManagerPaneViewModel>
    {
        private bool _isVisible;
        private bool _isActive;

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; Notify(nameof(IsVisible)); }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; Notify(nameof(IsActive)); }
        }
    }
}
