using System.Windows.Controls;
using NeocronSuite.Plugins.Diagnostics.ViewModels;

namespace NeocronSuite.Plugins.Diagnostics.View
{
    /// <summary>
    /// Interaction logic for BackendLogging.xaml
    /// </summary>
    public partial class BackendLogging : UserControl
    {
        public BackendLogging()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chosen context is already bound to Context; the command narrows the list to it.
        /// </summary>
        private void Context_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as BackendLoggingViewModel)?.ContextChangedCommand.Execute(null);
        }
    }
}
