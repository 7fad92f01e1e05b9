/*
 * Code-behind for the backend configuration view; the constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace NeocronSuite.Plugins.Diagnostics.View
{
    /// <summary>
    /// Interaction logic for BackendConfiguration.xaml
    /// </summary>
    public partial class BackendConfiguration : UserControl
    {
        public BackendConfiguration()
        {
            InitializeComponent();
        }
    }
}
