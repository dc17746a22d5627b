/*
 * Localizes the editor window, connects it to its view models and handles its rule-editing
 * commands. LoadCeStrings copies text from CeStrings into ribbon tabs, groups, buttons, gallery
 * items, context menus and grid headers. LoadDataAndSetTitle takes the VOP, rule, cell, zone and
 * loop view models from the DataContexts of their controls, gives them the current panel's ID and
 * address, and loads them. The tree-selection handler sets capability flags from the selected
 * device, channel or other node. The command handlers read CbeRulesGrid.SelectedIndex and pass
 * that row to _ruleVM, so they depend on _ruleVM having been assigned by LoadDataAndSetTitle.
 */
using System;     
using System.Windows;
using System.Windows.Input;

using ControlMatrix.Model;
using ControlMatrix.ViewModels;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace ControlMatrix
{
    /// <summary>
    /// Interaction logic for CauseAndEffectEditor.xaml
    /// </summary>
    public partial class CauseAndEffectEditor : RibbonWindow
    {
        /// <summary>
        /// Only assigns display text; it reads no model data and changes no state, so calling it
        /// again just writes the same strings back. Several resources are reused for more than one
        /// control, such as txtSilenceAlarms for the Silence input and the Silencsounders output,
        /// and txtTransferFlag for both InputFlag and OutputFlag.
        /// </summary>
        private void LoadCeStrings()
        {
            // The same txtCeTitle string is reused as the caption of the save prompt in
            // Window_Closing.
            Title = CeStrings.txtCeTitle;
            
            //panel details sp1
            rbtHomeTab.Header = CeStrings.txtPanelInfo;
            grpPanel.Header = CeStrings.grpPanel;
            btnStanAlone.Label = CeStrings.txtStanAlone;
            btnNetworkPanel.Label = CeStrings.txtNtwPanel;
            txtPanelName.Label = CeStrings.txtPanelName;
          
            //input panel sp2
            rbtInputPanelTab.Header = CeStrings.rbtInputPanelTab;
            //misc inputs gp2
            rbgMiscInput.Header = CeStrings.rbgMiscInput;
            Evac.Label = CeStrings.txtEvac;
            ResetPanel.Label = CeStrings.txtReset;
            Silence.Label = CeStrings.txtSilenceAlarms;
            WalkTest.Label = CeStrings.txtWalkTest;
            UEReturn.Label = CeStrings.txtUEReturn;
            TrueInput.Label = CeStrings.txtTrueInput;
            InputFlag.Label = CeStrings.txtTransferFlag;
            //faults gp3
            rgbFaultInput.Header = CeStrings.rgbtFaultInput;
            Fault.Label = CeStrings.txtPanelFault;
            VasFault.Label = CeStrings.txtVasFault;
            //disablements gp4
            rbgDisablementInput.Header = CeStrings.rbgDisablementInput;
            DisableAlarms.Label = CeStrings.txtDisableAlarms;
            DisableRemFire.Label = CeStrings.txtDisableRemFire;
            Disablement.Label = CeStrings.txtGeneralDisablement;
            //function keys gp5
            rgbSoftKeysInput.Header = CeStrings.txtSoftKeyInputs;
            Sk1.Label = CeStrings.txtFuncKey1;
            Sk2.Label = CeStrings.txtFuncKey2;
            Sk3.Label = CeStrings.txtFuncKey3;
            Sk4.Label = CeStrings.txtFuncKey4;
            //nonfire panel gp6
            rgbNonfirePanelInput.Header = CeStrings.rgbNonfirePanelInput;
            Input1.Label = CeStrings.txtInput1;
            Input2.Label = CeStrings.txtInput2;
            //network info gp7
            rgrNetworkInfo.Header = CeStrings.rgrNetworkInfo;
            rbtnInputPanel.Label = CeStrings.txtSelectPanel;
            rbtnAnyInputPanel.Label = CeStrings.txtAnyPanel;
            rbtnInputLocalPanel.Label = CeStrings.txtLocalPanel;

            //inputs: any zone sp3
            rbtInputAnyZoneTab.Header = CeStrings.rbtInputAnyZoneTab;
            rgbEventTypes.Header = CeStrings.rgbEventTypes;
            AlarmAnyZ.Label = CeStrings.txtAlarm;
            AlarmAnyZ.ToolTip = CeStrings.txtAlarmAnyZ;
            PreAlarmAnyZ.Label = CeStrings.txtPreAlarm;
            PreAlarmAnyZ.ToolTip = CeStrings.txtPreAlarmanyZ;
            FaultAnyZ.Label = CeStrings.txtFault;
            FaultAnyZ.ToolTip = CeStrings.txtFaultAnyZ;
            DisablementAnyZ.Label = CeStrings.txtDisablement;
            DisablementAnyZ.ToolTip = CeStrings.txtDisablementAnyZ;
            NonfireActivationAnyZ.Label = CeStrings.txtNonfireActive;
            NonfireActivationAnyZ.ToolTip = CeStrings.txtNonFireActAnyZ;
            ThermalOnlyAlarmAnyZ.Label = CeStrings.txtThermalOnlyA;
            ThermalOnlyAlarmAnyZ.ToolTip = CeStrings.txtThernAlarmAnyZone;
            TechAlarmAnyZ.Label = CeStrings.txtTechnicalAlarm;
            TechAlarmAnyZ.ToolTip = CeStrings.txtTechAlarmAnyZ;
            rbgInputDeviceTypes.Header = CeStrings.txtDevTypes; ;
            cmbInputDevTypes.Label = CeStrings.txtDevTypeFilter;
            rgiAnyInType.Content = CeStrings.txtAnyInp;
            rgiHeat.Content = CeStrings.txtHeat;
            rgiIon.Content = CeStrings.txtIno;
            rgiOpti.Content = CeStrings.txtOpti;
            rgiAnySens.Content = CeStrings.txtAnySens;
            rgiMCP.Content = CeStrings.txtMCPs;
            rgiView.Content = CeStrings.txtView;
            rgiSmokeHeat.Content = CeStrings.txtSmokeHeat;
            rgiSenMCP.Content = CeStrings.txtSenMCP;
            rgiViewOther.Content = CeStrings.txtViewOther;
            rgiSmarts.Content = CeStrings.txtSmarts;
            rgiMulti.Content = CeStrings.txtAnyMulti;
            // The gallery is selected by text, not by index, so it must be given the same
            // CeStrings.txtAnyInp string that rgiAnyInType received. If the two differed, no item
            // would match.
            rgInputDevTypes.SelectedValue = CeStrings.txtAnyInp;
            cmbConcidenceLevel.Label = CeStrings.txtLevel;
            rbgGasEvenTypes.Header = CeStrings.txtGasIFeventTypes;
            GasActionAnyZ1.Label = CeStrings.txtGasAction1;
            GasActionAnyZ2.Label = CeStrings.txtGasAction2;
            GasAlarmAnyZ1.Label = CeStrings.txtGasAlarm1;
            GasAlarmAnyZ2.Label = CeStrings.txtGasAlarm2;

            rbtCoincidences.Header = CeStrings.rbtCoincidences;
            CoincidenceRules.Header = CeStrings.txtCoinceRules;
            rbNoCoinc.Label = CeStrings.rbNoCoinc;
            rbDeviceCoinc.Label = CeStrings.rbDeviceCoinc;
            rbMultipleZone.Label = CeStrings.rbMultipleZone;
            
            rbtDelaysAndTodTab.Header = CeStrings.rbtDelaysAndTodTab;
            DelayTypes.Header = CeStrings.txtDelay;
            cmbDelays.Label = CeStrings.lblDelays;
            rbiStandardDelay.Content = CeStrings.txtStandardDelay;
            rbiFixedDelay.Content = CeStrings.txtFixedDelay;
            rbiNonSDelay.Content = CeStrings.txtNonSilenceableDelay;
            rbiNonSExtDelay.Content = CeStrings.txtNonSilenceableExtDelay;
            rbiExtendDelay.Content = CeStrings.txtStdExtDelay;
            rbiNonSilExtendDelay.Content = CeStrings.txtNonSilenceableExtendedDelay;
            rbiStdExtendDelay.Content = CeStrings.txtStandardExtendedDelay;
            // Same pattern as the device-type gallery: txtStandardDelay was just given to
            // rbiStandardDelay, so that item becomes the default selection.
            rbgDelays.SelectedValue = CeStrings.txtStandardDelay;
            btnRemoveDelay.Label = CeStrings.btnRemoveDelay;
            rbgTOD.Header = CeStrings.rbgTOD;
            btnToDPrg.Label = CeStrings.btnTodPrg;
            btnRemoveToD.Label = CeStrings.lblRemoveToD;

            rbtPanelOutputTab.Header = CeStrings.rbtPanelOutputTab;
            rbgMiscOutput.Header = CeStrings.rbgMiscOutput;
            Mutebuzzer.Label = CeStrings.txtMuteBuzzer;
            Silencsounders.Label = CeStrings.txtSilenceAlarms;
            ResetOutput.Label = CeStrings.txtReset;
            ExtendDelay.Label = CeStrings.txtExtendDelay;
            EndDelays.Label = CeStrings.txtEndDelay;
            rbgActivatePanelFunc.Header = CeStrings.rbgActivatePanelFunc;
            ActivateFireOutput.Label = CeStrings.txtFireOutput;
            ActivateFireProtection.Label = CeStrings.txtFireProtection;
            // string.Format substitutes the circuit number for any {0} placeholder in
            // txtSounderCirc. The four items share one resource and differ only where that
            // placeholder sits: rbiSC3, for example, gets the number 3.
            rbiSC1.Content = string.Format(CeStrings.txtSounderCirc, 1);
            rbiSC2.Content = string.Format(CeStrings.txtSounderCirc, 2);
            rbiSC3.Content = string.Format(CeStrings.txtSounderCirc, 3);
            rbiSC4.Content = string.Format(CeStrings.txtSounderCirc, 4);
            // The default is taken from rbiSC1.Content rather than from a resource, because the
            // matching text only exists after formatting.
            rgActivateCC.SelectedValue = rbiSC1.Content;
     
            rbgDisablePanelOutput.Header = CeStrings.rbgDisablePanelOutput;
            DisableSounder.Label = CeStrings.txtDisableAlarms;

            rbgOutputFlagAndLogicalExp.Header = CeStrings.rbgOutFlagAndLogic;
            OutputFlag.Label = CeStrings.txtTransferFlag;
            LogicalAnd.Label = CeStrings.txtAND;
            LogicalANDNOT.Label = CeStrings.txtANDNOT;
            LogicalOR.Label = CeStrings.txtOR;

            NonFirePanelOutput.Header = CeStrings.rbgNonFirePanelOutput;
            DayMode.Label = CeStrings.txtSetDayMode;
            NightMode.Label = CeStrings.txtNightMode;
            btnNextToD.Label = CeStrings.txtNextToD;
            btnDayNight.Label = CeStrings.txtDayNight;

            //all zones sp8
            rbtAllzonesOutputTab.Header = CeStrings.rbtAllzonesOutputTab;
            rbgActivateAllZones.Header = CeStrings.txtActivate;
            ActivateZones.Label = CeStrings.txtActivate;
            cmbOutputDevTypes.Label = CeStrings.txtDevTypeFilter;
            rbiAllOut.Content = CeStrings.txtAllOut;
            rbiStrobes.Content = CeStrings.txtStrobes;
            rbiSounders.Content = CeStrings.txtSounders;
            rbiCtrls.Content = CeStrings.txtControlMods;
            rbiSoundersStrobes.Content = CeStrings.txtSoundersStrobes;
            rbiFireProt.Content = CeStrings.txtFireProt;
            rgOutputDevTypes.SelectedValue = CeStrings.txtAllOut; 
            cmbCustomTV.Label = CeStrings.txtCustomTV;

            rbgThermalOnlyMode.Header = CeStrings.txtThermalOnly;
            ThermalOnlyZones.Label = CeStrings.txtSetThermalOnly;
            
            rbgEditRule.Header = CeStrings.txtEditRule;
            rbtEdit.Header = CeStrings.txtEdit;
            Copy.Label = CeStrings.txtCopy;
            Cut.Label = CeStrings.txtCut;
            Paste.Label = CeStrings.txtPaste;
            Delete.Label = CeStrings.txtDelete;
            Save.Header = CeStrings.txtSave;
            SaveAs.Header = CeStrings.txtExport;
            Excel.Header = CeStrings.txtExcel;
            Print.Header = CeStrings.txtPrint;
            Exit.Header = CeStrings.txtExit;
            rbtnExit.Label = CeStrings.txtExit;
            txtProjectExp.Text = CeStrings.txtProjExp;

            btnSelectNtw.ToolTip = CeStrings.btnSpecificNode;
            btnLocal.ToolTip = CeStrings.txtLocalPanel;
            txtLoopView.Text = CeStrings.txtLoopView;

            mnuSetTrigger.Header = CeStrings.mnuSetTrigger;
            mnuSetOutEffect.Header = CeStrings.mnuSetOutputEffect;
            mnuAlarm.Header = CeStrings.txtAlarm;
            mnuPreAlarm.Header = CeStrings.txtPreAlarm;
            mnuNonFireEvent.Header = CeStrings.txtNonFireEvent;
            mnuThermalAlarm.Header = CeStrings.txtThermalAlarm;
            mnuActivate.Header = CeStrings.txtActivate;
            mnuDisable.Header = CeStrings.txtDisable;
            mnuTechAlarm.Header = CeStrings.txtTechnicalAlarm;
            mnuGasAction1.Header = CeStrings.txtGasAction1;
            mnuGasAction2.Header = CeStrings.txtGasAction2;
            mnuGasAlarm1.Header = CeStrings.txtGasAlarm1;
            mnuGasAlarm2.Header = CeStrings.txtGasAlarm2;
            mnuNonLatchFireAlarm.Header = CeStrings.txtNonLatchedFire;            

            //Zone View tab
            txtZoneView.Text = CeStrings.txtZoneView;
            hdrPanel.Header = CeStrings.txtPanel;
            hdrZone.Header = CeStrings.txtZone;
            hdrNtwZone.Header = CeStrings.txtNtwZone;
            hdrZoneTxt.Header = CeStrings.txtZoneLocation;
            //context found on the spread sheet
            mnuSetTriggerZ.Header = CeStrings.mnuSetTrigger;
            mnuOutEffectZ.Header = CeStrings.mnuSetOutputEffect;
            mnuAlarmZ.Header = CeStrings.txtAlarm;
            mnuPreAlarmZ.Header = CeStrings.txtPreAlarm;
            mnuNonFireActZ.Header = CeStrings.txtNonFireEvent;
            mnuThermalAlZ.Header = CeStrings.txtThermalAlarm;
            mnuActivateZ.Header = CeStrings.txtActivate;
            mnuDisableZ.Header = CeStrings.txtDisable;
            mnuTechAlarmZ.Header = CeStrings.txtTechnicalAlarm;
            mnuNonLatchFireAlarmZ.Header = CeStrings.txtNonLatchedFire;
            mnuGasAction1Z.Header = CeStrings.txtGasAction1;
            mnuGasAction2Z.Header = CeStrings.txtGasAction2;
            mnuGasAlarm1Z.Header = CeStrings.txtGasAlarm1;
            mnuGasAlarm2Z.Header = CeStrings.txtGasAlarm2;
            
            //Cell view tab
            txtCellView.Text = CeStrings.txtCellView;
            hdrCell.Header = CeStrings.txtCell;
            hdrPanelC.Header = CeStrings.txtPanel;
            // The cell-view menu gets no thermal-alarm, disable or non-latched headers here,
            // unlike the zone-view menu.
            mnuSetTriggerC.Header = CeStrings.mnuSetTrigger;
            mnuSetOutEffectC.Header = CeStrings.mnuSetOutputEffect;
            mnuAlarmC.Header = CeStrings.txtAlarm;
            mnuPreAlarmC.Header = CeStrings.txtPreAlarm;
            mnuNonFireC.Header = CeStrings.txtNonFireEvent;
            mnuActivateC.Header = CeStrings.txtActivate;
            mnuTechAlarmC.Header = CeStrings.txtTechnicalAlarm;
            mnuGasAction1C.Header = CeStrings.txtGasAction1;
            mnuGasAction2C.Header = CeStrings.txtGasAction2;
            mnuGasAlarm1C.Header = CeStrings.txtGasAlarm1;
            mnuGasAlarm2C.Header = CeStrings.txtGasAlarm2;
		    
            //VOP View tab
            txtVopView.Text = CeStrings.txtVopView;
            hdrVOP.Header = CeStrings.txtVOP;
            hdrVZone.Header = CeStrings.txtZone;
            hdrtype.Header = CeStrings.txtType;
            hdrSilenceable.Header = CeStrings.txtSilenceable;
            // LoadDataAndSetTitle may later hide this column, depending on the panel's network
            // settings.
            hdrPanelAddress.Header = CeStrings.txtPanelAddress;

            //rule view tab
            hdrDesc.Header = CeStrings.txtDescription;
            hdrRuleID.Header = CeStrings.txtRuleID;
            hdrEvent.Header = CeStrings.txtEvent;
            hdrDelay.Header = CeStrings.txtDelay;
            hdrToD.Header = CeStrings.txtToDexcl;
            hdrEffect.Header = CeStrings.txtEffect;
            hdrComments.Header = CeStrings.txtComments;
            
            //context menu of rule view
            mnuCopy.Header = CeStrings.txtCopy;
            mnuCut.Header = CeStrings.txtCut;
            mnuPaste.Header = CeStrings.txtPaste;
            mnuDelete.Header = CeStrings.txtDelete;
        }

        /// <summary>
        /// Each view model is read from the DataContext of its tab or of LayoutRoot, so the XAML
        /// must already have set those contexts. Each is then given the current panel before its
        /// Load call runs. The steps run in sequence, so an exception at any step skips every later
        /// one.
        /// </summary>
        private void LoadDataAndSetTitle()
        {
            try
            {
                // A DataContext of another type makes the cast throw. A null DataContext leaves
                // the field null, and the next call throws instead. Either way the catch below is
                // reached.
                _vopViewModel = (VopViewModel)tabVopView.DataContext;

                _vopViewModel.SetNtwPanelID(FirePanel.CurrentPanel.PanelID);
                _vopViewModel.LoadVops();
                // Example: a networked panel without network zones keeps the panel-address column.
                // A panel that is not networked, or one using network zones, has the column
                // hidden.
                if (FirePanel.CurrentPanel.NetworkZones || !FirePanel.CurrentPanel.IsNetworked)
                {
                    hdrPanelAddress.Visibility = Visibility.Hidden;
                }

                // If anything above throws, this line is never reached and _ruleVM stays null.
                // Window_Closing then skips the save prompt, and the command handlers have no view
                // model to use.
                _ruleVM = (RuleViewModel)LayoutRoot.DataContext;
                _ruleVM.GetTvDescriptions();
                _ruleVM.LoadRules();

                _cellViewModel = (CellViewModel)tabCellView.DataContext;
                _cellViewModel.SetNtwPanelID(FirePanel.CurrentPanel.PanelID);
                // The cell, zone and loop view models receive the panel address as well as the
                // panel ID; the VOP view model receives only the ID.
                _cellViewModel.PanelAddress = FirePanel.CurrentPanel.Address;

                _cellViewModel.LoadCells();

                _zoneViewModel = (ZoneViewModel)tabZoneView.DataContext;
                _zoneViewModel.SetNtwPanelID(FirePanel.CurrentPanel.PanelID);
                _zoneViewModel.PanelAddress = FirePanel.CurrentPanel.Address;
                _zoneViewModel.LoadZones();

                _loopViewModel = (LoopVM)tabLoopView.DataContext;
                _loopViewModel.SetNtwPanelID(FirePanel.CurrentPanel.PanelID);
                _loopViewModel.PanelAddress = FirePanel.CurrentPanel.Address;
                _loopViewModel.LoadLoops();
                // Runs after LoadLoops on the same view model.
                _loopViewModel.InitializeCurrentPanelLoops();
                // Writes the same text that LoadCeStrings already set for this element.
                txtLoopView.Text = CeStrings.txtLoopView;
                if (FirePanel.CurrentPanel != null)
                {
                    txtPanelName.Text = FirePanel.CurrentPanel.Description;
                 
                    if (FirePanel.CurrentPanel.NetworkZones)
                    {
                        // The grid's columns are addressed by position, so this code depends on
                        // the column order defined in the XAML.
                        dtgZones.Columns[0].Visibility = Visibility.Collapsed;   // the panel # is just the ntw zone so don't show network zone column
                        dtgZones.Columns[1].Visibility = Visibility.Collapsed;
                        dtgZones.Columns[2].Visibility = Visibility.Visible;
                        // Moves the network-zone column to the front of the visible order.
                        // Incrementing FrozenColumnCount keeps one more leading column fixed
                        // during horizontal scrolling: a count of 1 becomes 2, for example.
                        hdrNtwZone.DisplayIndex = 0;
                        dtgZones.FrozenColumnCount++;
                    }
                    else
                    {
                        // Without network zones, the first two columns are shown and column 2 is
                        // collapsed.
                        dtgZones.Columns[0].Visibility = Visibility.Visible;
                        dtgZones.Columns[1].Visibility = Visibility.Visible;
                        dtgZones.Columns[2].Visibility = Visibility.Collapsed;   // the panel number is part of the address
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown and nothing is rethrown, so the window stays
                // open with only the view models that loaded before the failure.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The close is cancelled only when a save fails. Answering No closes the window without
        /// saving and leaves DialogResult unset.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The prompt appears whenever _ruleVM exists; NeedsSaving is not checked first.
            if (_ruleVM != null)
            {
                if(MessageBox.Show(CeStrings.txtConfirmChanges, CeStrings.txtCeTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    if (_ruleVM.SaveRules())
                    {
                        // Clears the pending-changes flag only after SaveRules reports success.
                        _ruleVM.NeedsSaving = false;
                        DialogResult = true;
                    }
                    else
                    {
                        DialogResult = false;
                        e.Cancel = true;
                    }
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
        }

        # region TreeView Selection
        /// <summary>
        /// Sets the capability flags from the type of the tree item that raised the event. The
        /// checks use exact GetType comparisons, so a subclass of Device or Channel falls through
        /// to the last branch.
        /// </summary>
        private void tvLoops_Selected(object sender, RoutedEventArgs e)
        {
            var tv = sender as TreeView;
            // SelectedItem is dereferenced directly, so this handler expects an item to be
            // selected when it runs.
            if (tv.SelectedItem.GetType() == typeof(Device))
            {
                // The Device methods decide each flag; here they are only copied into the window's
                // properties.
                DeviceSelected = true;
                var d = tv.SelectedItem as Device;
                IsMultiCriteria = d.IsMultiCriteria();
                IsGasInterface = d.IsGasInterface();
                IsAuxInput = d.IsAuxInput();
                IsTechnAlarmInput = d.IsTechnAlarmInput();
                IsOutputDevice = d.IsOutputDevice();
                IsModule = d.IsModule;
                IsSounder = d.IsSounder();
                
                // IndicateOutputChannel is set for every device selection, so a later device that
                // does not match clears it.
                IndicateOutputChannel = d.Channel == 1 && IsOutputDevice;

            }
            else if (tv.SelectedItem.GetType() == typeof(Channel))
            {  IsSounder = false;
                // A channel counts as a module. An input channel sets both the auxiliary-input and
                // the technical-alarm-input flags, and an output channel sets the output-device
                // flag instead.
                var d = tv.SelectedItem as Channel;
                DeviceSelected = true;
                IsMultiCriteria = false;
                IsGasInterface = false;
                IsOutputDevice = !d.IsInput;
                IsModule = true;
                IsAuxInput = d.IsInput;
                IsTechnAlarmInput = d.IsInput;
                // For a channel, the flag is read from the channel itself instead of being derived
                // from its channel number, as it is for a device.
                IndicateOutputChannel = d.IndicateOtputChannel;
            }
            else // a panel/loop is selected
            {
                // For any other node, the device-related flags are cleared. IsSounder and
                // IndicateOutputChannel are not assigned in this branch.
                IsGasInterface = false;
                DeviceSelected = false;
                IsMultiCriteria = false;
                IsAuxInput = false;
                IsOutputDevice = false;
                IsModule = false;
                IsTechnAlarmInput = false;
            }
        }
        #endregion

        #region CommandBinding Support
        /// <summary>
        /// CanExecute is false unless set, so leaving it alone when no row is selected (index -1)
        /// disables the command. This handler enables its commands for any selected row.
        /// </summary>
        private void CommandBinding_CanExecute_Everything(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null) e.CanExecute = false;
            else
            {
                if (CbeRulesGrid.SelectedIndex != -1)
                    e.CanExecute = true;
            }
        }
        /// <summary>
        /// The grid's SelectedIndex is passed to _ruleVM as the rule index. The rule view model
        /// decides whether that row allows the command.
        /// </summary>
        private void CommandBinding_CanExecute_ActivateOnly(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null) e.CanExecute = false;
            else
            {
                int selectedIndex = CbeRulesGrid.SelectedIndex;
                if (selectedIndex != -1)
                {
                    e.CanExecute = _ruleVM.IsActivationOnly(selectedIndex); 
                }
            }
        }
        /// <summary>
        /// Same pattern as above; only the RuleViewModel check differs.
        /// </summary>
        private void CommandBinding_CanExecute_ActivateAndTransfer(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null) e.CanExecute = false;
            else
            {
                int selectedIndex = CbeRulesGrid.SelectedIndex;
                if (selectedIndex != -1)
                {
                    e.CanExecute = _ruleVM.IsActivationORTransfer(selectedIndex);
                }
            }
        }
        /// <summary>
        /// Same pattern; the row is checked with IsActivationXferOrLogic.
        /// </summary>
        private void CommandBinding_CanExecute_ActivateAndLogic(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null) e.CanExecute = false;
            else
            {
                int selectedIndex = CbeRulesGrid.SelectedIndex;
                if (selectedIndex != -1)
                {
                    e.CanExecute = _ruleVM.IsActivationXferOrLogic(selectedIndex);
                }
            }
        }
        /// <summary>
        /// Same pattern; the row is checked with IsAnythingButFuntion39.
        /// </summary>
        private void CommandBinding_CanExecute_TrueInput(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null) e.CanExecute = false;
            else
            {
                int selectedIndex = CbeRulesGrid.SelectedIndex;
                if (selectedIndex != -1)
                {
                    e.CanExecute = _ruleVM.IsAnythingButFuntion39(selectedIndex);
                }
            }
        }

        /// <summary>
        /// Builds an input event with EventID 0 and a FunctionID that identifies the panel input,
        /// then writes it into the selected rule row, with its display text, through UpdateInput.
        /// The six other Executed handlers below differ only in the FunctionID and the text they
        /// pass.
        /// </summary>
        private void CommandBinding_Executed_Evac(object sender, ExecutedRoutedEventArgs e)
        {
            int row = CbeRulesGrid.SelectedIndex;
            InputRule event_2 = new InputRule();
            event_2.EventID = 0;
            event_2.FunctionID = 1;

            // The panel address is copied only for a nonzero NetworkType. With NetworkType 0,
            // Address keeps the value it has on a new InputRule.
            if (FirePanel.CurrentPanel.NetworkType != 0)
                event_2.Address = FirePanel.CurrentPanel.Address;
            // These panel-level inputs are marked local no matter what network type the panel has.
            event_2.IsLocal = true;
            _ruleVM.UpdateInput(row, CeStrings.txtEvac, event_2);   
            // The saved row index is applied again after the update. This leaves the edited row
            // selected, and the CanExecute handlers read their row from that selection.
            CbeRulesGrid.SelectedIndex = row;
        }
        private void CommandBinding_Executed_Reset(object sender, ExecutedRoutedEventArgs e)
        {
            int row = CbeRulesGrid.SelectedIndex;
            InputRule event_2 = new InputRule();
            event_2.EventID = 0;
            // Same construction as the Evac handler, with FunctionID 2.
            event_2.FunctionID = 2;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                event_2.Address = FirePanel.CurrentPanel.Address;
            event_2.IsLocal = true;
            _ruleVM.UpdateInput(row, CeStrings.txtReset, event_2);   
            CbeRulesGrid.SelectedIndex = row;
        }
        private void CommandBinding_Executed_SilenceIn(object sender, ExecutedRoutedEventArgs e)
        {
            int row = CbeRulesGrid.SelectedIndex;
            InputRule event_2 = new InputRule();
            event_2.EventID = 0;
            // FunctionID 3, labelled with the same txtSilenceAlarms text as the Silence ribbon
            // button.
            event_2.FunctionID = 3;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                event_2.Address = FirePanel.CurrentPanel.Address;
            event_2.IsLocal = true;
            _ruleVM.UpdateInput(row, CeStrings.txtSilenceAlarms, event_2);   
            CbeRulesGrid.SelectedIndex = row;
        }
        private void CommandBinding_Executed_WalkTest(object sender, ExecutedRoutedEventArgs e)
        {
            int row = CbeRulesGrid.SelectedIndex;
            InputRule event_2 = new InputRule();
            event_2.EventID = 0;
            event_2.FunctionID = 4;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                event_2.Address = FirePanel.CurrentPanel.Address;
            event_2.IsLocal = true;
            // The rule text comes from txtMCPinWalkTest, which is not the txtWalkTest resource
            // used for the WalkTest ribbon label.
            _ruleVM.UpdateInput(row, CeStrings.txtMCPinWalkTest, event_2);   
            CbeRulesGrid.SelectedIndex = row;
        }
        private void CommandBinding_Executed_UEReturnInput(object sender, ExecutedRoutedEventArgs e)
        {
            int row = CbeRulesGrid.SelectedIndex;
            InputRule event_2 = new InputRule();
            event_2.EventID = 0;
            // FunctionID 5, with the UE return text.
            event_2.FunctionID = 5;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                event_2.Address = FirePanel.CurrentPanel.Address;
            event_2.IsLocal = true;
            _ruleVM.UpdateInput(row, CeStrings.txtUEReturn, event_2);   
            CbeRulesGrid.SelectedIndex = row;
        }
        private void CommandBinding_Executed_BackupFireInput(object sender, ExecutedRoutedEventArgs e)
        {
            int row = CbeRulesGrid.SelectedIndex;
            InputRule event_2 = new InputRule();
            event_2.EventID = 0;
            // FunctionID 18, labelled with txtBackupFireEvent.
            event_2.FunctionID = 18;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                event_2.Address = FirePanel.CurrentPanel.Address;
            event_2.IsLocal = true;
            _ruleVM.UpdateInput(row, CeStrings.txtBackupFireEvent, event_2);   
            CbeRulesGrid.SelectedIndex = row;
        }
        private void CommandBinding_Executed_BackupFireLineIn(object sender, ExecutedRoutedEventArgs e)
        {
            int row = CbeRulesGrid.SelectedIndex;
            InputRule event_2 = new InputRule();
            event_2.EventID = 0;
            // FunctionID 19, labelled with txtBackupFireLine; the address and IsLocal handling
            // matches the other input handlers.
            event_2.FunctionID = 19;

            if (FirePanel.CurrentPanel.NetworkType != 0)
                event_2.Address = FirePanel.CurrentPanel.Address;
            event_2.IsLocal = true;
            _ruleVM.UpdateInput(row, CeStrings.txtBackupFireLine, event_2);   
            CbeRulesGrid.SelectedIndex = row;
        }
        #endregion
    }
}
