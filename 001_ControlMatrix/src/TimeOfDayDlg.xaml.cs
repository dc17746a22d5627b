/*
 * A modal dialog for editing one of ten time-of-day programs held by the current fire panel. On
 * load it localises the labels, fills the program selector and binds the day grid, check boxes and
 * eight start/end time pickers to the chosen program. Changing the selection rebinds every control
 * to the newly chosen program. The controls write straight into the shared program objects, and
 * HasChanged records that this happened. Confirm returns the one-based program number in ProgID,
 * and Cancel closes with a false result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Common.Database.Tables;
using ControlMatrix.Model;
using NotifierControlLibrary.Dameer;

namespace ControlMatrix
{
    /// <summary>
    /// Интерационная логика для TimeOfDayDlg.xaml
    /// </summary>
    public partial class TimeOfDayDlg : Window
    {
        /// <summary>
        /// One-based program number handed back to the caller; it is set only when Confirm runs, so
        /// after Cancel it keeps its last value.
        /// </summary>
        public byte ProgID = 1;
        /// <summary>
        /// Becomes true on the first SourceUpdated event and is never reset here, so it stays true
        /// even if the user later picks a different program.
        /// </summary>
        public bool HasChanged = false;
        public TimeOfDayDlg()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Adds ten entries whose list index is the program number minus one: entry 0 is program 1
        /// and entry 9 is program 10.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            for (byte i = 1; i < 11; i++)
            {
                string item = String.Format(CeStrings.txtProgram, i);   
                cmbProgID.Items.Add(item);                
            }
            cmbProgID.SelectedIndex = 0;
            
            lblApplyTimer.Content = CeStrings.txtApplyTimer;
            chkbManu.Content = CeStrings.txtManu;
            lblFrom1.Content = CeStrings.txtFrom;
            lblFrom2.Content = CeStrings.txtFrom;
            lblFrom3.Content = CeStrings.txtFrom;
            lblFrom4.Content = CeStrings.txtFrom;
            lblTo1.Content = CeStrings.txtTo;
            lblTo2.Content = CeStrings.txtTo;
            lblTo3.Content = CeStrings.txtTo;
            lblTo4.Content = CeStrings.txtTo;
            lblTod.Content = CeStrings.txtToDprog;
            btnProgSettings.Content = CeStrings.txtToDSettings;
            txtConfirm.Text = CeStrings.txtConfirm;
            txtCancel.Text = CeStrings.txtCancel;

            DayModeAutoEntryCheckBox.Content = CeStrings.TimeOfDayUC_DayModeAutoEntry;
            DayModeAutoExitCheckBox.Content = CeStrings.TimeOfDayUC_DayModeAutoExit;
            DayModeAffectLedCheckBox.Content = CeStrings.TimeOfDayUC_DayModeAffectLed;

            // Called explicitly so the controls get bound after the labels are set; it does
            // nothing while no panel is current.
            SetDataBindings();
        }

        /// <summary>
        /// Binds every editor to the program at the combo's SelectedIndex, so index 2 edits
        /// TODPrograms[2], which is program 3. It returns false and leaves the earlier bindings in
        /// place when FirePanel.CurrentPanel is null. Each call replaces the earlier binding on
        /// each check box and time picker. Because of this it can run again on every selection
        /// change.
        /// </summary>
        private bool SetDataBindings()
        {
            bool result = false;
            if (FirePanel.CurrentPanel != null)
            {
                // The grid's rows are the selected program's SelectedDays collection, and each row
                // shows a day Name and an editable IsSelected flag.
                dtgDays.DataContext = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                dtgDays.ItemsSource = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex].SelectedDays;
                
                DataGridTextColumn textColumn = new DataGridTextColumn();
                Binding binding = new Binding("Name");
                binding.Mode = BindingMode.OneWay;                
                textColumn.Binding = binding;
                textColumn.Header = CeStrings.hdrDoW;
                textColumn.IsReadOnly = true;

                DataGridCheckBoxColumn checkColumn = new DataGridCheckBoxColumn();
                binding = new Binding("IsSelected");                
                binding.Mode = BindingMode.TwoWay;
                binding.NotifyOnSourceUpdated = true;
                checkColumn.Binding = binding;
                checkColumn.Header = CeStrings.hdrTimeSettings;                               

                // Columns are added only on the first successful call. Later calls build new
                // column objects and throw them away, and the existing columns keep working
                // because they bind by property name to the new ItemsSource rows. Without this
                // guard, each program switch would add two more columns.
                if (dtgDays.Columns.Count < 2)
                {                    
                    dtgDays.Columns.Add(textColumn);
                    dtgDays.Columns.Add(checkColumn);                    
                }

                // Every binding below is two-way on the program object itself, so a user edit
                // changes the panel's data at once, before Confirm. NotifyOnSourceUpdated raises
                // SourceUpdated on each such write, and the window handles that event to set
                // HasChanged.
                Binding manbinding = new Binding();
                manbinding.Mode = BindingMode.TwoWay;
                manbinding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                manbinding.Path = new PropertyPath("ManualOverride");
                manbinding.NotifyOnSourceUpdated = true;
                chkbManu.SetBinding(CheckBox.IsCheckedProperty, manbinding);

                Binding dayModeAutoEntryCheckBoxBinding = new Binding();
                dayModeAutoEntryCheckBoxBinding.Mode = BindingMode.TwoWay;
                dayModeAutoEntryCheckBoxBinding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                dayModeAutoEntryCheckBoxBinding.Path = new PropertyPath("DayModeAutoEntry");
                dayModeAutoEntryCheckBoxBinding.NotifyOnSourceUpdated = true;
                DayModeAutoEntryCheckBox.SetBinding(CheckBox.IsCheckedProperty, dayModeAutoEntryCheckBoxBinding);

                Binding dayModeAutoExitCheckBoxBinding = new Binding();
                dayModeAutoExitCheckBoxBinding.Mode = BindingMode.TwoWay;
                dayModeAutoExitCheckBoxBinding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                dayModeAutoExitCheckBoxBinding.Path = new PropertyPath("DayModeAutoExit");
                dayModeAutoExitCheckBoxBinding.NotifyOnSourceUpdated = true;
                DayModeAutoExitCheckBox.SetBinding(CheckBox.IsCheckedProperty, dayModeAutoExitCheckBoxBinding);

                Binding dayModeAffectLedCheckBoxBinding = new Binding();
                dayModeAffectLedCheckBoxBinding.Mode = BindingMode.TwoWay;
                dayModeAffectLedCheckBoxBinding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                dayModeAffectLedCheckBoxBinding.Path = new PropertyPath("DayModeAffectLed");
                dayModeAffectLedCheckBoxBinding.NotifyOnSourceUpdated = true;
                DayModeAffectLedCheckBox.SetBinding(CheckBox.IsCheckedProperty, dayModeAffectLedCheckBoxBinding);

                // Start1–Start4 and End1–End4 go to the time pickers dameerS1–S4 and dameerE1–E4,
                // making four start/end pairs that line up with the four From/To label pairs.
                Binding start1binding = new Binding();
                start1binding.Mode = BindingMode.TwoWay;
                start1binding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                start1binding.Path = new PropertyPath("Start1");
                start1binding.NotifyOnSourceUpdated = true;
                dameerS1.SetBinding(Dameer.ValueProperty, start1binding);

                Binding start2binding = new Binding();
                start2binding.Mode = BindingMode.TwoWay;
                start2binding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                start2binding.Path = new PropertyPath("Start2");
                start2binding.NotifyOnSourceUpdated = true;
                dameerS2.SetBinding(Dameer.ValueProperty, start2binding);

                Binding start3binding = new Binding();
                start3binding.Mode = BindingMode.TwoWay;
                start3binding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                start3binding.Path = new PropertyPath("Start3");
                start3binding.NotifyOnSourceUpdated = true;
                dameerS3.SetBinding(Dameer.ValueProperty, start3binding);

                Binding start4binding = new Binding();
                start4binding.Mode = BindingMode.TwoWay;
                start4binding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                start4binding.Path = new PropertyPath("Start4");
                start4binding.NotifyOnSourceUpdated = true;
                dameerS4.SetBinding(Dameer.ValueProperty, start4binding);

                Binding end1binding = new Binding();
                end1binding.Mode = BindingMode.TwoWay;
                end1binding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                end1binding.Path = new PropertyPath("End1");
                end1binding.NotifyOnSourceUpdated = true;
                dameerE1.SetBinding(Dameer.ValueProperty, end1binding);

                Binding end2binding = new Binding();
                end2binding.Mode = BindingMode.TwoWay;
                end2binding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                end2binding.Path = new PropertyPath("End2");
                end2binding.NotifyOnSourceUpdated = true;
                dameerE2.SetBinding(Dameer.ValueProperty, end2binding);

                Binding end3binding = new Binding();
                end3binding.Mode = BindingMode.TwoWay;
                end3binding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                end3binding.Path = new PropertyPath("End3");
                end3binding.NotifyOnSourceUpdated = true;
                dameerE3.SetBinding(Dameer.ValueProperty, end3binding);

                Binding end4binding = new Binding();
                end4binding.Mode = BindingMode.TwoWay;
                end4binding.Source = FirePanel.CurrentPanel.TODPrograms[cmbProgID.SelectedIndex];
                end4binding.Path = new PropertyPath("End4");
                end4binding.NotifyOnSourceUpdated = true;
                dameerE4.SetBinding(Dameer.ValueProperty, end4binding);
                result = true;
            }
            return result; 
        }

        /// <summary>
        /// Rebinds all controls to the newly selected program. Edits already made to the previous
        /// program stay in that program's object.
        /// </summary>
        private void cmbProgID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetDataBindings();
        }

        public static RoutedCommand ConfirmCmd = new RoutedCommand();

        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // SelectedIndex + 1 turns the zero-based index back into a program number, so index 0
            // gives 1 and index 9 gives 10. With no selection, -1 + 1 gives 0, which fails the
            // check and closes with DialogResult false. The upper bound of 11 is above any value
            // the ten entries can produce.
            ProgID = (byte)(cmbProgID.SelectedIndex + 1);
            if(ProgID >= 1 && ProgID <= 11)
            {
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }              
            
            this.Close();
        }

        public static RoutedCommand CancelCmd = new RoutedCommand();

        private void CommandBinding_CanExecute_CancelCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Cancel sets only the result. Changes made through the two-way bindings have already been
        /// written to the programs and are not rolled back.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Sets HasChanged whenever any bound control writes a value back to its program. The
        /// caller can use it even when the dialog result is false.
        /// </summary>
        private void ToD_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            HasChanged = true;
        }
    }
}
