/*
 * User control whose constructor builds a Title string from the description of the current fire
 * panel; Title stays null when no current panel is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace ControlMatrix
{
    /// <summary>
    /// Interaction logic for HeaderTemplate.xaml
    /// </summary>
    public partial class HeaderTemplate : UserControl
    {
        public string Title;

        public HeaderTemplate()
        {
            if (ControlMatrix.Model.FirePanel.CurrentPanel != null)
            {
                Title = string.Format("Current Panel : {0}", ControlMatrix.Model.FirePanel.CurrentPanel.Description);
            }
            InitializeComponent();
        }
    }
}
