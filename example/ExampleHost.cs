// Does the host application's part, which is not in the repository: a window with a row of ribbon
// buttons and a tab for each pane. It creates the diagnostics plug-in, hands it this manager, starts
// it, logs in through the Session stand-in and hands each line it logs to the plug-in.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using NeocronSuite.Contracts;
using NeocronSuite.Contracts.Logging;
using NeocronSuite.Contracts.ViewModels;
using NeocronSuite.Core.Messages;
using NeocronSuite.Core.Services;

namespace NeocronSuite.Plugins.Diagnostics.Example
{
    public class ExampleHost : IHostCommunicationManager
    {
        private readonly StackPanel _generalTab = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly TabControl _panes = new TabControl();
        private INeocronSuitePlugin _plugin;

        [STAThread]
        public static void Main()
        {
            var application = new Application();
            var host = new ExampleHost();
            DockPanel.SetDock(host._generalTab, Dock.Top);
            var window = new Window { Title = "Diagnostics", Width = 1000, Height = 700, Content = new DockPanel { Children = { host._generalTab, host._panes } } };

            host._plugin = new DiagnosticsPlugin { CommunicationManager = host };
            host._plugin.Start();
            Session.Login(Environment.UserName);
            host.Log($"Logged in as {Environment.UserName}.");
            application.Run(window);
        }

        /// <summary>
        /// A tab shown while the pane is visible and brought to the front when it turns visible;
        /// the pane is active while its tab is selected.
        /// </summary>
        public DockManagerPaneViewModel CreateView(string title, object content, ImageSource icon)
        {
            var pane = new DockManagerPaneViewModel();
            var tab = new TabItem { Header = title, Content = content };
            tab.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(pane.IsVisible)) { Source = pane, Converter = new BooleanToVisibilityConverter() });
            tab.SetBinding(TabItem.IsSelectedProperty, new Binding(nameof(pane.IsActive)) { Source = pane, Mode = BindingMode.OneWayToSource });
            pane.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(pane.IsVisible))
                    tab.IsSelected = pane.IsVisible;
            };
            _panes.Items.Add(tab);
            Log($"Pane created: {title}");
            return pane;
        }

        public void CreateRibbonButton(object tab, string label, ImageSource image, Action<object> action)
        {
            var button = new Button { Content = new StackPanel { Children = { new Image { Source = image, Width = 32, Height = 32 }, new TextBlock { Text = label } } }, Margin = new Thickness(4) };
            button.Click += (sender, e) => action(button);
            ((Panel)tab).Children.Add(button);
            Log($"Ribbon button created: {label}");
        }

        public object GeneralTab()
        {
            return _generalTab;
        }

        private void Log(string text)
        {
            var message = new LogActionMessage { Message = text, Level = LogLevel.Info };
            if (_plugin.CanHandleMessage(message) != null)
                _plugin.HandlePluginMessage(message);
        }
    }
}
