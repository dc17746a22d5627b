/*
 * Shows the current fire panel's VOP entries in a data grid and checks what users type into its
 * zone column. On the first load, SetDataBinding finds the view model's panel that matches
 * FirePanel.CurrentPanel, binds the grid to that panel's Vops and builds all six columns in code.
 * Later loads only show or hide the panel-zone column. Zone edits are filtered three times:
 * KeyDown limits the keys, PreviewCanExecute checks the value before a commit runs, and
 * CellEditEnding cancels commits that are out of range or empty. Any binding write-back marks the
 * panel and the view model as needing a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WpfConfigTool.ViewModels;
using ControlMatrix;
using WpfConfigTool.Model;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for VopConfig.xaml
    /// </summary>
    public partial class VopConfig : UserControl
    {
        /// <summary>
        /// Rebuilt by every constructor. It supplies the three choices for the type combo column,
        /// so the TypeName property of each VOP receives one of these strings.
        /// </summary>
        public static List<string> OutType { get; set; }

        PanelViewModel m_PanelViewModel;

        /// <summary>
        /// Becomes true only after SetDataBinding succeeds. Loaded can fire again when the control
        /// re-enters the visual tree, and without this flag each load would add a second set of
        /// columns.
        /// </summary>
        bool DataBinding = false;

        public VopConfig()
        {
            InitializeComponent();
            OutType = new List<string>();
            OutType.Add(ConfigStrings.txtInactive);
            OutType.Add(ConfigStrings.txtSounder);
            OutType.Add(ConfigStrings.txtControl);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DataBinding)
            {
                // If no matching panel is found, the flag stays false and binding is tried again
                // on the next load.
                m_PanelViewModel = (PanelViewModel)this.DataContext;
                DataBinding = SetDataBinding();
            }
            else
            {
                if (FirePanel.CurrentPanel.IsNetworked && 
                    !FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                {
                    // Index 5 is the sixth column, which is the panel-zone column when the grid
                    // starts with only the columns added in SetDataBinding.
                    dtgVop.Columns[5].Visibility = Visibility.Visible;
                }                    
                else
                {
                    dtgVop.Columns[5].Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Returns false, and adds no columns, when the view model holds no panel matching both the
        /// ID and network type of FirePanel.CurrentPanel.
        /// </summary>
        private bool SetDataBinding()
        {
            bool IsSuccessful = false;

            // Matching on both PanelID and NetworkType selects the view model's own panel
            // instance, so edits reach the collection the view model tracks.
            FirePanel CurrentPanel = m_PanelViewModel.FirePanels.FirstOrDefault(fp =>
                fp.PanelID == FirePanel.CurrentPanel.PanelID &&
                fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (CurrentPanel != null)
            {
                dtgVop.DataContext = CurrentPanel;
                // Each row is one item of Vops. The columns below bind to its VopID, TypeName,
                // Silenceable, Description, ZoneID and PanelAddress properties.
                dtgVop.ItemsSource = CurrentPanel.Vops;

                DataGridTextColumn VopColumn = new DataGridTextColumn();

                Binding VopBinding = new Binding("VopID");
                VopBinding.Mode = BindingMode.TwoWay;
                VopColumn.Binding = VopBinding;
                VopColumn.Header = ConfigStrings.hdrVOP;
                // The VOP number is shown but cannot be edited.
                VopColumn.IsReadOnly = true;
                dtgVop.Columns.Add(VopColumn);

                DataGridComboBoxColumn VopType = new DataGridComboBoxColumn();
                VopType.ItemsSource = OutType;
                VopType.Header = ConfigStrings.hdrType;
                Binding TypeBinding = new Binding("TypeName");
                TypeBinding.Mode = BindingMode.TwoWay;
                // NotifyOnSourceUpdated makes each write-back raise SourceUpdated, which the
                // handler below uses to flag unsaved changes. The other editable columns set it
                // for the same reason.
                TypeBinding.NotifyOnSourceUpdated = true;
                VopType.SelectedItemBinding = TypeBinding;
                dtgVop.Columns.Add(VopType);

                DataGridCheckBoxColumn Silenceable = new DataGridCheckBoxColumn();
                Silenceable.Header = ConfigStrings.txtSilenceable;
                Binding SilenceableBind = new Binding("Silenceable");
                SilenceableBind.NotifyOnSourceUpdated = true;
                SilenceableBind.NotifyOnTargetUpdated = true;
                SilenceableBind.Mode = BindingMode.TwoWay;
                Silenceable.Binding = SilenceableBind;
                dtgVop.Columns.Add(Silenceable);

                DataGridTextColumn Description = new DataGridTextColumn();
                Description.Header = ConfigStrings.hdrDescription;
                // The style applies only to the editing TextBox, so the 32-character limit holds
                // while typing but does not affect how values are displayed.
                Style s = new Style();
                s.TargetType = typeof(TextBox);
                Setter x = new Setter();
                x.Value = 32;
                x.Property = TextBox.MaxLengthProperty;
                s.Setters.Add(x);
                Description.EditingElementStyle = s;
                Binding DescriptionBind = new Binding("Description");
                DescriptionBind.Mode = BindingMode.TwoWay;
                DescriptionBind.NotifyOnSourceUpdated = true;
                Description.Binding = DescriptionBind;
                dtgVop.Columns.Add(Description);

                DataGridTextColumn Zone = new DataGridTextColumn();
                Zone.Header = ConfigStrings.txtZone;
                Style sZone = new Style();
                sZone.TargetType = typeof(TextBox);
                Setter xZone = new Setter();
                // Four characters allow zone numbers up to 8192, the highest value accepted when
                // network zones are used.
                xZone.Value = 4;
                xZone.Property = TextBox.MaxLengthProperty;
                sZone.Setters.Add(xZone);
                Zone.EditingElementStyle = sZone;
                Binding ZoneBind = new Binding("ZoneID");
                ZoneBind.Mode = BindingMode.TwoWay;
                ZoneBind.NotifyOnSourceUpdated = true;
                Zone.Binding = ZoneBind;
                dtgVop.Columns.Add(Zone);

                DataGridTextColumn PanelZone = new DataGridTextColumn();
                PanelZone.Header = ConfigStrings.txtPanelZone;
                Style sPanelZone = new Style();
                sPanelZone.TargetType = typeof(TextBox);
                Setter xPanelZone = new Setter();
                // The panel address is limited to two characters.
                xPanelZone.Value = 2;
                xPanelZone.Property = TextBox.MaxLengthProperty;
                sPanelZone.Setters.Add(xPanelZone);
                PanelZone.EditingElementStyle = sPanelZone;
                Binding PanelZoneBind = new Binding("PanelAddress");
                PanelZoneBind.Mode = BindingMode.TwoWay;
                PanelZoneBind.NotifyOnSourceUpdated = true;
                PanelZone.Binding = PanelZoneBind;
                dtgVop.Columns.Add(PanelZone);

                // The panel-zone column matters only for networked panels that do not use network
                // zones. The same test in UserControl_Loaded keeps its visibility current on later
                // loads.
                if (FirePanel.CurrentPanel.IsNetworked &&
                    !FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                {
                    PanelZone.Visibility = Visibility.Visible;
                }
                else
                {
                    PanelZone.Visibility = Visibility.Collapsed;
                }

                IsSuccessful = true;
            }

            return IsSuccessful;
        }

        /// <summary>
        /// Changes are flagged only after PanelViewModel.ControlsLoaded is set, so binding updates
        /// made while controls load do not mark the panel as changed.
        /// </summary>
        private void dtgVop_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            FirePanel CurrentPanel = m_PanelViewModel.FirePanels.FirstOrDefault(fp =>
                fp.PanelID == FirePanel.CurrentPanel.PanelID &&
                fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (CurrentPanel != null && PanelViewModel.ControlsLoaded)
            {
                CurrentPanel.HasChanged = true;
                PanelViewModel.NeedsSaving = true;
            }
        }

        /// <summary>
        /// Runs before the grid's commit command. The zone column is found by its header text, so
        /// that header must stay unique among the columns.
        /// </summary>
        private void dtgVop_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            System.Object item = dataGrid.CurrentItem;

            if (e.Command == DataGrid.CommitEditCommand)
            {
                DataGridCell gridCell = e.OriginalSource as DataGridCell;
                if (gridCell != null && gridCell.Column.Header.ToString() == ConfigStrings.txtZone)
                {
                    TextBox textBox = gridCell.Content as TextBox;
                    if (textBox != null)
                    {
                        // Sets the length limit again on the live editor, in addition to the
                        // column's editing style.
                        textBox.MaxLength = 4;

                        if (!String.IsNullOrEmpty(textBox.Text))
                        {
                            int zoneID;
                            if (int.TryParse(textBox.Text, out zoneID))
                            {
                                // The upper limit is 255, or 8192 with network zones. For example,
                                // 300 is rejected on a panel without network zones and accepted on
                                // one that uses them.
                                int minZone = 1;
                                int maxZone = 255;

                                if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                                {
                                    maxZone = 8192;
                                }

                                string msg = ConfigStrings.errInvalidZone + Environment.NewLine;
                                msg += String.Format(ConfigStrings.txtSelectRange, minZone, maxZone);

                                // Only the upper limit is tested here; text that is not a number
                                // passes through this handler.
                                if (zoneID > maxZone)
                                {
                                    // Clears the cell and marks the command handled, then shows
                                    // the message. CommitEdit followed by CancelEdit leaves edit
                                    // mode without storing the typed value.
                                    gridCell.Focus();
                                    gridCell.Content = string.Empty;
                                    e.Handled = true;
                                    Microsoft.Windows.Controls.MessageBox.Show(msg, ConfigStrings.errSelectParam, MessageBoxButton.OK, MessageBoxImage.Hand);
                                    dataGrid.CommitEdit();
                                    dataGrid.CancelEdit();
                                }
                                else
                                {
                                    e.Handled = false;

                                    // With network zones, the zone must also be accepted by
                                    // UpdateNtwZoneMap; when it is refused, the edit is discarded
                                    // the same way as an out-of-range value.
                                    if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones &&
                                        !FirePanel.CurrentPanel.UpdateNtwZoneMap(zoneID))
                                    {
                                        gridCell.Focus();
                                        gridCell.Content = string.Empty;
                                        e.Handled = true;
                                        msg = String.Format(ConfigStrings.msgExceededMaxNtwZones, 255);
                                        Microsoft.Windows.Controls.MessageBox.Show(msg, ConfigStrings.errSelectParam, MessageBoxButton.OK, MessageBoxImage.Hand);
                                        dataGrid.CommitEdit();
                                        dataGrid.CancelEdit();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An empty entry is shown as "0", and the grid leaves edit mode
                            // without committing it.
                            gridCell.Focus();
                            gridCell.Content = "0";
                            e.Handled = true;
                            dataGrid.CommitEdit();
                            dataGrid.CancelEdit();
                        }
                    }
                    // Forces a layout pass so the grid redraws the cell after its content changes.
                    dataGrid.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// A second check when a commit ends. Setting Cancel keeps the cell in edit mode instead of
        /// writing an out-of-range or empty zone to ZoneID.
        /// </summary>
        private void dtgVop_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            System.Object item = dataGrid.CurrentItem;

            if (e.EditAction == DataGridEditAction.Commit)
            {
                DataGridRow row = e.Row;

                if (e.Column.Header.ToString() == ConfigStrings.txtZone)
                {
                    TextBox textBox = e.EditingElement as TextBox;
                    if (textBox != null)
                    {
                        textBox.MaxLength = 4;

                        if (!String.IsNullOrEmpty(textBox.Text))
                        {
                            int zoneID;
                            if (int.TryParse(textBox.Text, out zoneID))
                            {
                                int minZone = 1;
                                int maxZone = 255;

                                if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                                {
                                    maxZone = 8192;
                                }

                                string msg = ConfigStrings.errInvalidZone;
                                msg += String.Format(ConfigStrings.txtSelectRange, minZone, maxZone);

                                if (zoneID > maxZone)
                                {
                                    e.Cancel = true;
                                    Microsoft.Windows.Controls.MessageBox.Show(msg, ConfigStrings.errSelectParam, MessageBoxButton.OK, MessageBoxImage.Hand);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Empty zone text cancels the commit with no message.
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filters keystrokes in the zone column only. Digit keys without Shift, numpad digits and
        /// the listed editing and control keys pass; any other key, the arrow keys included, is
        /// marked handled and swallowed. For example, Shift+D5 is blocked.
        /// </summary>
        private void dtgVop_KeyDown(object sender, KeyEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            if (dataGrid.CurrentCell.Column != null &&
                dataGrid.CurrentCell.Column.Header.Equals(ConfigStrings.txtZone))
            {
                bool shiftKeyPressed = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
                List<Key> keys = new List<Key>()
                    {
                        Key.Capital,
                        Key.LeftCtrl,
                        Key.RightCtrl,
                        Key.Return,
                        Key.Tab,
                        Key.Escape,
                        Key.LeftShift,
                        Key.RightShift,
                        Key.Back,
                        Key.Delete
                    };

                if (e.Key >= Key.D0 && e.Key <= Key.D9 && !shiftKeyPressed)
                {
                    e.Handled = false;
                }
                else if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                {
                    e.Handled = false;
                }
                else if (keys.Contains(e.Key))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
    }
}
