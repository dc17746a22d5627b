/*
 * Runs the cause-and-effect editor window's print preview, the grid splitter's cursor, the Delete
 * key in the rules grid, and the commands that fill the selected rule's input with a gas alarm or
 * gas action event. Each input command reads the selected row index from CbeRulesGrid, builds a
 * new InputRule from the zone grid, the cell grid, the loop tree or the current panel alone, and
 * passes the row index and the InputRule to _ruleVM.UpdateInput. FirePanel.CurrentPanel is shared
 * state read throughout: its Address decides IsLocal, its NetworkZones flag picks the zone
 * numbering and its NetworkType shapes the print footer and the any-zone address. The print
 * command and the quick-access button build the same preview from _ruleVM's table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using ControlMatrix.ViewModels;
using ItsPrintEngine.Utils;
using System.Windows.Controls.Ribbon;
using ControlMatrix.Model;
using Microsoft.Win32;
using ItsPrintEngine.ViewModels;
using NumericBox;
using System.Configuration;
namespace ControlMatrix
{
    /// <summary>
    /// Interaction logic for CauseAndEffectEditor.xaml
    /// </summary>
    public partial class CauseAndEffectEditor : RibbonWindow
    {
        /// <summary>
        /// Builds a print preview of the rules from the table _ruleVM produces, with a serialized
        /// header, a footer naming the data source and panel, and the UI language code.
        /// QATButton1_Click repeats these steps, so a change to the printout needs making in both
        /// places.
        /// </summary>
        private void CommandBinding_Executed_Print(object sender, ExecutedRoutedEventArgs e)
        {
            DataTable table = _ruleVM.CreateSampleDataTable();
            // Six fixed column widths are handed to the print factory together with the table.
            List<double> ListOfColumnWidths = new List<double>() { 40, 200, 100, 60, 200,200 };
            HeaderTemplate header = new HeaderTemplate();
            // XamlWriter.Save turns the header control into a XAML string, so the factory receives
            // markup text instead of a live element.
            string strHeader = XamlWriter.Save(header);
            // The data source shown in the footer comes from the ConnectionString app setting; a
            // missing key makes the indexer return null and ToString then throws.
            string connString = ConfigurationManager.AppSettings["ConnectionString"].ToString();
            // Finds where "Data Source" starts; if it is absent IndexOf returns -1 and the
            // Substring call that follows throws ArgumentOutOfRangeException.
            int i = connString.IndexOf("Data Source");
            string s = connString.Substring(i);
            i = s.IndexOf("=");
            // Takes everything after the first '=' to the end of the string, e.g. "Server;Data
            // Source=PC1\SQL" yields "PC1\SQL".
            string dataSource = s.Substring(i + 1);
            string footer = string.Format(CeStrings.txtFooter, dataSource, FirePanel.CurrentPanel.Description);
            // Only a networked node panel gets its own address appended to the footer; a
            // standalone panel shows the data source and description only.
            if (FirePanel.CurrentPanel.NetworkType == (int)ESystemType.NtwNode)
                footer += " " + string.Format(CeStrings.txtFooterNtwNode, FirePanel.CurrentPanel.Address);
            // The UI culture's two-letter code (for example "en") tells the print control which
            // language to use.
            IPrintControlViewModel vm = PrintControlFactory.Create(table, ListOfColumnWidths, strHeader, footer, CeStrings.txtCErules, System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
            vm.ShowPrintPreview();
        }

        /// <summary>
        /// OverrideCursor applies to the whole application, not just the splitter, which is why
        /// MouseLeave has to set it back.
        /// </summary>
        private void grdSplitter_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
        }

        private void grdSplitter_MouseLeave(object sender, MouseEventArgs e)
        {
            // Resets to Arrow instead of clearing the override, so the arrow stays forced app-wide
            // until something else changes OverrideCursor.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Quick-access toolbar button that produces the same print preview as the Print command,
        /// step for step.
        /// </summary>
        private void QATButton1_Click(object sender, RoutedEventArgs e)
        {
            DataTable table = _ruleVM.CreateSampleDataTable();
            List<double> ListOfColumnWidths = new List<double>() { 40, 200, 100, 60, 200,200 };
            HeaderTemplate header = new HeaderTemplate();
            string strHeader = XamlWriter.Save(header);
            string connString = ConfigurationManager.AppSettings["ConnectionString"].ToString();
            int i = connString.IndexOf("Data Source");
            string s = connString.Substring(i);
            i = s.IndexOf("=");
            string dataSource = s.Substring(i + 1);
            string footer = string.Format(CeStrings.txtFooter, dataSource, FirePanel.CurrentPanel.Description);
            if (FirePanel.CurrentPanel.NetworkType == (int)ESystemType.NtwNode)
                footer += " " + string.Format(CeStrings.txtFooterNtwNode, FirePanel.CurrentPanel.Address);
            IPrintControlViewModel vm = PrintControlFactory.Create(table, ListOfColumnWidths, strHeader, footer, CeStrings.txtCErules, System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
            vm.ShowPrintPreview();
        }
        /// <summary>
        /// Any value pushed from the rules grid into its bound source marks the rules as changed,
        /// so the editor knows there is unsaved work.
        /// </summary>
        private void CbeRulesGrid_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            _ruleVM.NeedsSaving = true;
        }
        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog and returns true to the
        /// caller.
        /// </summary>
        private void CommandBinding_Executed_ExitFromDlg(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Handles Delete before the grid sees it: in the Comments column the key is left alone so
        /// it edits the text, and in any other column it removes rules.
        /// </summary>
        private void CbeRulesGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DataGrid d = (DataGrid)sender;
                // Compares the column header with the localized comments caption, so the check
                // follows the current UI language.
                if (d.CurrentCell.Column.Header.Equals(CeStrings.txtComments))
                {
                    e.Handled = false;
                }
                else
                {
                    for (int i = 1, n = CbeRulesGrid.SelectedItems.Count; i <= n; i++)
                    {
                        CbeRule r = CbeRulesGrid.SelectedItem as CbeRule;
                        if (r != null)
                        {
                            _ruleVM.Delete(r.RuleID);
                            // Rule numbers are recomputed right after each removal, before the
                            // next pass of the loop.
                            _ruleVM.ReNumberRules();
                        }
                    }
                    // After all removals UpdateRule is called once so the view model reflects the
                    // reduced rule list.
                    _ruleVM.UpdateRule();
                }
            }
        }

        /// <summary>
        /// Sets the selected rule's input to Gas Alarm 1 for one zone or a range of zones taken
        /// from the zone grid. The GasAlarm2, GasAction1 and GasAction2 zone commands below follow
        /// the same steps and differ only in EventID.
        /// </summary>
        private void CommandBinding_Executed_ZoneInGasAlarm1Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            // z1 is the grid's SelectedItem and becomes the start of the range; the handler
            // dereferences it without a check, so a zone has to be selected when the command runs.
            Zone z1 = dtgZones.SelectedItem as Zone;
            Zone z2 = null;
            // After the loop z2 holds the last entry of SelectedItems; with a single selection z2
            // is the same zone as z1 and the offset comes out as 0.
            foreach (object o in dtgZones.SelectedItems)
            {
                z2 = o as Zone;
            }
            // The row being edited is captured before the rule is built; UpdateInput receives this
            // index, and -1 means no rule row is selected.
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAlarm1;
            inputRule1.MatchZone = true;
            inputRule1.Address = z1.PanelAddress;
            // IsLocal is true only when the zone belongs to the panel being edited; zones from
            // other panels on the network give false.
            if (z1.PanelAddress != FirePanel.CurrentPanel.Address)
                inputRule1.IsLocal = false;
            else
                inputRule1.IsLocal = true;
            // With network zones enabled the network-wide zone number is stored, otherwise the
            // panel's own zone number, so start and end of the range always use the same
            // numbering.
            if (FirePanel.CurrentPanel.NetworkZones)
            {
                inputRule1.ZoneID = z1.NetworkZone;
            }
            else
            {
                inputRule1.ZoneID = z1.ZoneNumber;
            }
            if (z2 != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    // Offset is the span from the first to the last zone. Example: zones 10 to 20
                    // give 10; if the last zone is numbered below the first, e.g. 20 to 10, the
                    // negative -10 cast to byte becomes 246.
                    inputRule1.Offset = (byte)(z2.NetworkZone - z1.NetworkZone);
                }
                else
                {
                    inputRule1.Offset = (byte)(z2.ZoneNumber - z1.ZoneNumber);
                }
                // Offsets 0 to 31 are kept, so one rule covers at most 32 consecutive zones;
                // anything larger, including a wrapped negative span, shows a message and leaves
                // the rule unchanged.
                if (inputRule1.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, inputRule1.ZoneID, z2.ZoneNumber));
                    return;
                }
            }
            // Zone inputs pass an empty output text to UpdateInput.
            string output = string.Empty;
            _ruleVM.UpdateInput(n, output, inputRule1);
        }

        /// <summary>
        /// Same as the Gas Alarm 1 zone command but records a Gas Alarm 2 event.
        /// </summary>
        private void CommandBinding_Executed_ZoneInGasAlarm2Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone z1 = dtgZones.SelectedItem as Zone;
            Zone z2 = null;
            foreach (object o in dtgZones.SelectedItems)
            {
                z2 = o as Zone;
            }
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAlarm2;
            inputRule1.MatchZone = true;
            inputRule1.Address = z1.PanelAddress;
            if (z1.PanelAddress != FirePanel.CurrentPanel.Address)
                inputRule1.IsLocal = false;
            else
                inputRule1.IsLocal = true;
            if (FirePanel.CurrentPanel.NetworkZones)
            {
                inputRule1.ZoneID = z1.NetworkZone;
            }
            else
            {
                inputRule1.ZoneID = z1.ZoneNumber;
            }
            if (z2 != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    inputRule1.Offset = (byte)(z2.NetworkZone - z1.NetworkZone);
                }
                else
                {
                    inputRule1.Offset = (byte)(z2.ZoneNumber - z1.ZoneNumber);
                }
                if (inputRule1.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, inputRule1.ZoneID, z2.ZoneNumber));
                    return;
                }
            }
            string output = string.Empty;
            _ruleVM.UpdateInput(n, output, inputRule1);
        }

        /// <summary>
        /// Same as the Gas Alarm 1 zone command but records a Gas Action 1 event.
        /// </summary>
        private void CommandBinding_Executed_ZoneInGasAction1Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone z1 = dtgZones.SelectedItem as Zone;
            Zone z2 = null;
            foreach (object o in dtgZones.SelectedItems)
            {
                z2 = o as Zone;
            }
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAction1;
            inputRule1.MatchZone = true;
            inputRule1.Address = z1.PanelAddress;
            if (z1.PanelAddress != FirePanel.CurrentPanel.Address)
                inputRule1.IsLocal = false;
            else
                inputRule1.IsLocal = true;
            if (FirePanel.CurrentPanel.NetworkZones)
            {
                inputRule1.ZoneID = z1.NetworkZone;
            }
            else
            {
                inputRule1.ZoneID = z1.ZoneNumber;
            }
            if (z2 != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    inputRule1.Offset = (byte)(z2.NetworkZone - z1.NetworkZone);
                }
                else
                {
                    inputRule1.Offset = (byte)(z2.ZoneNumber - z1.ZoneNumber);
                }
                if (inputRule1.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, inputRule1.ZoneID, z2.ZoneNumber));
                    return;
                }
            }
            string output = string.Empty;
            _ruleVM.UpdateInput(n, output, inputRule1);
        }

        /// <summary>
        /// Same as the Gas Alarm 1 zone command but records a Gas Action 2 event.
        /// </summary>
        private void CommandBinding_Executed_ZoneInGasAction2Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone z1 = dtgZones.SelectedItem as Zone;
            Zone z2 = null;
            foreach (object o in dtgZones.SelectedItems)
            {
                z2 = o as Zone;
            }
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAction2;
            inputRule1.MatchZone = true;
            inputRule1.Address = z1.PanelAddress;
            if (z1.PanelAddress != FirePanel.CurrentPanel.Address)
                inputRule1.IsLocal = false;
            else
                inputRule1.IsLocal = true;
            if (FirePanel.CurrentPanel.NetworkZones)
            {
                inputRule1.ZoneID = z1.NetworkZone;
            }
            else
            {
                inputRule1.ZoneID = z1.ZoneNumber;
            }
            if (z2 != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    inputRule1.Offset = (byte)(z2.NetworkZone - z1.NetworkZone);
                }
                else
                {
                    inputRule1.Offset = (byte)(z2.ZoneNumber - z1.ZoneNumber);
                }
                if (inputRule1.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, inputRule1.ZoneID, z2.ZoneNumber));
                    return;
                }
            }
            string output = string.Empty;
            _ruleVM.UpdateInput(n, output, inputRule1);
        }

        /// <summary>
        /// Sets the selected rule's input to Gas Alarm 1 for one cell or a range of cells from the
        /// cell grid, using the same range rules as the zone commands but with CellID and cell
        /// numbers. The GasAlarm2, GasAction1 and GasAction2 cell commands below differ only in
        /// EventID.
        /// </summary>
        private void CommandBinding_Executed_CellInGasAlarm1Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            Cell z1 = dtgCells.SelectedItem as Cell;
            Cell z2 = null;
            // As with zones, z2 ends as the last entry of SelectedItems and equals z1 when one
            // cell is selected.
            foreach (object o in dtgCells.SelectedItems)
            {
                z2 = o as Cell;
            }
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAlarm1;
            inputRule1.MatchZone = true;
            inputRule1.Address = z1.PanelAddress;
            if (z1.PanelAddress != FirePanel.CurrentPanel.Address)
                inputRule1.IsLocal = false;
            else
                inputRule1.IsLocal = true;
            // Cell numbers are used as they are; unlike zones there is no network numbering to
            // choose.
            inputRule1.CellID = z1.CellNumber;
            if (z2 != null)
            {
                // Example: cells 3 to 7 give offset 4; cells 7 to 3 give -4, which as a byte is
                // 252 and is rejected below.
                inputRule1.Offset = (byte)(z2.CellNumber - z1.CellNumber);
                if (inputRule1.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, inputRule1.CellID, z2.CellNumber));
                    return;
                }
            }
            string output = string.Empty;
            _ruleVM.UpdateInput(n, output, inputRule1);
            // Selects row n again after UpdateInput so the edited rule is still the selected one
            // in the grid.
            CbeRulesGrid.SelectedIndex = n;
        }

        /// <summary>
        /// Cell variant for a Gas Alarm 2 event.
        /// </summary>
        private void CommandBinding_Executed_CellInGasAlarm2Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            Cell z1 = dtgCells.SelectedItem as Cell;
            Cell z2 = null;
            foreach (object o in dtgCells.SelectedItems)
            {
                z2 = o as Cell;
            }
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAlarm2;
            inputRule1.MatchZone = true;
            inputRule1.Address = z1.PanelAddress;
            if (z1.PanelAddress != FirePanel.CurrentPanel.Address)
                inputRule1.IsLocal = false;
            else
                inputRule1.IsLocal = true;
            inputRule1.CellID = z1.CellNumber;
            if (z2 != null)
            {
                inputRule1.Offset = (byte)(z2.CellNumber - z1.CellNumber);
                if (inputRule1.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, inputRule1.CellID, z2.CellNumber));
                    return;
                }
            }
            string output = string.Empty;
            _ruleVM.UpdateInput(n, output, inputRule1);
            CbeRulesGrid.SelectedIndex = n;
        }

        /// <summary>
        /// Cell variant for a Gas Action 1 event.
        /// </summary>
        private void CommandBinding_Executed_CellInGasAction1Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            Cell z1 = dtgCells.SelectedItem as Cell;
            Cell z2 = null;
            foreach (object o in dtgCells.SelectedItems)
            {
                z2 = o as Cell;
            }
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAction1;
            inputRule1.MatchZone = true;
            inputRule1.Address = z1.PanelAddress;
            if (z1.PanelAddress != FirePanel.CurrentPanel.Address)
                inputRule1.IsLocal = false;
            else
                inputRule1.IsLocal = true;
            inputRule1.CellID = z1.CellNumber;
            if (z2 != null)
            {
                inputRule1.Offset = (byte)(z2.CellNumber - z1.CellNumber);
                if (inputRule1.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, inputRule1.CellID, z2.CellNumber));
                    return;
                }
            }
            string output = string.Empty;
            _ruleVM.UpdateInput(n, output, inputRule1);
            CbeRulesGrid.SelectedIndex = n;
        }

        /// <summary>
        /// Cell variant for a Gas Action 2 event.
        /// </summary>
        private void CommandBinding_Executed_CellInGasAction2Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            Cell z1 = dtgCells.SelectedItem as Cell;
            Cell z2 = null;
            foreach (object o in dtgCells.SelectedItems)
            {
                z2 = o as Cell;
            }
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAction2;
            inputRule1.MatchZone = true;
            inputRule1.Address = z1.PanelAddress;
            if (z1.PanelAddress != FirePanel.CurrentPanel.Address)
                inputRule1.IsLocal = false;
            else
                inputRule1.IsLocal = true;
            inputRule1.CellID = z1.CellNumber;
            if (z2 != null)
            {
                inputRule1.Offset = (byte)(z2.CellNumber - z1.CellNumber);
                if (inputRule1.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, inputRule1.CellID, z2.CellNumber));
                    return;
                }
            }
            string output = string.Empty;
            _ruleVM.UpdateInput(n, output, inputRule1);
            CbeRulesGrid.SelectedIndex = n;
        }

        /// <summary>
        /// Sets the selected rule's input to Gas Action 1 from any zone: no zone, cell or offset is
        /// filled in, only the event and MatchZone.
        /// </summary>
        private void CommandBinding_Executed_GasAction1AnyZoneCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAction1;
            inputRule1.MatchZone = true;
            // A standalone panel leaves Address at its default; on any network type the current
            // panel's address is used.
            if (FirePanel.CurrentPanel.NetworkType != (int)ESystemType.Standalone)
                inputRule1.Address = FirePanel.CurrentPanel.Address;
            // Always local, since the input refers to the panel being edited rather than to a
            // selected zone.
            inputRule1.IsLocal = true;
            _ruleVM.UpdateInput(n, string.Empty, inputRule1);
            // Selects the edited row again after UpdateInput.
            CbeRulesGrid.SelectedIndex = n;
        }

        /// <summary>
        /// Any-zone variant for a Gas Action 2 event.
        /// </summary>
        private void CommandBinding_Executed_GasAction2AnyZoneCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAction2;
            inputRule1.MatchZone = true;
            if (FirePanel.CurrentPanel.NetworkType != (int)ESystemType.Standalone)
                inputRule1.Address = FirePanel.CurrentPanel.Address;
            inputRule1.IsLocal = true;
            _ruleVM.UpdateInput(n, string.Empty, inputRule1);
            CbeRulesGrid.SelectedIndex = n;
        }

        /// <summary>
        /// Any-zone variant for a Gas Alarm 1 event.
        /// </summary>
        private void CommandBinding_Executed_GasAlarm1AnyZoneCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAlarm1;
            inputRule1.MatchZone = true;
            if (FirePanel.CurrentPanel.NetworkType != (int)ESystemType.Standalone)
                inputRule1.Address = FirePanel.CurrentPanel.Address;
            inputRule1.IsLocal = true;
            _ruleVM.UpdateInput(n, string.Empty, inputRule1);
            CbeRulesGrid.SelectedIndex = n;
        }

        /// <summary>
        /// Any-zone variant for a Gas Alarm 2 event.
        /// </summary>
        private void CommandBinding_Executed_GasAlarm2AnyZoneCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int n = CbeRulesGrid.SelectedIndex;
            InputRule inputRule1 = new InputRule();
            inputRule1.EventID = (int)ERuleInput.GasAlarm2;
            inputRule1.MatchZone = true;
            if (FirePanel.CurrentPanel.NetworkType != (int)ESystemType.Standalone)
                inputRule1.Address = FirePanel.CurrentPanel.Address;
            inputRule1.IsLocal = true;
            _ruleVM.UpdateInput(n, string.Empty, inputRule1);
            CbeRulesGrid.SelectedIndex = n;
        }

        /// <summary>
        /// Enables the device gas commands only when a rule row is selected, that rule's activation
        /// is transfer or logic, a device is selected and it is a gas interface; every other path
        /// leaves CanExecute at its default of false.
        /// </summary>
        private void CommandBinding_CanExecute_DeviceInFromGas(object sender, CanExecuteRoutedEventArgs e)
        {
            // The grid can still be null when WPF first queries the command during window setup.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;            
            }
            int n = CbeRulesGrid.SelectedIndex;
            // With no rule row selected the method returns early and the command stays disabled.
            if (n == -1) return;
            if (_ruleVM.IsActivationXferOrLogic(n))
            {
                if (DeviceSelected)
                {
                    // A selected device that is not a gas interface leaves CanExecute false.
                    if (IsGasInterface) e.CanExecute = true;
                }
                else
                    e.CanExecute = false;
            }
        }

        /// <summary>
        /// Sets the selected rule's input to Gas Alarm 1 from the device chosen in the loop tree,
        /// copying its loop, address, channel, module flag, panel address and text into the rule.
        /// If the tree selection is not a Device nothing changes. The GasAlarm2, GasAction1 and
        /// GasAction2 device commands below differ only in EventID.
        /// </summary>
        private void CommandBinding_Executed_DeviceGasAlarm1Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            int n = CbeRulesGrid.SelectedIndex;
            InputRule newInput = new InputRule();
            newInput.EventID = (int)ERuleInput.GasAlarm1;
            Device d = tvLoops.SelectedItem as Device;
            // for a device rules only one device can be selected at a time.
            if (d != null)
            {
                newInput.LoopNum = d.LoopNum;
                // The device's own address on the loop goes to DeviceID, while its panel's address
                // goes to the rule's Address below.
                newInput.DeviceID = d.Address;
                newInput.Channel = d.Channel;
                newInput.DeviceCategory = d.IsModule;
                newInput.Address = d.PanelAddress;
                newInput.DeviceText = d.DeviceText;
                // As with zones and cells, IsLocal is true only for a device on the panel being
                // edited.
                if (d.PanelAddress != FirePanel.CurrentPanel.Address)
                    newInput.IsLocal = false;
                else
                    newInput.IsLocal = true;

                string output = string.Empty;
                _ruleVM.UpdateInput(n, output, newInput);
                // Selects the edited row again after UpdateInput.
                CbeRulesGrid.SelectedIndex = n;
            }
        }

        /// <summary>
        /// Device variant for a Gas Alarm 2 event.
        /// </summary>
        private void CommandBinding_Executed_DeviceGasAlarm2Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            int n = CbeRulesGrid.SelectedIndex;
            InputRule newInput = new InputRule();
            newInput.EventID = (int)ERuleInput.GasAlarm2;
            Device d = tvLoops.SelectedItem as Device;
            // for a device rules only one device can be selected at a time.
            if (d != null)
            {
                newInput.LoopNum = d.LoopNum;
                newInput.DeviceID = d.Address;
                newInput.Channel = d.Channel;
                newInput.DeviceCategory = d.IsModule;
                newInput.Address = d.PanelAddress;
                newInput.DeviceText = d.DeviceText;
                if (d.PanelAddress != FirePanel.CurrentPanel.Address)
                    newInput.IsLocal = false;
                else
                    newInput.IsLocal = true;

                string output = string.Empty;
                _ruleVM.UpdateInput(n, output, newInput);
                CbeRulesGrid.SelectedIndex = n;
            }
        }

        /// <summary>
        /// Device variant for a Gas Action 1 event.
        /// </summary>
        private void CommandBinding_Executed_DeviceGasAction1Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            int n = CbeRulesGrid.SelectedIndex;
            InputRule newInput = new InputRule();
            newInput.EventID = (int)ERuleInput.GasAction1;
            Device d = tvLoops.SelectedItem as Device;
            // for a device rules only one device can be selected at a time.
            if (d != null)
            {
                newInput.LoopNum = d.LoopNum;
                newInput.DeviceID = d.Address;
                newInput.Channel = d.Channel;
                newInput.DeviceCategory = d.IsModule;
                newInput.Address = d.PanelAddress;
                newInput.DeviceText = d.DeviceText;
                if (d.PanelAddress != FirePanel.CurrentPanel.Address)
                    newInput.IsLocal = false;
                else
                    newInput.IsLocal = true;

                string output = string.Empty;
                _ruleVM.UpdateInput(n, output, newInput);
                CbeRulesGrid.SelectedIndex = n;
            }
        }

        /// <summary>
        /// Device variant for a Gas Action 2 event.
        /// </summary>
        private void CommandBinding_Executed_DeviceGasAction2Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            int n = CbeRulesGrid.SelectedIndex;
            InputRule newInput = new InputRule();
            newInput.EventID = (int)ERuleInput.GasAction2;
            Device d = tvLoops.SelectedItem as Device;
            // for a device rules only one device can be selected at a time.
            if (d != null)
            {
                newInput.LoopNum = d.LoopNum;
                newInput.DeviceID = d.Address;
                newInput.Channel = d.Channel;
                newInput.DeviceCategory = d.IsModule;
                newInput.Address = d.PanelAddress;
                newInput.DeviceText = d.DeviceText;
                if (d.PanelAddress != FirePanel.CurrentPanel.Address)
                    newInput.IsLocal = false;
                else
                    newInput.IsLocal = true;

                string output = string.Empty;
                _ruleVM.UpdateInput(n, output, newInput);
                CbeRulesGrid.SelectedIndex = n;
            }
        }

        /// <summary>
        /// The delay type help command is enabled at all times.
        /// </summary>
        private void CommandBinding_CanExecute_DelayTypeHelpCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Opens the document reader as a non-modal window with Show, so the editor stays usable
        /// while it is open; each run opens a new window instead of reusing one.
        /// </summary>
        private void CommandBinding_Executed_DelayTypeHelpCmd(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentReaderWindow w = new DocumentReaderWindow();
            // ShowActivated brings the new window to the front and gives it focus when it opens.
            w.ShowActivated = true;
            w.ShowInTaskbar = true;
            w.Show();
        }
    }
}
