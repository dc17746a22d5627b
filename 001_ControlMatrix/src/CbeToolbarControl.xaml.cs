/*
 * Command handlers for the rule editor window turn ribbon and menu commands into input or output
 * rules on the selected row of the rules grid. Each Executed handler reads the grid's selected
 * index and builds an InputRule or OutputRule with fixed event, function or action codes. It
 * passes that rule and a description text to the shared _ruleVM through UpdateInput or
 * UpdateOutput, then sets the selection back to the same index. Some handlers first open a modal
 * dialog for a transfer flag or a time-of-day program and write the rule only when the dialog
 * returns true; flag outputs are also checked for recursion and reuse and refused with a warning.
 * The CanExecute handlers decide which commands are offered by asking _ruleVM about the selected
 * row, while FirePanel.CurrentPanel supplies the network type and address used for local flags and
 * cross-panel checks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using ControlMatrix.Model;
using ControlMatrix.ViewModels;

namespace ControlMatrix
{
    public partial class CauseAndEffectEditor : RibbonWindow
    {
        #region AddNewRuleCommands
        /// <summary>
        /// Writes a local input rule with event code 0 and function code 6 into the selected row.
        /// The row index is read before the update and written back after it, so the grid stays on
        /// the rule just edited.
        /// </summary>
        private void CommandBinding_Executed_TrueInput(object sender, ExecutedRoutedEventArgs e)
        {
            // The one index serves both as the target row for _ruleVM and as the row to reselect
            // afterwards; a value of -1, meaning no selection, is passed through unchanged.
            int currentRow = CbeRulesGrid.SelectedIndex;
            
            InputRule r = new InputRule();
            r.EventID = 0;
            r.FunctionID = 6;
            r.IsLocal = true;

            // The second argument is the text shown for the rule and the third is the rule itself;
            // the same order holds for every UpdateInput and UpdateOutput call below.
            _ruleVM.UpdateInput(currentRow, CeStrings.txtTrueInput, r);

            CbeRulesGrid.SelectedIndex = currentRow;
                    
        }

        /// <summary>
        /// Same pattern as the true input but with event code 2 and function code 7, and the rule
        /// turns non-local on a networked panel.
        /// </summary>
        private void CommandBinding_Executed_PanelFaultIn(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 2;
            r.FunctionID = 7;
            r.IsLocal = true;

            // Any network type other than 0 clears IsLocal; with network type 0 the rule stays
            // local as set just above.
            if (FirePanel.CurrentPanel.NetworkType != 0)
                r.IsLocal = false;

            _ruleVM.UpdateInput(currentRow, CeStrings.txtFault, r);

            CbeRulesGrid.SelectedIndex = currentRow;            
        }

        /// <summary>
        /// Differs from the panel fault handler only in function code 17; both pass the same fault
        /// description text.
        /// </summary>
        private void CommandBinding_Executed_VasFaultIn(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 2;
            r.FunctionID = 17;
            r.IsLocal = true;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                r.IsLocal = false;

            _ruleVM.UpdateInput(currentRow, CeStrings.txtFault, r);

            CbeRulesGrid.SelectedIndex = currentRow;
        }

        /// <summary>
        /// Event code 3 with function code 8; like the fault inputs, it becomes non-local when the
        /// panel's network type is not 0.
        /// </summary>
        private void CommandBinding_Executed_PanelDisablementIn(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 3;
            r.FunctionID = 8;
            r.IsLocal = true;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                r.IsLocal = false;

            _ruleVM.UpdateInput(currentRow, CeStrings.txtDisablement, r);

            CbeRulesGrid.SelectedIndex = currentRow;        
        }

        /// <summary>
        /// Also event code 3, here with function code 9, but unlike the disablement input it stays
        /// local whatever the network type.
        /// </summary>
        private void CommandBinding_Executed_PanelDisableAlarmsIn(object sender, ExecutedRoutedEventArgs e)        
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 3;
            r.FunctionID = 9;
            r.IsLocal = true;            

            _ruleVM.UpdateInput(currentRow, CeStrings.txtDisableAlarms, r);

            CbeRulesGrid.SelectedIndex = currentRow;    
        }

        /// <summary>
        /// Event code 3 with function code 10, always local, the same shape as the disable-alarms
        /// input.
        /// </summary>
        private void CommandBinding_Executed_InPanelDisableRemFire(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 3;
            r.FunctionID = 10;
            r.IsLocal = true; 

            _ruleVM.UpdateInput(currentRow, CeStrings.txtDisableRemFire, r);

            CbeRulesGrid.SelectedIndex = currentRow;   
        }

        /// <summary>
        /// This handler and the next five share event code 4 and differ only in function code, 11
        /// through 16; on a networked panel each one carries the current panel's address.
        /// </summary>
        private void CommandBinding_Executed_Input1(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 4;
            r.FunctionID = 11;

            // With network type 0 the address keeps the InputRule default; otherwise the current
            // panel's address is copied into the rule.
            if(FirePanel.CurrentPanel.NetworkType != 0)
                r.Address = FirePanel.CurrentPanel.Address;
            
            // The rule stays local even when the address is filled in; for these inputs only the
            // address depends on the network type.
            r.IsLocal = true;

            _ruleVM.UpdateInput(currentRow, CeStrings.txtInput1, r);

            CbeRulesGrid.SelectedIndex = currentRow;          
        }

        private void CommandBinding_Executed_Input2(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 4;
            r.FunctionID = 12;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                r.Address = FirePanel.CurrentPanel.Address;

            r.IsLocal = true;

            _ruleVM.UpdateInput(currentRow, CeStrings.txtInput2, r);

            CbeRulesGrid.SelectedIndex = currentRow;   
        }

        /// <summary>
        /// Same as the numbered inputs with function code 13, but an empty string is passed as the
        /// description instead of a resource text.
        /// </summary>
        private void CommandBinding_Executed_InputSk1Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 4;
            r.FunctionID = 13;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                r.Address = FirePanel.CurrentPanel.Address;

            r.IsLocal = true;

            _ruleVM.UpdateInput(currentRow,string.Empty, r);

            CbeRulesGrid.SelectedIndex = currentRow;               
        }

        /// <summary>
        /// Function code 14, otherwise identical to the previous handler, including the empty
        /// description.
        /// </summary>
        private void CommandBinding_Executed_InputSk2Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 4;
            r.FunctionID = 14;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                r.Address = FirePanel.CurrentPanel.Address;

            r.IsLocal = true;

            _ruleVM.UpdateInput(currentRow, string.Empty, r);

            CbeRulesGrid.SelectedIndex = currentRow;   
        }

        /// <summary>
        /// Function code 15, same construction and empty description.
        /// </summary>
        private void CommandBinding_Executed_InputSk3Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 4;
            r.FunctionID = 15;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                r.Address = FirePanel.CurrentPanel.Address;

            r.IsLocal = true;

            _ruleVM.UpdateInput(currentRow, string.Empty, r);

            CbeRulesGrid.SelectedIndex = currentRow;   
        }

        /// <summary>
        /// Function code 16, the last of the event code 4 inputs.
        /// </summary>
        private void CommandBinding_Executed_Inputsk4Cmd(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            InputRule r = new InputRule();
            r.EventID = 4;
            r.FunctionID = 16;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                r.Address = FirePanel.CurrentPanel.Address;

            r.IsLocal = true;

            _ruleVM.UpdateInput(currentRow, string.Empty, r);

            CbeRulesGrid.SelectedIndex = currentRow;   
        }

        /// <summary>
        /// Asks for a transfer flag in a modal dialog and builds the input only when the dialog
        /// returns true; cancelling leaves the row and its selection untouched.
        /// </summary>
        private void CommandBinding_Executed_InputFlag(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            // The first argument is false here, while the output flag handlers pass true; the
            // second argument 0 matches the one the plain output flag handler uses.
            TransferFlag flagDlg = new TransferFlag(false, 0);
            flagDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            flagDlg.ShowDialog();

            // DialogResult is a nullable bool, so comparing it with true treats both false and
            // null as a cancel.
            if (flagDlg.DialogResult == true)
            {
                InputRule r = new InputRule();
                r.EventID = 0;
                // No function code is set; the rule carries event code 0 plus the chosen flag
                // number.
                r.TransferFlag = flagDlg.Flag;

                if (FirePanel.CurrentPanel.NetworkType != 0)
                    r.Address = FirePanel.CurrentPanel.Address;

                r.IsLocal = true;

                _ruleVM.UpdateInput(currentRow ,string.Empty, r);

                CbeRulesGrid.SelectedIndex = currentRow;   
            }
        }

        #endregion      

        #region OutputDrop

        /// <summary>
        /// Enables the panel-function outputs only when the selected row passes
        /// IsNonFireActivation; a missing grid disables them outright.
        /// </summary>
        private void CommandBinding_CanExecute_OutputPanelFunctions(object sender, CanExecuteRoutedEventArgs e)
        {
            // Guards against the handler running while CbeRulesGrid is still null, so the selected
            // index below is never read from a null reference.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int currentRow = CbeRulesGrid.SelectedIndex;

            // With no selected row, CanExecute is not assigned and keeps its default of false, so
            // the command stays disabled.
            if (currentRow != -1)
            {
                e.CanExecute = _ruleVM.IsNonFireActivation(currentRow);
            }          
        }

        /// <summary>
        /// Output rules from here on all use action code 0 and differ by function code; this one
        /// uses 3.
        /// </summary>
        private void CommandBinding_Executed_OutputMuteBuzzer(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 3;

            _ruleVM.UpdateOutput(currentRow, CeStrings.txtMuteBuzzer, r);

            CbeRulesGrid.SelectedIndex = currentRow;

        }

        /// <summary>
        /// Function code 4, with no dialog or validation.
        /// </summary>
        private void CommandBinding_Executed_OutputSilenceAlarms(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 4;

            _ruleVM.UpdateOutput(currentRow, CeStrings.txtSilenceAlarms, r);

            CbeRulesGrid.SelectedIndex = currentRow;
        }


        /// <summary>
        /// Function code 5, built the same way.
        /// </summary>
        private void CommandBinding_Executed_OutputReset(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 5;

            _ruleVM.UpdateOutput(currentRow, CeStrings.txtReset, r);

            CbeRulesGrid.SelectedIndex = currentRow;        
        }

        /// <summary>
        /// Loads the time-of-day programs on first use and lets the user pick one in a modal
        /// dialog. If the dialog reports changes, timers are saved; then the output with function
        /// code 6 is written and the chosen program is attached to the row.
        /// </summary>
        private void CommandBinding_Executed_SetNightMode(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 6;

            // Only an empty list triggers a load, so programs already loaded are reused rather
            // than read again.
            if (FirePanel.CurrentPanel.TODPrograms.Count == 0)
                FirePanel.CurrentPanel.LoadTODPrograms(); 

            TimeOfDayDlg dlg = new TimeOfDayDlg();
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                // Timers are saved only when the dialog reports a change; the wait cursor covers
                // the save and is reset to the arrow afterwards.
                if(dlg.HasChanged)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    FirePanel.CurrentPanel.SaveTimers();
                    Mouse.OverrideCursor = Cursors.Arrow;
                }

                // UpdateOutput runs before UpdateToD, so the output is on the row before the
                // program id from the dialog is stored against that same row.
                _ruleVM.UpdateOutput(currentRow,"Set Night Mode", r);

                _ruleVM.UpdateToD(currentRow, dlg.ProgID);

                CbeRulesGrid.SelectedIndex = currentRow;
            }
            else
                CbeRulesGrid.SelectedIndex = currentRow;
        }

        /// <summary>
        /// Same time-of-day flow with function code 7; on cancel nothing is written and the
        /// selection is not reassigned.
        /// </summary>
        private void CommandBinding_Executed_SetDayMode(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 7;

            if (FirePanel.CurrentPanel.TODPrograms.Count == 0)
                FirePanel.CurrentPanel.LoadTODPrograms(); 

            TimeOfDayDlg dlg = new TimeOfDayDlg();
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.ShowDialog();
            
            if (dlg.DialogResult == true)
            {
                if(dlg.HasChanged)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    FirePanel.CurrentPanel.SaveTimers();
                    Mouse.OverrideCursor = Cursors.Arrow;
                }

                _ruleVM.UpdateOutput(currentRow, CeStrings.txtSetDayMode, r);
                _ruleVM.UpdateToD(currentRow, dlg.ProgID);
                CbeRulesGrid.SelectedIndex = currentRow;
            }
        }

        /// <summary>
        /// Same time-of-day flow with function code 15.
        /// </summary>
        private void CommandBinding_Executed_DayNightMode(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 15;

            if (FirePanel.CurrentPanel.TODPrograms.Count == 0)
                FirePanel.CurrentPanel.LoadTODPrograms(); 

            TimeOfDayDlg dlg = new TimeOfDayDlg();
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                if(dlg.HasChanged)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    FirePanel.CurrentPanel.SaveTimers();
                    Mouse.OverrideCursor = Cursors.Arrow;
                }

                _ruleVM.UpdateOutput(currentRow, CeStrings.txtSetDayMode, r);
                _ruleVM.UpdateToD(currentRow, dlg.ProgID);
                CbeRulesGrid.SelectedIndex = currentRow;
            }
        }

        /// <summary>
        /// Same time-of-day flow with function code 16.
        /// </summary>
        private void CommandBinding_Executed_ToggleDayNightToD(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 16;

            if (FirePanel.CurrentPanel.TODPrograms.Count == 0)
                FirePanel.CurrentPanel.LoadTODPrograms(); 

            TimeOfDayDlg dlg = new TimeOfDayDlg();
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                if(dlg.HasChanged)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    FirePanel.CurrentPanel.SaveTimers();
                    Mouse.OverrideCursor = Cursors.Arrow;
                }


                _ruleVM.UpdateOutput(currentRow, CeStrings.txtSetDayMode, r);
                _ruleVM.UpdateToD(currentRow, dlg.ProgID);
                CbeRulesGrid.SelectedIndex = currentRow;
            }
        }

        /// <summary>
        /// Function code 8, written directly with no dialog.
        /// </summary>
        private void CommandBinding_Executed_ExtendDelays(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 8;

            _ruleVM.UpdateOutput(currentRow, CeStrings.txtExtendDelay, r);

            CbeRulesGrid.SelectedIndex = currentRow;        
        }

        /// <summary>
        /// Function code 9, written directly.
        /// </summary>
        private void CommandBinding_Executed_EndDelays(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 9;

            _ruleVM.UpdateOutput(currentRow, CeStrings.txtEndDelay, r);

            CbeRulesGrid.SelectedIndex = currentRow;  
        }

        /// <summary>
        /// Function code 12; the description is given as a literal string.
        /// </summary>
        private void CommandBinding_Executed_ActivateFireOutput(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 12;

            _ruleVM.UpdateOutput(currentRow, "Activate Fire Output", r);

            CbeRulesGrid.SelectedIndex = currentRow;  
        }

        /// <summary>
        /// Function code 13, also with a literal description.
        /// </summary>
        private void CommandBinding_Executed_ActivateFireProtection(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 13;

            _ruleVM.UpdateOutput(currentRow, "Activate Fire Protection", r);

            CbeRulesGrid.SelectedIndex = currentRow;  
        }

        /// <summary>
        /// Function code 14, reusing the disable-alarms text from the input side.
        /// </summary>
        private void CommandBinding_Executed_OutputDisableAlarms(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            OutputRule r = new OutputRule();
            r.ActionCode = 0;
            r.FunctionID = 14;

            _ruleVM.UpdateOutput(currentRow, CeStrings.txtDisableAlarms, r);

            CbeRulesGrid.SelectedIndex = currentRow;  
        }

        /// <summary>
        /// Asks for an output transfer flag and refuses it if it is recursive for this row or
        /// already used as an output flag; otherwise it writes the flag with a description built
        /// from the flag number.
        /// </summary>
        private void CommandBinding_Executed_OutputFlag(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            // The true first argument marks output use, unlike the input flag handler; 0 is the
            // mode also mirrored by the gate handlers' 1, 2 and 3.
            TransferFlag flagDlg = new TransferFlag(true, 0);
            flagDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            flagDlg.ShowDialog();

            if (flagDlg.DialogResult == true)
            {
                OutputRule r = new OutputRule();
                r.ActionCode = 0;

                // The current panel's address is handed to the recursion check together with the
                // flag and the row.
                byte LocalAddress = FirePanel.CurrentPanel.Address;

                // Recursion is checked before reuse, so a flag that fails both shows only the
                // recursion warning. Either failure returns without changing the row or
                // reassigning the selection.
                if(_ruleVM.IsRecursiveIOFlag(flagDlg.Flag, false, currentRow, LocalAddress))
                {
                    string msg = CeStrings.msgRecursive + Environment.NewLine;
                    msg += CeStrings.msgSelectFlag;

                    string cap = CeStrings.msgInvalidCombination;
                    MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Warning); 

                    return;
                }

                // The false second argument separates this check from the logical gate handlers,
                // which pass true.
                if(_ruleVM.IsFlagAlreadyUsed(flagDlg.Flag, false, currentRow))
                {
                    string msg = string.Format(CeStrings.msgOutFlagInUse, flagDlg.Flag);
                    msg += CeStrings.msgSelectFlag;

                    string cap = CeStrings.msgInvalidCombination;
                    MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Warning); 

                    return;
                }

                r.TransferFlag = flagDlg.Flag;

                // The flag number fills the placeholder in the resource format string; for flag 5
                // the text shows 5 in that position.
                string Desc = string.Format(CeStrings.txtTransferFlagParam, r.TransferFlag);

                _ruleVM.UpdateOutput(currentRow, Desc, r);

                CbeRulesGrid.SelectedIndex = currentRow;  
            }
        }

        /// <summary>
        /// Same validation as the plain output flag, with the dialog opened in mode 1 and the rule
        /// marked LogicalExpression 1. The AND text is appended to the description after a space.
        /// </summary>
        private void CommandBinding_Executed_LogicalANDgate(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            TransferFlag flagDlg = new TransferFlag(true, 1);
            flagDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            flagDlg.ShowDialog();

            if (flagDlg.DialogResult == true)
            {
            OutputRule r = new OutputRule();
            r.ActionCode = 0;

            byte LocalAddress = FirePanel.CurrentPanel.Address;

            if(_ruleVM.IsRecursiveIOFlag(flagDlg.Flag, false, currentRow, LocalAddress))
            {
                string msg = CeStrings.msgRecursive + Environment.NewLine;
                msg += CeStrings.msgSelectFlag;

                string cap = CeStrings.msgInvalidCombination;
                MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Warning); 

                return;
            }

            if(_ruleVM.IsFlagAlreadyUsed(flagDlg.Flag, true, currentRow))
            {
                string msg = string.Format(CeStrings.msgOutFlagInUse, flagDlg.Flag);
                msg += CeStrings.msgSelectFlag;

                string cap = CeStrings.msgInvalidConfig;
                MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Warning); 

                return;
            }

            r.TransferFlag = flagDlg.Flag;
            // The value 1 matches the second argument given to the TransferFlag dialog for this
            // command.
            r.LogicalExpression = 1;
           

            string Desc = string.Format(CeStrings.txtTransferFlagParam,r.TransferFlag) + " " + CeStrings.txtAND;

            _ruleVM.UpdateOutput(currentRow, Desc, r);

            CbeRulesGrid.SelectedIndex = currentRow;  
            }
        }

        /// <summary>
        /// AND NOT variant: the dialog opens in mode 2, the rule gets LogicalExpression 2 and the
        /// description ends with the AND NOT text.
        /// </summary>
        private void CommandBinding_Executed_LogicalANDNOTgate(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            TransferFlag flagDlg = new TransferFlag(true, 2);
            flagDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            flagDlg.ShowDialog();

            if (flagDlg.DialogResult == true)
            {
                OutputRule r = new OutputRule();
                r.ActionCode = 0;

                byte LocalAddress = FirePanel.CurrentPanel.Address;

                if(_ruleVM.IsRecursiveIOFlag(flagDlg.Flag, false, currentRow, LocalAddress))
                {
                    string msg = CeStrings.msgRecursive + Environment.NewLine;
                    msg += CeStrings.msgSelectFlag;

                    string cap = CeStrings.msgInvalidConfig;
                    MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Warning); 

                    return;
                }

                if(_ruleVM.IsFlagAlreadyUsed(flagDlg.Flag, true, currentRow))
                {
                    string msg = string.Format(CeStrings.msgOutFlagInUse, flagDlg.Flag) + Environment.NewLine;
                    msg += CeStrings.msgSelectFlag;

                    string cap = CeStrings.msgInvalidConfig;
                    MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Warning); 

                    return;
                }

                r.TransferFlag = flagDlg.Flag;
                // Again the logical expression value equals the dialog mode passed above.
                r.LogicalExpression = 2;

                string Desc = string.Format(CeStrings.txtTransferFlagParam, r.TransferFlag) + " " + CeStrings.txtANDNOT;

                _ruleVM.UpdateOutput(currentRow, Desc, r);

                CbeRulesGrid.SelectedIndex = currentRow;  
            }
        }

        /// <summary>
        /// OR variant: the dialog opens in mode 3, the rule gets LogicalExpression 3 and the
        /// description ends with the OR text.
        /// </summary>
        private void CommandBinding_Executed_LogicalORgate(object sender, ExecutedRoutedEventArgs e)
        {
            int currentRow = CbeRulesGrid.SelectedIndex;

            TransferFlag flagDlg = new TransferFlag(true, 3);
            flagDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            flagDlg.ShowDialog();

            if (flagDlg.DialogResult == true)
            {
                OutputRule r = new OutputRule();
                r.ActionCode = 0;
                // The flag and expression are set before validation; the rule is discarded on
                // rejection, so setting them early does not reach the grid.
                r.TransferFlag = flagDlg.Flag;
                r.LogicalExpression = 3;

                byte LocalAddress = FirePanel.CurrentPanel.Address;

                if(_ruleVM.IsRecursiveIOFlag(flagDlg.Flag, true,currentRow, LocalAddress))
                {
                    string msg = CeStrings.msgRecursive + Environment.NewLine;
                    msg += CeStrings.msgSelectFlag;

                    string cap = CeStrings.msgInvalidConfig;
                    MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Warning); 

                    return;
                }

                if(_ruleVM.IsFlagAlreadyUsed(flagDlg.Flag, true, currentRow))
                {
                    string msg = string.Format(CeStrings.msgOutFlagInUse, flagDlg.Flag) + Environment.NewLine;
                    msg += CeStrings.msgSelectFlag;

                    string cap = CeStrings.msgInvalidConfig;
                    MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Warning); 

                    return;
                }

                
                string Desc = string.Format(CeStrings.txtTransferFlagParam, r.TransferFlag) + " " + CeStrings.txtOR;

                _ruleVM.UpdateOutput(currentRow, Desc, r);

                CbeRulesGrid.SelectedIndex = currentRow;  
            }
        }

        /// <summary>
        /// Enables the command for rows that are non-fire or true inputs, and otherwise falls back
        /// to allowing transfer flag inputs; either test passing is enough.
        /// </summary>
        private void CommandBinding_CanExecute_OutputDisablementsOrThermalAlarm(object sender, CanExecuteRoutedEventArgs e)
        {
            if(CbeRulesGrid == null)
            {
                e.CanExecute = false;
                    return;
            }

            int currentRow = CbeRulesGrid.SelectedIndex;

            if(currentRow != -1)
            {
                e.CanExecute = _ruleVM.IsNonfireOrTrueInput(currentRow);

                // The second query runs only when the first returns false, so IsXferFlagInput is
                // not consulted for rows that already qualify.
                if(!e.CanExecute) 
                {
                    e.CanExecute = _ruleVM.IsXferFlagInput(currentRow);
                }         
            }
        }

        /// <summary>
        /// Starts from IsValidInput and then vetoes the command if the selected cell or zone
        /// belongs to another panel. The vetoes can only turn true into false, never the reverse.
        /// </summary>
        private void CommandBinding_CanExecute_ActivateOutputCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if(CbeRulesGrid == null)
            {
                e.CanExecute = false;
                    return;
            }

            int currentRow = CbeRulesGrid.SelectedIndex;

            if(currentRow != -1)
            {
                e.CanExecute = _ruleVM.IsValidInput(currentRow);
               
                // A null selection skips the check. Example: a valid input with a selected cell on
                // panel address 2 while the current panel is address 1 gives CanExecute false.
                if (dtgCells.SelectedItem != null)
                {
                    Cell c = dtgCells.SelectedItem as Cell;

                    if(c.PanelAddress != FirePanel.CurrentPanel.Address)
                        e.CanExecute = false;
                }

                if (dtgZones.SelectedItem != null)
                {
                    Zone z = dtgZones.SelectedItem as Zone;

                    if(z.PanelAddress != FirePanel.CurrentPanel.Address)
                        e.CanExecute = false;
                }
          }              
        }

        /// <summary>
        /// Like the output command check, but the base test is IsValidInputWithNonLatchCondition,
        /// and only the zone selection is compared with the current panel.
        /// </summary>
        private void CommandBinding_CanExecute_ActivateZoneOutputCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if(CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int currentRow = CbeRulesGrid.SelectedIndex;

            if(currentRow != -1)
            {
                e.CanExecute = _ruleVM.IsValidInputWithNonLatchCondition(currentRow);

                if (dtgZones.SelectedItem != null)
                {
                    Zone z = dtgZones.SelectedItem as Zone;

                    if(z.PanelAddress != FirePanel.CurrentPanel.Address)
                        e.CanExecute = false;
                }
            }              
        }

        /// <summary>
        /// Output flags are offered for any selected row whose input passes IsNotRSWInput.
        /// </summary>
        private void CommandBinding_CanExecute_OutputFlag(object sender, CanExecuteRoutedEventArgs e)
        {
            if(CbeRulesGrid == null)
            {
                e.CanExecute = false;
                    return;
            }

            int currentRow = CbeRulesGrid.SelectedIndex;

            if(currentRow != -1)
            {
                e.CanExecute = _ruleVM.IsNotRSWInput(currentRow);
            }          
        }

        /// <summary>
        /// Logical gate outputs are allowed for non-fire or true inputs, falling back to
        /// IsOtherAlarmOrTransfer when that test fails.
        /// </summary>
        private void CommandBinding_CanExecute_LogicalExp(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int currentRow = CbeRulesGrid.SelectedIndex;

            if (currentRow != -1)
            {
                e.CanExecute = _ruleVM.IsNonfireOrTrueInput(currentRow);

                if (!e.CanExecute)
                {
                    e.CanExecute = _ruleVM.IsOtherAlarmOrTransfer(currentRow);
                }
            }
        }         

        #endregion

        /// <summary>
        /// Besides setting CanExecute, this handler sets the enabled state of cmbActivateCC
        /// directly and disables it when no row is selected.
        /// </summary>
        private void cmbActivateCC_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int currentRow = CbeRulesGrid.SelectedIndex;

            if (currentRow != -1)
            {
                e.CanExecute = _ruleVM.IsValidInput(currentRow);
                cmbActivateCC.IsEnabled = e.CanExecute;
            }
            else
            {
                cmbActivateCC.IsEnabled = false;
            }
        }        

        #region Region: RibbonGalleryAction

        /// <summary>
        /// Turns a gallery selection into an activate output. The selected value's text picks the
        /// function code, and the choices containing 3 or 4 first require IsVdSCardPresent to
        /// return true.
        /// </summary>
        private void RibbonGallery_SelectionChanged_ActivateCC(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            RibbonGallery component = sender as RibbonGallery;

            if (component != null)
            {
                //HighlightedItem  is null ifClick on selection has not been made...Prevents double execution
                if (component.HighlightedItem != null)
                {
                    // The selected value is handled as text; both the card check and the function
                    // code depend on which digits it contains.
                    string activateItem = component.SelectedValue.ToString();

                    // A value containing 3 or 4 is refused with a message, before any rule is
                    // built, when IsVdSCardPresent returns false.
                    if(activateItem.Contains("3") || activateItem.Contains("4"))
                    {
                        bool vasDRUP = _ruleVM.IsVdSCardPresent();

                        if (!vasDRUP)
                        {
                            MessageBox.Show(CeStrings.msgVdSCardUnconfigured);
                            return;
                        }
                    }

                    // The description is the activate prefix, a space, then the selected text; the
                    // function code below is taken from this combined string.
                    string desc = CeStrings.txtActivate +  " ";
                    desc += activateItem;

                    int currentRow = CbeRulesGrid.SelectedIndex;
             
                    OutputRule r = new OutputRule();
                    r.ActionCode = 0;

                    // The first matching digit wins, checked in the order 1, 2, 3, 4. Text
                    // containing "3" but not "1" or "2" gives function 10, while text containing
                    // both "1" and "3" gives 1; if none matches, FunctionID keeps its OutputRule
                    // default.
                    if (desc.Contains("1"))
                        r.FunctionID = 1;
                    else if (desc.Contains("2"))
                        r.FunctionID = 2;
                    else if (desc.Contains("3"))
                        r.FunctionID = 10;
                    else if (desc.Contains("4"))
                        r.FunctionID = 11;

                    _ruleVM.UpdateOutput(currentRow, desc, r);

                    CbeRulesGrid.SelectedIndex = currentRow;                    

                }
            }
        }        

        private void cmbDisableCC_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        } 

        #endregion        
    }
}
