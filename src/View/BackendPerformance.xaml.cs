/*
 * Code-behind for the backend performance view; the constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace NeocronSuite.Plugins.Diagnostics.View
{
    /// <summary>
    /// Interaction logic for BackendPerformance.xaml
    /// </summary>
    public partial class BackendPerformance : UserControl
    {
        public BackendPerformance()
        {
            InitializeComponent();
        }
    }
}
