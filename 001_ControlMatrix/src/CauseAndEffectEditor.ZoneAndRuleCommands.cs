/*
 * Turns the current selection in the cell, zone and VOP grids into a cause (InputRule) or an
 * effect (OutputRule) for the rule row selected in CbeRulesGrid. The same class also handles
 * deleting, copying, cutting and pasting rule rows, opening help files and enabling print. Each
 * rule handler fills in an event or action code and a start number taken from SelectedItem. It
 * adds an Offset spanning to the last entry in SelectedItems, then hands the rule to
 * _ruleVM.UpdateInput or UpdateOutput with the selected row index. A span above 31 is refused with
 * a message and leaves the rule unchanged. FirePanel.CurrentPanel.NetworkZones decides whether
 * local or network zone numbers are written, and the CanExecute handlers gate commands on
 * selection size, zone panel and row selection, while copy and cut fill _ruleVM.CopyRules, which
 * paste consumes and clears.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using ControlMatrix.Model;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;

using DataAccessLayer;
using System.Data.SqlClient;
using ControlMatrix.ViewModels;
using System.Windows.Controls.Ribbon;

namespace ControlMatrix
{
    /// <summary>
    /// Interaction logic for CauseAndEffectEditor.xaml
    /// </summary>
    public partial class CauseAndEffectEditor : RibbonWindow
    {
        #region Events
        
        /// <summary>
        /// Makes the selected rule's cause a technical alarm on one cell or a run of cells. The
        /// first selected cell (SelectedItem) gives the start CellID and the last entry of
        /// SelectedItems gives the end; with a single cell both are the same item, so Offset is 0.
        /// </summary>
        private void CommandBinding_Executed_TechAlarmCellCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Cell selectedCell = dtgCells.SelectedItem as Cell;
            Cell rangeCell = null;
            // Walks the whole selection only to keep its last entry as the end of the range.
            foreach (Object obj in dtgCells.SelectedItems)
            {
                rangeCell = obj as Cell;
            }
            // SelectedIndex is -1 when no rule row is selected; the value is passed to the view
            // model as it is.
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();
            ir.EventID = EventType.TechnicalAlarm;
            ir.MatchZone = true;
            // The cell keeps its own panel address; IsLocal is true only when that address equals
            // the panel being edited.
            ir.Address = selectedCell.PanelAddress;
            if (selectedCell.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;
            ir.CellID = selectedCell.CellNumber;
            if (rangeCell != null)
            {
                // Offset counts the cells after the start, e.g. cells 4 to 10 give 6. A negative
                // difference wraps under the byte cast in an unchecked context (cells 10 to 4 give
                // 250), so it also fails the 31 test below.
                ir.Offset = (byte)(rangeCell.CellNumber - selectedCell.CellNumber);
                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    // The range is refused before the view model is called, so the rule keeps its
                    // previous cause; the message shows the start and end cell numbers.
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.CellID, rangeCell.CellNumber));
                    return;
                }
            }

            // An empty string is passed to UpdateInput as the previous input.
            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
            // Re-applies the row index read before the update so the same rule row stays selected.
            this.CbeRulesGrid.SelectedIndex = ruleNumber;
        }
        /// <summary>
        /// Effect counterpart of the cell technical alarm handler: writes an OutputRule that
        /// activates a cell or a cell range in the selected rule. It returns early when no cell is
        /// selected and records no panel address or IsLocal.
        /// </summary>
        private void CommandBinding_Executed_ActivateCellCmd(object sender, ExecutedRoutedEventArgs e)
        {
            if (dtgCells.SelectedItem == null)
                return;
            Cell selectedCell = dtgCells.SelectedItem as Cell;
            Cell rangeCell = null;
            foreach (Object obj in dtgCells.SelectedItems)
            {
                rangeCell = obj as Cell;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            OutputRule or = new OutputRule();
            or.ActionCode = VariableOutput.Activate;
            // SpecificZone is set here too, with the target carried in CellID rather than ZoneID.
            or.SpecificZone = true;
            or.CellID = selectedCell.CellNumber;
            if (rangeCell != null)
            {
                // Same span rule as for inputs: an Offset of 0 to 31 covers up to 32 consecutive
                // cells starting at CellID.
                or.Offset = (byte)(rangeCell.CellNumber - selectedCell.CellNumber);

                // check zone range <= 31
                if (or.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, or.CellID, rangeCell.CellNumber));
                    return;
                }
            }
            string oldOutput = string.Empty;

            // UpdateOutput receives the row index, an empty previous output and the new rule,
            // after which the row index is selected again.
            _ruleVM.UpdateOutput(ruleNumber, oldOutput, or);
            this.CbeRulesGrid.SelectedIndex = ruleNumber;
        }
        
        /// <summary>
        /// Enables the zone cause commands for 1 to 32 selected zones, the count a 0 to 31 Offset
        /// can span when the zones are consecutive. CanExecute is only set to true here, so any
        /// other count leaves the command at its disabled default.
        /// </summary>
        private void CommandBinding_CanExecute_ZoneInputCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (dtgZones.SelectedItems.Count > 0 && dtgZones.SelectedItems.Count < 33)
                e.CanExecute = true;
        }
        /// <summary>
        /// Makes the selected rule's cause an Alarm event on a zone or a run of zones. The zone
        /// cause handlers that follow repeat these steps and differ only in EventID, except the
        /// thermal one, which also sets DeviceSubType.
        /// </summary>
        private void CommandBinding_Executed_ZoneInAlarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();
            ir.EventID = EventType.Alarm;
            ir.MatchZone = true;
            // Address and IsLocal set here stand only when network zones are off; the network
            // branch below overwrites both.
            ir.Address = selectedZone.PanelAddress;
            if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;

            // With network zones on, the rule matches on the zone's network-wide number, so the
            // address is cleared to 0 and IsLocal is false whichever panel the zone belongs to.
            if (FirePanel.CurrentPanel.NetworkZones)
            {
                ir.ZoneID = selectedZone.NetworkZone;
                ir.Address = 0;
                ir.IsLocal = false;
            }
            else
            {
                ir.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                // The Offset is taken in the same numbering as ZoneID, e.g. network zones 20 to 27
                // give 7 regardless of the zones' local numbers.
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    ir.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    ir.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    // Spans over 31 zones, and through the byte wrap any end zone numbered below
                    // the start, stop here before UpdateInput, so the rule's cause is left as it
                    // was.
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }

            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
        }
        /// <summary>
        /// Same zone-range steps as the Alarm handler, writing a PreAlarm cause.
        /// </summary>
        private void CommandBinding_Executed_ZoneInPreAlarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();
            ir.EventID = EventType.PreAlarm;
            ir.MatchZone = true;
            ir.Address = selectedZone.PanelAddress;
            if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;

            if (FirePanel.CurrentPanel.NetworkZones)
            {
                ir.ZoneID = selectedZone.NetworkZone;
                ir.Address = 0;
                ir.IsLocal = false;
            }
            else
            {
                ir.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    ir.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    ir.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }

            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
        }
        /// <summary>
        /// Same zone-range steps, writing a NonFireActivation cause.
        /// </summary>
        private void CommandBinding_Executed_ZoneInNonFireActivationCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();
            ir.EventID = EventType.NonFireActivation;
            ir.MatchZone = true;
            ir.Address = selectedZone.PanelAddress;
            if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;

            if (FirePanel.CurrentPanel.NetworkZones)
            {
                ir.ZoneID = selectedZone.NetworkZone;
                ir.Address = 0;
                ir.IsLocal = false;
            }
            else
            {
                ir.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    ir.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    ir.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }

            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
        }
        /// <summary>
        /// Same zone-range steps, writing a ThermalAlarm cause and also narrowing the match to
        /// thermal sensors through DeviceSubType.
        /// </summary>
        private void CommandBinding_Executed_ZoneInThermalAlarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();
            ir.EventID = EventType.ThermalAlarm;
            ir.MatchZone = true;
            ir.Address = selectedZone.PanelAddress;
            if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;
            // DeviceSubType is set before the network branch, which does not touch it, so it
            // applies in both zone numberings.
            ir.DeviceSubType = ByteCode.ThermalSensor;

            if (FirePanel.CurrentPanel.NetworkZones)
            {
                ir.ZoneID = selectedZone.NetworkZone;
                ir.Address = 0;
                ir.IsLocal = false;
            }
            else
            {
                ir.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    ir.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    ir.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }

            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
        }
        /// <summary>
        /// Same zone-range steps, writing a TechnicalAlarm cause for zones rather than cells.
        /// </summary>
        private void CommandBinding_Executed_ZoneInTechAlarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();
            ir.EventID = EventType.TechnicalAlarm;
            ir.MatchZone = true;
            ir.Address = selectedZone.PanelAddress;
            if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;

            if (FirePanel.CurrentPanel.NetworkZones)
            {
                ir.ZoneID = selectedZone.NetworkZone;
                ir.Address = 0;
                ir.IsLocal = false;
            }
            else
            {
                ir.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    ir.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    ir.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }
                

                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }

            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
        }
        /// <summary>
        /// Same zone-range steps, writing a NonLatchFireAlarm cause.
        /// </summary>
        private void CommandBinding_Executed_ZoneInNonLatchFireAlarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();   
            ir.EventID = EventType.NonLatchFireAlarm;
            ir.MatchZone = true;
            ir.Address = selectedZone.PanelAddress;
            if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;

            if (FirePanel.CurrentPanel.NetworkZones)
            {
                ir.ZoneID = selectedZone.NetworkZone;
                ir.Address = 0;
                ir.IsLocal = false;
            }
            else
            {
                ir.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    ir.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    ir.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }

            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
        }
        /// <summary>
        /// Same zone-range steps, writing a Fault cause.
        /// </summary>
        private void CommandBinding_Executed_ZoneInFaultCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();
            ir.EventID = EventType.Fault;
            ir.MatchZone = true;
            ir.Address = selectedZone.PanelAddress;
            if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;

            if (FirePanel.CurrentPanel.NetworkZones)
            {
                ir.ZoneID = selectedZone.NetworkZone;
                ir.Address = 0;
                ir.IsLocal = false;
            }
            else
            {
                ir.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    ir.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    ir.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }

            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
        }
        /// <summary>
        /// Same zone-range steps, writing a Disablement cause.
        /// </summary>
        private void CommandBinding_Executed_zoneInDisablementCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();
            ir.EventID = EventType.Disablement;
            ir.MatchZone = true;
            ir.Address = selectedZone.PanelAddress;
            if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;

            if (FirePanel.CurrentPanel.NetworkZones)
            {
                ir.ZoneID = selectedZone.NetworkZone;
                ir.Address = 0;
                ir.IsLocal = false;
            }
            else
            {
                ir.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    ir.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    ir.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }

            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
        }
        /// <summary>
        /// Same zone-range steps, writing a FirstAlarm cause.
        /// </summary>
        private void CommandBinding_Executed_ZoneInFirstAlarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }

            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            InputRule ir = new InputRule();
            ir.EventID = EventType.FirstAlarm;
            ir.MatchZone = true;
            ir.Address = selectedZone.PanelAddress;
            if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                ir.IsLocal = true;
            else
                ir.IsLocal = false;

            if (FirePanel.CurrentPanel.NetworkZones)
            {
                ir.ZoneID = selectedZone.NetworkZone;
                ir.Address = 0;
                ir.IsLocal = false;
            }
            else
            {
                ir.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    ir.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    ir.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (ir.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, ir.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }

            string oldInput = string.Empty;

            _ruleVM.UpdateInput(ruleNumber, oldInput, ir);
        }

        /// <summary>
        /// Output zone commands need 1 to 32 selected zones, and the first selected zone must
        /// belong to the panel being edited; a first zone from another panel leaves the command
        /// disabled.
        /// </summary>
        private void CommandBinding_CanExecute_OutputZoneCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (dtgZones.SelectedItems.Count > 0 && dtgZones.SelectedItems.Count < 33)
            {
                Zone selectedZone = dtgZones.SelectedItem as Zone;
                if (selectedZone.PanelAddress == FirePanel.CurrentPanel.Address)
                    e.CanExecute = true;
            }
        }
        /// <summary>
        /// Writes an OutputRule that activates a zone or zone range. No address is stored in the
        /// rule; the CanExecute check above is what ties the first target zone to the current
        /// panel.
        /// </summary>
        private void CommandBinding_Executed_ActivateOutputZone(object sender, ExecutedRoutedEventArgs e)
        {
            if (dtgZones.SelectedItem == null)
                return;

            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }

            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            OutputRule or = new OutputRule();
            or.ActionCode = VariableOutput.Activate;
            or.SpecificZone = true;
            // Network mode writes the network zone number, otherwise the panel's own zone number;
            // unlike the input handlers there is no address or IsLocal to set.
            if (FirePanel.CurrentPanel.NetworkZones)
            {
                or.ZoneID = selectedZone.NetworkZone;

            }
            else
            {
                or.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    or.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    // Offset uses the same numbering as ZoneID, e.g. local zones 3 to 9 give 6.
                    or.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (or.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, or.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }
            string oldOutput = string.Empty;

            _ruleVM.UpdateOutput(ruleNumber, oldOutput, or);
            this.CbeRulesGrid.SelectedIndex = ruleNumber;
        }
        /// <summary>
        /// Same steps as the zone activate handler, writing a Disable action for the zone or zone
        /// range.
        /// </summary>
        private void CommandBinding_Executed_DisableOutputZone(object sender, ExecutedRoutedEventArgs e)
        {
            if (dtgZones.SelectedItem == null)
                return;

            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }

            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            OutputRule or = new OutputRule();
            or.ActionCode = VariableOutput.Disable;
            or.SpecificZone = true;
            if (FirePanel.CurrentPanel.NetworkZones)
            {
                or.ZoneID = selectedZone.NetworkZone;

            }
            else
            {
                or.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    or.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);

                }
                else
                {
                    or.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (or.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, or.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }
            string oldOutput = string.Empty;

            _ruleVM.UpdateOutput(ruleNumber, oldOutput, or);
            this.CbeRulesGrid.SelectedIndex = ruleNumber;
        }
        /// <summary>
        /// Same steps as the zone activate handler, writing a ThermalOnly action for the zone or
        /// zone range.
        /// </summary>
        private void CommandBinding_Executed_ThermalOnlyOutputZone(object sender, ExecutedRoutedEventArgs e)
        {
            if (dtgZones.SelectedItem == null)
                return;

            Zone selectedZone = dtgZones.SelectedItem as Zone;
            Zone rangeZone = null;
            foreach (Object obj in dtgZones.SelectedItems)
            {
                rangeZone = obj as Zone;
            }

            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            OutputRule or = new OutputRule();
            or.ActionCode = VariableOutput.ThermalOnly;
            or.SpecificZone = true;
            if (FirePanel.CurrentPanel.NetworkZones)
            {
                or.ZoneID = selectedZone.NetworkZone;

            }
            else
            {
                or.ZoneID = selectedZone.ZoneNumber;
            }

            if (rangeZone != null)
            {
                if (FirePanel.CurrentPanel.NetworkZones)
                {
                    or.Offset = (byte)(rangeZone.NetworkZone - selectedZone.NetworkZone);
                    
                }
                else
                {
                    or.Offset = (byte)(rangeZone.ZoneNumber - selectedZone.ZoneNumber);
                }

                // check zone range <= 31
                if (or.Offset > 31)
                {
                    System.Windows.MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, or.ZoneID, rangeZone.ZoneNumber));
                    return;
                }
            }
            string oldOutput = string.Empty;

            _ruleVM.UpdateOutput(ruleNumber, oldOutput, or);
            this.CbeRulesGrid.SelectedIndex = ruleNumber;
        }

        /// <summary>
        /// Enables VOP commands only when the rules grid exists, a rule row is selected and a VOP
        /// is selected. The null test covers calls made while CbeRulesGrid is not yet assigned;
        /// returning when no row is selected leaves CanExecute at its false default.
        /// </summary>
        private void CommandBinding_CanExecute_VopCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;
            if (ruleNumber == -1)
                return;
            if (dtgVops.SelectedItem != null)
                e.CanExecute = true;
        }
        /// <summary>
        /// Sets the selected rule's effect to activate one VOP, identified only by VopID, with no
        /// zone, cell or Offset. It depends on the VOP CanExecute check for a selected VOP and rule
        /// row.
        /// </summary>
        private void CommandBinding_Executed_ActivateVopCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Vop selectedVop = dtgVops.SelectedItem as Vop;
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;
                       
            OutputRule or = new OutputRule();
            or.ActionCode = VariableOutput.Activate;
            or.VopID = selectedVop.VopID;    

            string oldOutput = string.Empty;

            _ruleVM.UpdateOutput(ruleNumber, oldOutput, or);
            this.CbeRulesGrid.SelectedIndex = ruleNumber;
        }
        /// <summary>
        /// Same as the VOP activate handler but writes a Disable action.
        /// </summary>
        private void CommandBinding_Executed_DisableVopCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Vop selectedVop = dtgVops.SelectedItem as Vop;
            int ruleNumber = this.CbeRulesGrid.SelectedIndex;

            OutputRule or = new OutputRule();
            or.ActionCode = VariableOutput.Disable;
            or.VopID = selectedVop.VopID;

            string oldOutput = string.Empty;

            _ruleVM.UpdateOutput(ruleNumber, oldOutput, or);
            this.CbeRulesGrid.SelectedIndex = ruleNumber;
        }

        /// <summary>
        /// Deletes the selected rule rows, renumbers the rest, then restores the selection and
        /// focus at the row index that was selected before deleting.
        /// </summary>
        private void CommandBinding_Executed_DeleteRuleCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int nCount = CbeRulesGrid.SelectedItems.Count;
            int nRow = CbeRulesGrid.SelectedIndex;

            // The loop runs once per selected row but reads SelectedItem afresh each pass, so it
            // depends on each Delete moving the grid's selection on to a remaining selected rule;
            // ReNumberRules runs after every single delete.
            for (int i = 1; i <= nCount; i++)
            {
                CbeRule rule = CbeRulesGrid.SelectedItem as CbeRule;
                if (rule != null)
                {
                    _ruleVM.Delete(rule.RuleID);
                    _ruleVM.ReNumberRules();
                }    
            }
            // UpdateRule runs once, after all deletions.
            _ruleVM.UpdateRule();

            CbeRulesGrid.Focus();
            // nRow is the grid's SelectedIndex from before deletion; -1 means nothing was
            // selected, and then the first row is selected instead.
            if (nRow != -1)
            {
                CbeRulesGrid.SelectedIndex = nRow;
                CbeRulesGrid.Focusable = true;
                CbeRulesGrid.SelectedItem = CbeRulesGrid.Items[nRow];
                // Scrolling the row into view first lets ContainerFromItem return its DataGridRow,
                // since rows that have not been generated give null.
                CbeRulesGrid.ScrollIntoView(CbeRulesGrid.Items[nRow]);
                DataGridRow dtgRow = CbeRulesGrid.ItemContainerGenerator.ContainerFromItem(CbeRulesGrid.Items[nRow]) as DataGridRow;
                // Makes the row its own focus scope and its logically focused element, so focus
                // lands on the reselected row.
                FocusManager.SetIsFocusScope(dtgRow, true);
                FocusManager.SetFocusedElement(dtgRow, dtgRow);
            }
            else
            {
                CbeRulesGrid.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Fills the paste buffer _ruleVM.CopyRules with new CbeRule objects built from each
        /// selected row's RuleID, Cause, Delay, ToD, Effect and Comments, with Input and Output
        /// filled through their Copy methods. The grid rows themselves are left unchanged.
        /// </summary>
        private void CommandBinding_Executed_CopyRuleCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int nCount = CbeRulesGrid.SelectedItems.Count;

            // Clearing first means each copy replaces, rather than adds to, the previously
            // buffered rules.
            _ruleVM.CopyRules.Clear();

            foreach (Object item in CbeRulesGrid.SelectedItems)
            {
                CbeRule cbeRule = item as CbeRule;
                CbeRule newCbeRule = new CbeRule(cbeRule.RuleID, cbeRule.Cause, cbeRule.Delay, cbeRule.ToD, cbeRule.Effect, cbeRule.Comments);
                newCbeRule.Input.Copy(cbeRule.Input);
                newCbeRule.Output.Copy(cbeRule.Output);
                _ruleVM.CopyRules.Add(newCbeRule);
            }
        }
        /// <summary>
        /// Inserts the buffered rules through PasteRules at the selected row index, then empties
        /// the buffer, so a copy or cut can be pasted once; paste stays disabled until the next
        /// copy or cut.
        /// </summary>
        private void CommandBinding_Executed_PasteRuleCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int nRow = CbeRulesGrid.SelectedIndex;
            
            _ruleVM.PasteRules(nRow);
            _ruleVM.CopyRules.Clear();

            CbeRulesGrid.SelectedIndex = nRow;
        }
        /// <summary>
        /// Paste needs a selected rule row and at least one buffered rule; a missing grid disables
        /// it outright.
        /// </summary>
        private void CommandBinding_CanExecute_PasteRuleCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }
            if (CbeRulesGrid.SelectedIndex != -1)
            {
                if (_ruleVM.CopyRules.Count != 0)
                    e.CanExecute = true;
            }
        }
        /// <summary>
        /// Buffers the selected rules the same way as copy, then deletes them. Unlike delete,
        /// ReNumberRules runs once after all deletions and the selection is not restored
        /// afterwards.
        /// </summary>
        private void CommandBinding_Executed_CutRuleCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int nCount = CbeRulesGrid.SelectedItems.Count;

            _ruleVM.CopyRules.Clear();

            foreach (Object item in CbeRulesGrid.SelectedItems)
            {
                CbeRule cbeRule = item as CbeRule;
                CbeRule newCbeRule = new CbeRule(cbeRule.RuleID, cbeRule.Cause, cbeRule.Delay, cbeRule.ToD, cbeRule.Effect, cbeRule.Comments);
                newCbeRule.Input.Copy(cbeRule.Input);
                newCbeRule.Output.Copy(cbeRule.Output);
                _ruleVM.CopyRules.Add(newCbeRule);
            }

            // One delete per originally selected row, each taking whatever rule the grid has
            // selected at that moment.
            for (int i = 1; i <= nCount; i++)
            {
                CbeRule cbeRule = CbeRulesGrid.SelectedItem as CbeRule;
                _ruleVM.Delete(cbeRule.RuleID);
            }
            _ruleVM.ReNumberRules();
            _ruleVM.UpdateRule();
        }

        /// <summary>
        /// Opens Help\CE_Editor Help.pdf from the folder holding the running assembly by starting a
        /// process with the file path as its target; when the file is absent the click does
        /// nothing.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            string filePath = Assembly.GetExecutingAssembly().Location ;
            string parentPath = System.IO.Path.GetDirectoryName(filePath);
            string fileHelp = parentPath + "\\Help\\CE_Editor Help.pdf";
            if (File.Exists(fileHelp))
            {
                Process p = new Process();
                p.StartInfo = new System.Diagnostics.ProcessStartInfo(fileHelp);
                p.Start();
            }
        }

        /// <summary>
        /// The Help command is enabled only while help.pdf exists beside the assembly, which is a
        /// different file from the one the help button opens.
        /// </summary>
        private void CommandBinding_CanExecute_Help(object sender, CanExecuteRoutedEventArgs e)
        {
            string filePath = Assembly.GetExecutingAssembly().Location;
            string parentPath = System.IO.Path.GetDirectoryName(filePath);
            string fileHelp = parentPath + "\\help.pdf";
            if (File.Exists(fileHelp))
                e.CanExecute = true;
        }

        /// <summary>
        /// Starts help.pdf without checking for it again, relying on the CanExecute check just
        /// above having enabled the command.
        /// </summary>
        private void CommandBinding_Executed_Help(object sender, ExecutedRoutedEventArgs e)
        {
            string filePath = Assembly.GetExecutingAssembly().Location;
            string parentPath = System.IO.Path.GetDirectoryName(filePath);
            string fileHelp = parentPath + "\\help.pdf";

            Process p = new Process();
            p.StartInfo = new System.Diagnostics.ProcessStartInfo(fileHelp);
            p.Start();
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Print is enabled once at least one rule has a non-empty Cause. With no view model yet
        /// the count stays 0, and the command stays disabled.
        /// </summary>
        private void CommandBinding_CanExecute_Print(object sender, CanExecuteRoutedEventArgs e)
        {
            int count = 0;
            if (_ruleVM != null)
            {
                foreach (CbeRule rule in _ruleVM._CbeRules)
                {
                    if (!string.IsNullOrEmpty(rule.Cause))
                        count++;
                }
            }
            if (count != 0)
            {
                e.CanExecute = true;
            }
        }
        #endregion

    }
}
