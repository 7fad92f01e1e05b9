using System.Windows.Controls;

namespace NeocronSuite.Plugins.Diagnostics.View
{
    /// <summary>
    /// Interaction logic for RealTimeLogging.xaml
    /// </summary>
    public partial class RealTimeLogging : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and must run before the named Log list box is used.
        /// </summary>
        public RealTimeLogging()
        {
            InitializeComponent();
        }
    }
}
