/*
 * Shows the ten time-of-day programs of the current fire panel and lets the user edit the selected
 * one through two-way bindings. On load it fills the program combo, reads the PanelViewModel from
 * DataContext and binds the controls to the chosen entry of the panel's TODPrograms. A change of
 * combo selection rebuilds every binding against the newly selected program. Bindings set
 * NotifyOnSourceUpdated, and the SourceUpdated handler marks the panel as changed and flags the
 * model for saving. The panel is always found by matching both PanelID and NetworkType of
 * FirePanel.CurrentPanel, and mPanelViewModel must be assigned before either lookup runs.
 */
namespace WpfConfigTool.ModelView
{
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Data;

    using WpfConfigTool.Model;
    using WpfConfigTool.ViewModels;
    using System.Windows;

    /// <summary>
    /// Interaction logic for TimeOfDay.xaml.
    /// </summary>
    public partial class TimeOfDay
    {
        /// <summary>
        /// Holds a reference to the PanelViewModel instance.
        /// </summary>
        private PanelViewModel mPanelViewModel;

        /// <summary>
        /// Indicates whether the data bindings have been set or not.
        /// </summary>
        private bool _dataBindingSet = false;

        /// <summary>
        /// Initializes a new instance of the TimeOfDay class.
        /// </summary>
        public TimeOfDay()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the ToD schedules.
        /// </summary>
        /// <param name="sender">The instance where the event handler is attached to.</param>
        /// <param name="e">An object that contains the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Set-up runs until SetDataBindings succeeds. If no panel matched, the flag stays
            // false and the next Loaded event tries again.
            if (!_dataBindingSet)
            {
                // Adds ten entries once, "program 1" to "program 10". Combo index 0 to 9 is used
                // directly as the index into TODPrograms, so each panel must hold at least ten
                // programs.
                for (byte s = 1; s < 11 && this.cmbProgID.Items.Count < 10; s++)
                {
                    // The loop counter s, from 1 to 10, is formatted into the program label, so
                    // entry s sits at combo index s - 1.
                    string sName = string.Format(WpfConfigTool.ConfigStrings.txtProgram, s);
                    this.cmbProgID.Items.Add(sName);
                }

                // If the combo's SelectionChanged handler is attached, this selection can run it
                // before the view model is read below. That handler reads DataContext itself, so
                // it does not depend on the assignment that follows.
                this.cmbProgID.SelectedIndex = 0;

                this.mPanelViewModel = (PanelViewModel)this.DataContext;

                // The result is false when no panel matches the current panel, which leaves the
                // guard open for a retry.
                _dataBindingSet = this.SetDataBindings();
            }
        }

        /// <summary>
        /// Sets the data bindings for this panel.
        /// </summary>
        /// <returns>True if success.</returns>
        private bool SetDataBindings()
        {
            // Both keys must match, so two panels with the same PanelID on different network types
            // are separate entries. The result is null when none matches.
            FirePanel oPanel = this.mPanelViewModel.FirePanels.FirstOrDefault(fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (oPanel != null)
            {
                // The grid's DataContext and its rows both come from the program picked in the
                // combo. For example, index 3 selects TODPrograms[3], labelled "program 4".
                this.dtgDays.DataContext = oPanel.TODPrograms[this.cmbProgID.SelectedIndex];
                this.dtgDays.ItemsSource = oPanel.TODPrograms[this.cmbProgID.SelectedIndex].SelectedDays;

                DataGridTextColumn oCol1 = new DataGridTextColumn();
                Binding oBinding1 = new Binding("Name") { Mode = BindingMode.OneWay };
                oCol1.Binding = oBinding1;
                oCol1.Header = WpfConfigTool.ConfigStrings.hdrDoW;
                oCol1.IsReadOnly = true;

                // The check-box column writes IsSelected back to each day. NotifyOnSourceUpdated
                // makes every edit raise SourceUpdated, so the change can be recorded.
                DataGridCheckBoxColumn oCol2 = new DataGridCheckBoxColumn();
                Binding oBinding2 = new Binding("IsSelected") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                oCol2.Binding = oBinding2;
                oCol2.Header = WpfConfigTool.ConfigStrings.hdrTimeSettings;

                // New column objects are built on every call but added only while the grid has
                // fewer than two columns, so switching programs does not duplicate them. The
                // existing columns keep binding by property name to the new ItemsSource rows.
                if (dtgDays.Columns.Count < 2)
                {
                    dtgDays.Columns.Add(oCol1);
                    dtgDays.Columns.Add(oCol2);
                }

                // Each binding names the selected program as its explicit Source, so it ignores
                // the control's inherited DataContext. Calling SetBinding again on the same
                // property replaces the earlier binding, and that is how a new combo selection
                // retargets the control.
                System.Windows.Data.Binding oMOSB = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("ManualOverride"),
                    NotifyOnSourceUpdated = true 
                };

                this.chbManu.SetBinding(CheckBox.IsCheckedProperty, oMOSB);

                System.Windows.Data.Binding oSB1 = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("Start1"),
                    NotifyOnSourceUpdated = true 
                };

                // The four start times, Start1 to Start4, and the four end times, End1 to End4,
                // are bound to the Value property of the eight Dameer controls in matching pairs.
                this.dameerS1.SetBinding(NotifierControlLibrary.Dameer.Dameer.ValueProperty, oSB1);

                Binding oSB2 = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("Start2"),
                    NotifyOnSourceUpdated = true 
                };

                this.dameerS2.SetBinding(NotifierControlLibrary.Dameer.Dameer.ValueProperty, oSB2);

                Binding oSB3 = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("Start3"),
                    NotifyOnSourceUpdated = true 
                };

                this.dameerS3.SetBinding(NotifierControlLibrary.Dameer.Dameer.ValueProperty, oSB3);

                Binding oSB4 = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("Start4"),
                    NotifyOnSourceUpdated = true 
                };

                this.dameerS4.SetBinding(NotifierControlLibrary.Dameer.Dameer.ValueProperty, oSB4);

                Binding oEB1 = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("End1"),
                    NotifyOnSourceUpdated = true 
                };

                this.dameerE1.SetBinding(NotifierControlLibrary.Dameer.Dameer.ValueProperty, oEB1);

                Binding oEB2 = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("End2"),
                    NotifyOnSourceUpdated = true 
                };

                this.dameerE2.SetBinding(NotifierControlLibrary.Dameer.Dameer.ValueProperty, oEB2);

                Binding oEB3 = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("End3"),
                    NotifyOnSourceUpdated = true 
                };

                this.dameerE3.SetBinding(NotifierControlLibrary.Dameer.Dameer.ValueProperty, oEB3);

                Binding oEB4 = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("End4"),
                    NotifyOnSourceUpdated = true 
                };

                this.dameerE4.SetBinding(NotifierControlLibrary.Dameer.Dameer.ValueProperty, oEB4);

                // The three day-mode flags follow the same pattern, each bound to a check box's
                // IsChecked.
                Binding oDMe = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("DayModeAutoEntry"),
                    NotifyOnSourceUpdated = true 
                };

                this.DayModeAutoEntryCheckBox.SetBinding(CheckBox.IsCheckedProperty, oDMe);

                Binding oDMx = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("DayModeAutoExit"),
                    NotifyOnSourceUpdated = true 
                };

                this.DayModeAutoExitCheckBox.SetBinding(CheckBox.IsCheckedProperty, oDMx);

                Binding oDMl = new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = oPanel.TODPrograms[this.cmbProgID.SelectedIndex],
                    Path = new PropertyPath("DayModeAffectLed"),
                    NotifyOnSourceUpdated = true 
                };

                this.DayModeAffectLedCheckBox.SetBinding(CheckBox.IsCheckedProperty, oDMl);

                // True means every control now points at the currently selected program.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Refreshes the ToD data bindings.
        /// </summary>
        /// <param name="sender">The instance to which this handler is attached to.</param>
        /// <param name="e">An object containing the event data.</param>
        private void cmbProgID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Because the flag is set here whatever SetDataBindings returns, a later Loaded event
            // skips its own set-up block. Its item fill is guarded by the count check in any case.
            if (!_dataBindingSet)
            {
                this.mPanelViewModel = (PanelViewModel)this.DataContext;
                _dataBindingSet = true;
            }

            // Runs on every selection change, including the first, so the controls always follow
            // the combo's current index.
            this.SetDataBindings();
        }

        /// <summary>
        /// Called when any of the TimeOfDay values get updated.
        /// </summary>
        /// <param name="sender">The object this event handler is attached to.</param>
        /// <param name="e">An object containing the event data.</param>
        private void ToDProg_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // This is the same lookup as in SetDataBindings. It relies on mPanelViewModel having
            // been assigned by the Loaded or SelectionChanged handler.
            FirePanel oPanel = mPanelViewModel.FirePanels.FirstOrDefault(fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            // Updates are recorded only while the static ControlsLoaded flag is set. Otherwise the
            // value still reaches the program, but the panel is not marked changed.
            if (oPanel != null && PanelViewModel.ControlsLoaded)
            {
                // Marks this panel's data as modified, alongside the global NeedsSaving flag
                // below.
                oPanel.HasChanged = true;

                PanelViewModel.NeedsSaving = true;
            }
        }
    }
}
