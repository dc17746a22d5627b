using System.Windows.Controls;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for LogDataHeader.xaml
    /// </summary>
    public partial class LogDataHeader : UserControl
    {
        /// <summary>
        /// This control only loads its XAML and holds no logic of its own.
        /// </summary>
        public LogDataHeader()
        {
            InitializeComponent();
        }
    }
}
