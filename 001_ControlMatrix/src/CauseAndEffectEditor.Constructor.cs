/*
 * Sets up the cause-and-effect editor window. The constructor builds the XAML content, clears the
 * XAML command bindings on several ribbon galleries and loads strings. Only when a current fire
 * panel is selected does it show the panel name, the rules and view grids and the network or
 * stand-alone button, and then load the data. The static FirePanel.CurrentPanel is the only input
 * that decides what appears.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Resources;
using System.Runtime.CompilerServices;


namespace ControlMatrix
{
    /// <summary>
    /// Cause and Effect Editor WPF Project, Interaction logic for CauseAndEffectEditor.xaml
    /// /// </summary>
    public partial class CauseAndEffectEditor : System.Windows.Controls.Ribbon.RibbonWindow
    {
        #region Private Members
            private ControlMatrix.ViewModels.RuleViewModel _ruleVM;
            private ControlMatrix.ViewModels.LoopVM _loopViewModel;
            private ControlMatrix.ViewModels.CellViewModel _cellViewModel;
            private ControlMatrix.ViewModels.ZoneViewModel _zoneViewModel;
            private ControlMatrix.ViewModels.VopViewModel _vopViewModel;
        #endregion
        #region Constructor
        public CauseAndEffectEditor()
        {
            // This must run first, because the named controls used below are created here and
            // would be null before it.
            InitializeComponent();      
            CorrectDotNet46_DefaultBehaviuor();
            LoadCeStrings();
            
            // Load Data from the currently selected panel
            if (ControlMatrix.Model.FirePanel.CurrentPanel != null)
            {
                // With no current panel none of this block runs, so the grids keep their XAML
                // visibility and no data or title is loaded.
                txtPanelName.Text = ControlMatrix.Model.FirePanel.CurrentPanel.Description;
                this.CbeRulesGrid.Visibility = System.Windows.Visibility.Visible;
                this.ViewGrid.Visibility = System.Windows.Visibility.Visible;

                if (ControlMatrix.Model.FirePanel.CurrentPanel.IsNetworked)
                {
                    btnNetworkPanel.Visibility = System.Windows.Visibility.Visible;
                    // Only the networked branch sets IsChecked; the stand-alone button is made
                    // visible but its checked state is left as XAML sets it.
                    btnNetworkPanel.IsChecked = true;

                }
                else
                {
                    btnStanAlone.Visibility = System.Windows.Visibility.Visible;

                }
                LoadDataAndSetTitle();
            }
        }
        #endregion

        private  void CorrectDotNet46_DefaultBehaviuor()
        {
            // Command binding was given in xaml and once set - it cann't be null(it's default
            // behaviour of .NET 4.6).
            // This will assign DefaultCommandImplementation to command property
            rgInputDevTypes.Command = ApplicationCommands.Print;
            // After that command can be set to null
            rgInputDevTypes.Command = null; 
            
            // Each gallery gets the same assign-then-clear pair, and a further gallery with a XAML
            // command binding would need the same two lines.
            rgOutputDevTypes.Command = ApplicationCommands.Print;
            rgOutputDevTypes.Command = null;
            
            rbgDelays.Command = ApplicationCommands.Print;
            rbgDelays.Command = null;

            rgLevel.Command = ApplicationCommands.Print;
            rgLevel.Command = null;

            rgActivateCC.Command = ApplicationCommands.Print;
            rgActivateCC.Command = null;

            rbgCustomTones.Command = ApplicationCommands.Print;
            rbgCustomTones.Command = null;

            rbgCustomTV.Command = ApplicationCommands.Print;
            rbgCustomTV.Command = null;

        }
    }
}
