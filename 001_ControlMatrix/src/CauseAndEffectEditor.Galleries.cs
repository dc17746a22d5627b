/*
 * Turns ribbon commands and gallery picks into edits of the rule selected in CbeRulesGrid. Most
 * executed handlers follow the same steps: they read the grid's SelectedIndex as the rule number,
 * build an InputRule, an OutputRule or a plain value, pass it to the rule view model _ruleVM, and
 * write the same index back to the grid. The CanExecute handlers ask _ruleVM about the selected
 * rule. Some of them also enable or disable ribbon combo boxes directly, so those controls follow
 * the selected rule whenever WPF requeries commands. The panel-data loaders point the cell, zone
 * and loop view models at one panel and then clear and reload each of them. State shared across
 * handlers includes the grid selection, the rgLevel and device-type galleries, and
 * FirePanel.CurrentPanel.
 */
using System;
using System.Windows;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using ControlMatrix.ViewModels;
using ControlMatrix.Model;
using DataAccessLayer;

using System.Windows.Markup;
using System.Windows.Threading;
namespace ControlMatrix
{
public partial class CauseAndEffectEditor
{
    #region Ribbon Gallery Handlers

    /// <summary>
    /// Turns a pick in the disable gallery into a disable output on the selected rule. The picked
    /// value is appended to the disable prefix to form the rule text, and a digit found in that
    /// text chooses FunctionID.
    /// </summary>
    private void RibbonGallery_SelectionChanged_DisableCC(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        RibbonGallery g = sender as RibbonGallery;

        // A sender that is not a RibbonGallery makes the as-cast yield null, and the handler then
        // does nothing.
        if ( g != null )
        {
            // Only a change with a highlighted item edits the rule; otherwise the rule stays as it
            // was.
            if ( g.HighlightedItem != null )
            {
                string strInp = g.SelectedValue.ToString();
                string strText = CeStrings.txtDisable + " ";
                strText += strInp;
                // The grid row index is the rule number _ruleVM works on; it is written back after
                // the update so the same row stays selected.
                int rulenum = CbeRulesGrid.SelectedIndex;
                OutputRule ir = new OutputRule();
                // This handler uses ActionCode 1; the activate and thermal-only output handlers
                // below use 0 and 2.
                ir.ActionCode = 1;
                // The checks run in order and the first digit found wins, mapping 1 to 1, 2 to 2,
                // 3 to 10 and 4 to 11. For example, a value of "3" gives text ending in " 3" and
                // FunctionID 10, and text holding both "1" and "3" gives 1. The search covers the
                // whole text, prefix included. If none of these digits appears, FunctionID keeps
                // the value a new OutputRule starts with.
                if (strText.Contains("1"))
                    ir.FunctionID = 1;
                else  if (strText.Contains("2"))
                    ir.FunctionID = 2;
                else if (strText.Contains("3"))
                    ir.FunctionID = 10;
                else if (strText.Contains("4"))
                    ir.FunctionID = 11;

                // The display text and the structured rule are handed over together for the same
                // rule number.
                _ruleVM.UpdateOutput(rulenum, strText, ir);
                CbeRulesGrid.SelectedIndex = rulenum;

            }
        }

    }

    #endregion
    #region Proteus Handlers



    /// <summary>
    /// Sets the selected rule's input to a fault from any zone. The any-zone handlers below have
    /// the same shape and differ only in EventID, display text and, for thermal alarms,
    /// DeviceSubType.
    /// </summary>
    private void CommandBinding_Executed_FaultInputAnyZone(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        InputRule iRule = new InputRule();
        // EventID values used by the any-zone handlers: 0 alarm, 1 prealarm, 2 fault, 3
        // disablement, 4 non-fire activation, 5 thermal alarm, 6 tech alarm, 11 first alarm, 12
        // non-latched fire.
        iRule.EventID = 2;
        iRule.MatchZone = true;
        // On a networked panel (NetworkType not 0) the rule carries this panel's address;
        // otherwise Address keeps InputRule's initial value. The NetworkZones check runs
        // afterwards and overrides both fields. For example, NetworkType 1, Address 5 and
        // NetworkZones false give Address 5 and IsLocal true, while NetworkZones true gives
        // Address 0 and IsLocal false.
        if (FirePanel.CurrentPanel.NetworkType != 0)
            iRule.Address = (int)FirePanel.CurrentPanel.Address;
        iRule.IsLocal = true ;
        if (FirePanel.CurrentPanel.NetworkZones)
        {
            iRule.Address = 0;
            iRule.IsLocal = false;
        }
        // The rule is updated first and the selection is restored afterwards, so the grid stays on
        // the edited row.
        _ruleVM.UpdateInput(rulenum, CeStrings.txtFaultAnyZ, iRule);
        CbeRulesGrid.SelectedIndex = rulenum;
    }


    private void CommandBinding_Executed_DisablementInputAnyZone(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        InputRule iRule = new InputRule();
        iRule.EventID = 3;
        iRule.MatchZone = true;
        if (FirePanel.CurrentPanel.NetworkType != 0)
            iRule.Address = (int)FirePanel.CurrentPanel.Address;
        iRule.IsLocal = true;
        if (FirePanel.CurrentPanel.NetworkZones)
        {
            iRule.Address = 0;
            iRule.IsLocal = false;
        }
        _ruleVM.UpdateInput(rulenum, CeStrings.txtDisablementAnyZ, iRule);
        CbeRulesGrid.SelectedIndex = rulenum;

    }


    private void CommandBinding_Executed_NonFireActivationInputAnyZone(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        InputRule iRule = new InputRule();
        iRule.EventID = 4;
        iRule.MatchZone = true;
        if (FirePanel.CurrentPanel.NetworkType != 0)
            iRule.Address = (int)FirePanel.CurrentPanel.Address;
        iRule.IsLocal = true;
        if (FirePanel.CurrentPanel.NetworkZones)
        {
            iRule.Address = 0;
            iRule.IsLocal = false;
        }
        _ruleVM.UpdateInput(rulenum, CeStrings.txtNonFireActAnyZ, iRule);
        CbeRulesGrid.SelectedIndex = rulenum;
    }


    private void CommandBinding_Executed_ThermalAlarmInputAnyZone(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        InputRule iRule = new InputRule();
        iRule.EventID = 5;
        iRule.MatchZone = true;
        // DeviceSubType is set only in this handler; every other any-zone input leaves it at its
        // initial value.
        iRule.DeviceSubType = 15;
        if (FirePanel.CurrentPanel.NetworkType != 0)
            iRule.Address = (int)FirePanel.CurrentPanel.Address;
        iRule.IsLocal = true;
        if (FirePanel.CurrentPanel.NetworkZones)
        {
            iRule.Address = 0;
            iRule.IsLocal = false;
        }
        _ruleVM.UpdateInput(rulenum, CeStrings.txtThernAlarmAnyZone, iRule);
        CbeRulesGrid.SelectedIndex = rulenum;
    }


    private void CommandBinding_Executed_TechAlarmInputAnyZone(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        InputRule iRule = new InputRule();
        iRule.EventID = 6;
        iRule.MatchZone = true;
        if (FirePanel.CurrentPanel.NetworkType != 0)
            iRule.Address = (int)FirePanel.CurrentPanel.Address;
        iRule.IsLocal = true;
        if (FirePanel.CurrentPanel.NetworkZones)
        {
            iRule.Address = 0;
            iRule.IsLocal = false;
        }
        _ruleVM.UpdateInput(rulenum, CeStrings.txtTechAlarmAnyZ, iRule);
        CbeRulesGrid.SelectedIndex = rulenum;
    }


    private void CommandBinding_Executed_NonLatchedFireAlarmInputAnyZone(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        InputRule iRule = new InputRule();
        iRule.EventID = 12;
        iRule.MatchZone = true;
        if (FirePanel.CurrentPanel.NetworkType != 0)
            iRule.Address = (int)FirePanel.CurrentPanel.Address;
        iRule.IsLocal = true ;
        if (FirePanel.CurrentPanel.NetworkZones)
        {
            iRule.Address = 0;
            iRule.IsLocal = false;
        }
        _ruleVM.UpdateInput(rulenum, CeStrings.txtNonLatchedFire, iRule);
        CbeRulesGrid.SelectedIndex = rulenum;
    }

    private void CommandBinding_Executed_PrealarmInputAnyZone(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        InputRule iRule = new InputRule();
        iRule.EventID = 1;
        iRule.MatchZone = true;
        if (FirePanel.CurrentPanel.NetworkType != 0)
            iRule.Address = (int)FirePanel.CurrentPanel.Address;
        iRule.IsLocal = true ;
        if (FirePanel.CurrentPanel.NetworkZones)
        {
            iRule.Address = 0;
            iRule.IsLocal = false;
        }
        _ruleVM.UpdateInput(rulenum, CeStrings.txtPreAlarmanyZ, iRule);
        CbeRulesGrid.SelectedIndex = rulenum;
    }


    private void CommandBinding_Executed_AlarmInputAnyZone(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        InputRule iRule = new InputRule();
        iRule.EventID = 0;
        iRule.MatchZone = true;
        if (FirePanel.CurrentPanel.NetworkType != 0)
            iRule.Address = (int)FirePanel.CurrentPanel.Address;
        iRule.IsLocal = true ;
        if (FirePanel.CurrentPanel.NetworkZones)
        {
            iRule.Address = 0;
            iRule.IsLocal = false;
        }
        _ruleVM.UpdateInput(rulenum, CeStrings.txtAlarmAnyZ, iRule);
        CbeRulesGrid.SelectedIndex = rulenum ;
    }


    private void CommandBinding_Executed_FirstAlarmInputAnyZone(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        InputRule iRule = new InputRule();
        iRule.EventID = 11;
        iRule.MatchZone = true;
        if (FirePanel.CurrentPanel.NetworkType != 0)
            iRule.Address = (int)FirePanel.CurrentPanel.Address;
        iRule.IsLocal = true;
        if (FirePanel.CurrentPanel.NetworkZones)
        {
            iRule.Address = 0;
            iRule.IsLocal = false;
        }
        _ruleVM.UpdateInput(rulenum, CeStrings.txtFirstAlarmFromAnyZone, iRule);
        CbeRulesGrid.SelectedIndex = rulenum;
    }

    /// <summary>
    /// Gates the any-zone input commands on _ruleVM.IsAnyZoneInputFromNtw for the selected rule.
    /// With no selection (-1), CanExecute is left at the event args' default of false.
    /// </summary>
    private void CommandBinding_CanExecute_ZoneInputFromNtw(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false ;
        }
        else
        {
            int selectedIndex = this.CbeRulesGrid.SelectedIndex;
            if (selectedIndex != -1)
             e.CanExecute = this._ruleVM.IsAnyZoneInputFromNtw(selectedIndex);

        }
    }

    /// <summary>
    /// Marks the selected rule as applying to any panel. Unlike the evacuation variant below, it
    /// does not reassign the grid selection.
    /// </summary>
    private void CommandBinding_Executed_AnyPanelCmd(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        _ruleVM.AddAnyPanel(rulenum);
    }

    /// <summary>
    /// Lets the user choose a network node. The address is written into the rule only when the
    /// dialog returns true; a cancel leaves the rule unchanged.
    /// </summary>
    private void CommandBinding_Executed_SelectPanelCmd(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        SelectNtwNode selectPanel = new SelectNtwNode();
        selectPanel.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        // ShowDialog blocks until the window closes, so PanelAddress is read after the user has
        // chosen.
        selectPanel.ShowDialog();
        if (selectPanel.DialogResult == true)
        {
            byte panelAddress = selectPanel.PanelAddress;
            _ruleVM.AddPanelAddress(rulenum, panelAddress);
        }
    }

    private void CommandBinding_Executed_LocalPanelCmd(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        _ruleVM.AddLocalPanel(rulenum);
    }

    /// <summary>
    /// Gates the panel-input commands on IsValidPanelInputFromNtw; with no selected row, CanExecute
    /// stays false.
    /// </summary>
    private void CommandBinding_CanExecute_NtwPanelInputCmd(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int selectedIndex = this.CbeRulesGrid.SelectedIndex;
            if (selectedIndex != -1)
            {
              e.CanExecute = this._ruleVM.IsValidPanelInputFromNtw(selectedIndex);
            }
        }
    }

    /// <summary>
    /// Same node pick as the select-panel command, but the grid selection is restored after the
    /// address is stored.
    /// </summary>
    private void CommandBinding_Executed_NtwPanelInputCmd(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        SelectNtwNode selectPanel = new SelectNtwNode();
        selectPanel.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        selectPanel.ShowDialog();
        if (selectPanel.DialogResult == true)
        {
            byte panelAddress = selectPanel.PanelAddress;
            _ruleVM.AddPanelAddress(rulenum, panelAddress);
            CbeRulesGrid.SelectedIndex = rulenum;
        }
    }

    /// <summary>
    /// Points the selected rule's input at the local panel and keeps the row selected.
    /// </summary>
    private void CommandBinding_Executed_LocalPanelInputCmd(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        _ruleVM.AddLocalPanel(rulenum);
        CbeRulesGrid.SelectedIndex = rulenum;
    } 
    
   /// <summary>
   /// Gates the any-panel evacuation command on IsEvacFromNtw for the selected rule.
   /// </summary>
   private void CommandBinding_CanExecute_EvacFromAnyPanelCmd(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int selectedIndex = this.CbeRulesGrid.SelectedIndex;
            if (selectedIndex != -1)
            {
                e.CanExecute = this._ruleVM.IsEvacFromNtw(selectedIndex);
            }
        }
    }
    /// <summary>
    /// Uses the same AddAnyPanel call as the any-panel command, then restores the selection.
    /// </summary>
    private void CommandBinding_Executed_EvacFromAnyPanelCmd(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        _ruleVM.AddAnyPanel(rulenum);
        CbeRulesGrid.SelectedIndex = rulenum;
    }


    /// <summary>
    /// Enables loading of network panel data only while _ruleVM exists and reports a valid network;
    /// if _ruleVM is null, CanExecute stays false.
    /// </summary>
    private void CommandBinding_CanExecute_LoadNtwPanelCmd(object sender, CanExecuteRoutedEventArgs e)
    {
        if (_ruleVM != null)
        {
          e.CanExecute = _ruleVM.IsValidNetwork();
        }
    }

    /// <summary>
    /// Reloads the cell, zone and loop views from the local panel. In each block the panel ID and
    /// address are set before the clear and load calls, so each load runs against this panel.
    /// </summary>
    private void CommandBinding_Executed_LoadLocalPanelsDataCmd(object sender, ExecutedRoutedEventArgs e)
    {
        // The wait cursor covers all three reloads and is set back to Arrow once LoadLoops
        // returns.
        Mouse.OverrideCursor = Cursors.Wait;
        _cellViewModel.SetNtwPanelID(FirePanel.CurrentPanel.PanelID);
        _cellViewModel.PanelAddress = FirePanel.CurrentPanel.Address;
        _cellViewModel.ClearCells();
        _cellViewModel.LoadCells();

        _zoneViewModel.SetNtwPanelID(FirePanel.CurrentPanel.PanelID);
        _zoneViewModel.PanelAddress = FirePanel.CurrentPanel.Address;
        _zoneViewModel.ClearZones();
        _zoneViewModel.LoadZones();

        _loopViewModel.SetNtwPanelID(FirePanel.CurrentPanel.PanelID);
        _loopViewModel.PanelAddress = FirePanel.CurrentPanel.Address;
        _loopViewModel.ClearLoops();
        // The plain loop-view title is used because the local panel is being shown.
        txtLoopView.Text = CeStrings.txtLoopView;
        _loopViewModel.LoadLoops(); 
        Mouse.OverrideCursor = Cursors.Arrow;

    }


    /// <summary>
    /// Same reload as the local loader, but for the node chosen in SelectNtwNode; a cancelled
    /// dialog reloads nothing.
    /// </summary>
    private void CommandBinding_Executed_LoadNtwPanelsDataCmd(object sender, ExecutedRoutedEventArgs e)
    {
        SelectNtwNode selectPanel = new SelectNtwNode();
        selectPanel.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        selectPanel.ShowDialog();
        if (selectPanel.DialogResult == true)
        {
            // The dialog yields two values: PanelID goes to SetNtwPanelID, and PanelAddress goes
            // to each view model's PanelAddress and to the label check below.
            byte panelid = selectPanel.PanelID;
            byte panelAddress = selectPanel.PanelAddress;
            Mouse.OverrideCursor = Cursors.Wait;
            _cellViewModel.SetNtwPanelID(panelid);
            _cellViewModel.PanelAddress = selectPanel.PanelAddress;
            _cellViewModel.ClearCells();
            _cellViewModel.LoadCells();

            _zoneViewModel.SetNtwPanelID(panelid);
            _zoneViewModel.PanelAddress = selectPanel.PanelAddress;
            _zoneViewModel.ClearZones();
            _zoneViewModel.LoadZones();

            _loopViewModel.SetNtwPanelID(panelid);
            _loopViewModel.PanelAddress = selectPanel.PanelAddress;
            _loopViewModel.ClearLoops();
            // When the chosen node is not the current panel, the label is txtLoopViewNodeParam
            // formatted with the node address. Picking the current panel's own address gives the
            // plain title, the same one the local loader shows.
            if (panelAddress != FirePanel.CurrentPanel.Address)
                txtLoopView.Text = string.Format(CeStrings.txtLoopViewNodeParam, panelAddress);
            else
                txtLoopView.Text = CeStrings.txtLoopView;
             _loopViewModel.LoadLoops();  
             Mouse.OverrideCursor = Cursors.Arrow;
        }
    }

    #endregion


    #region  Input Device Types Combo
    /// <summary>
    /// Enables the input device type combo and gallery only while IsZoneInAlarm_Prealarm holds for
    /// the selected rule. With no selected row both controls are disabled and CanExecute stays
    /// false.
    /// </summary>
    private void cmbInputDevTypes_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int selectedIndex = this.CbeRulesGrid.SelectedIndex;
            if (selectedIndex != -1)
            {
                bool flag = this._ruleVM.IsZoneInAlarm_Prealarm(selectedIndex);
                this.cmbInputDevTypes.IsEnabled = flag;
                this.rgInputDevTypes.IsEnabled = flag;
                e.CanExecute = flag;
            }
            else
            {
                this.cmbInputDevTypes.IsEnabled = false;
                this.rgInputDevTypes.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// Applies the device type picked in the input gallery after rejecting combinations the rule
    /// does not allow. e.Handled serves as the rejection flag: either check sets it, and the final
    /// update runs only when neither did.
    /// </summary>
    private void rgInputDevTypes_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      RibbonGallery g = sender as RibbonGallery;

      if (g != null)
      {
          if (g.HighlightedItem != null)
          {
              string strDeviceType = g.SelectedValue.ToString();
            // validate the selection  on the way out
              int rulenum = CbeRulesGrid.SelectedIndex;
              // IsPreAlarm is read once and used both in the condition and to choose the reason
              // shown to the user.
              bool isPrealarm = _ruleVM.IsPreAlarm(rulenum); 
              // With coincidence or prealarm set, the four gallery values compared below are
              // refused. When both conditions hold, the message gives prealarm as the reason.
              if (_ruleVM.IsCoincidenceSet(rulenum) || isPrealarm)
              {
                  if (strDeviceType.Equals(CeStrings.txtSmokeHeat)
                      || strDeviceType.Equals(CeStrings.txtSenMCP)
                     || strDeviceType.Equals(CeStrings.txtViewOther)
                     || strDeviceType.Equals(CeStrings.txtSmarts)                    
                     )
                  {
                      string reasonTxt = CeStrings.txtCoincidence;
                      if (isPrealarm)
                          reasonTxt = CeStrings.txtPreAlarm;
                      string caption = CeStrings.txtInvalidRule;
                      string message = string.Format(CeStrings.txtOptionNotAllowed, strDeviceType);
                      message += string.Format(CeStrings.txtOptionAlreadySpecified, reasonTxt);
                      MessageBox.Show(message, caption,
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                      // The gallery is reset to txtAnyInp and the local value is re-read, so the
                      // first-alarm check below sees the reset value and not the refused one.
                      g.SelectedValue = CeStrings.txtAnyInp;
                      strDeviceType = g.SelectedValue.ToString();
                      e.Handled = true ;
                  }
              }

              // A first-alarm rule refuses the MCP device type, with a warning and the same reset
              // to txtAnyInp.
              bool isFirstAlarm = _ruleVM.IsFirstAlarm(rulenum);

              if (isFirstAlarm)
              {
                  if (strDeviceType.Equals(CeStrings.txtMCPs)) 
                  {
                      string caption = CeStrings.txtInvalidRule;
                      string message = string.Format(CeStrings.txtInvalidRuleFirstFireMCP,
                          CeStrings.txtFirstAlarm, strDeviceType);
                      MessageBox.Show(message, caption,
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                      g.SelectedValue = CeStrings.txtAnyInp;
                      strDeviceType = g.SelectedValue.ToString();
                      e.Handled = true;
                  }
              }

              // A refused pick is never stored, even though the gallery now shows txtAnyInp; only
              // an accepted type reaches UpdateDeviceType.
              if (!e.Handled)
              {
                 _ruleVM.UpdateDeviceType(rulenum, strDeviceType);
                 CbeRulesGrid.SelectedIndex = rulenum;
              }

          }
      }
    }

    /// <summary>
    /// Allows device coincidence while IsAnyAlarmInZone holds. When it does not, the level gallery
    /// is reset to "0" and the level combo is disabled, so the level controls follow the rule.
    /// </summary>
    private void CommandBinding_CanExecute_DeviceCoincidence(object sender, CanExecuteRoutedEventArgs e)
    {
       if( this.CbeRulesGrid == null )
        {
            e.CanExecute = false ;

        }
        else
        {
             int rulenum = this.CbeRulesGrid.SelectedIndex;
             if (rulenum != -1)
            {
                e.CanExecute = this._ruleVM.IsAnyAlarmInZone(rulenum);
                if (!e.CanExecute)
                {
                    rgLevel.SelectedValue = "0";
                    this.cmbConcidenceLevel.IsEnabled = false;
                }

            }
        }
    }

    /// <summary>
    /// Turns on device coincidence. Level "0" is the value the no-coincidence paths set, so a first
    /// enable starts at level 2.
    /// </summary>
    private void CommandBinding_Executed_DeviceCoincidence(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        cmbConcidenceLevel.IsEnabled = true;
        if (rgLevel.SelectedValue.ToString().Equals("0"))
            rgLevel.SelectedValue = "2";

        // For event types 0, 1 and 11 the current device type is kept, unless it is txtAnyMulti,
        // which is swapped for txtAnyInp. Every other event type forces txtAnyMulti. For example,
        // event type 5 with any device type ends as txtAnyMulti.
        switch (_ruleVM.GetEventType(rulenum))
        {
            case 0:
                if (rgInputDevTypes.SelectedValue.ToString().Equals(CeStrings.txtAnyMulti))
                    rgInputDevTypes.SelectedValue = CeStrings.txtAnyInp;
                break;
            case 1:
                if (rgInputDevTypes.SelectedValue.ToString().Equals(CeStrings.txtAnyMulti))
                    rgInputDevTypes.SelectedValue = CeStrings.txtAnyInp;
                break;
            case 11: // FirstFire 
                if (rgInputDevTypes.SelectedValue.ToString().Equals(CeStrings.txtAnyMulti))
                    rgInputDevTypes.SelectedValue = CeStrings.txtAnyInp;
                break;
            default:
                rgInputDevTypes.SelectedValue = CeStrings.txtAnyMulti;
                break;

        }


        string strlevel = rgLevel.SelectedValue.ToString();
        // The byte round trip normalizes the level text, so "2" is stored as "2". Text that is not
        // a number from 0 to 255 makes byte.Parse throw.
        byte level = byte.Parse(strlevel);
        // false marks device coincidence; the zone coincidence handler passes true.
        _ruleVM.AddCoincidence(rulenum, false, level.ToString());
        CbeRulesGrid.SelectedIndex = rulenum;
    }

    /// <summary>
    /// Clears coincidence and puts the level controls in the state the CanExecute handlers use when
    /// coincidence is not possible.
    /// </summary>
    private void CommandBinding_Executed_NoCoincidenceCmd(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        rgLevel.SelectedValue = "0";
        cmbConcidenceLevel.IsEnabled = false;
        _ruleVM.RemoveCoincidence(rulenum);
        CbeRulesGrid.SelectedIndex = rulenum;
    }

    /// <summary>
    /// Allows zone coincidence only while IsAlarmInZone holds. When it does not, the level controls
    /// are reset only if device coincidence is also impossible, so a rule that still allows device
    /// coincidence keeps its level.
    /// </summary>
    private void CommandBinding_CanExecute_ZoneCoincidenceCmd(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int rulenum = this.CbeRulesGrid.SelectedIndex;
            if (rulenum != -1)
            {
                e.CanExecute = _ruleVM.IsAlarmInZone(rulenum);
                if (!e.CanExecute)
                {
                    if (!(_ruleVM.IsAnyAlarmInZone(rulenum)))
                    {
                        rgLevel.SelectedValue = "0";
                        cmbConcidenceLevel.IsEnabled = false;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Same steps as device coincidence with the zone flag set to true, but without any device type
    /// adjustment.
    /// </summary>
    private void CommandBinding_Executed_ZoneCoincidenceCmd(object sender, ExecutedRoutedEventArgs e)
    {
       int rulenum = CbeRulesGrid.SelectedIndex;
       cmbConcidenceLevel.IsEnabled = true;
       if (rgLevel.SelectedValue.ToString().Equals("0"))
           rgLevel.SelectedValue = "2";

       string strlevel = rgLevel.SelectedValue.ToString();
       byte level = byte.Parse(strlevel);
       _ruleVM.AddCoincidence(rulenum, true, level.ToString());
       CbeRulesGrid.SelectedIndex = rulenum;

    }
    #endregion
    #region Output Opmode Combo

    /// <summary>
    /// The output operating-mode commands need a zone or cell activation on the selected rule.
    /// </summary>
    private void CommandBinding_CanExecute_OutputOpMode(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int rulenum = this.CbeRulesGrid.SelectedIndex;
            if (rulenum != -1)
            {
                e.CanExecute = _ruleVM.IsZoneOrCellActivated(rulenum);

            }
        }
    }

    /// <summary>
    /// ActionCode 0 with SpecificZone true stores an activate-all-output-zones output.
    /// </summary>
    private void CommandBinding_Executed_ActivateOutputAnyZoneCmd(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        OutputRule ir = new OutputRule();
        ir.ActionCode = 0;
        ir.SpecificZone = true ;    // Activate All Output Zones
        _ruleVM.UpdateOutput(rulenum, CeStrings.txtActivateAllOutZones, ir);
        CbeRulesGrid.SelectedIndex = rulenum;
    }

    /// <summary>
    /// ActionCode 2 with SpecificZone true stores a thermal-only output.
    /// </summary>
    private void CommandBinding_Executed_SetThermalOnlyAllZones(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        OutputRule ir = new OutputRule();
        ir.ActionCode = 2;
        ir.SpecificZone = true;    // Set Multies To Thermal Only
        _ruleVM.UpdateOutput(rulenum, CeStrings.txtSetMultiesToThOnly, ir);
        CbeRulesGrid.SelectedIndex = rulenum;

    }

    #endregion
    #region Output Device Types Combo

    /// <summary>
    /// Two conditions are applied in turn. The combo is first enabled by IsZoneOrCellActivated and
    /// then narrowed by IsNonfireOrTrueInput, and the second write wins, so the combo is enabled
    /// only when both hold. The &amp;&amp; skips the second query when the first is false.
    /// </summary>
    private void cmbOutputDevTypes_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int selectedIndex = this.CbeRulesGrid.SelectedIndex;
            if (selectedIndex != -1)
            {
                e.CanExecute = _ruleVM.IsZoneOrCellActivated(selectedIndex);
                this.cmbOutputDevTypes.IsEnabled = e.CanExecute;

                e.CanExecute = e.CanExecute && _ruleVM.IsNonfireOrTrueInput(selectedIndex);
                this.cmbOutputDevTypes.IsEnabled = e.CanExecute;

            }
            else
            {
                this.cmbOutputDevTypes.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// Stores the picked output device type text as it is; unlike the input gallery, nothing is
    /// rejected here.
    /// </summary>
    private void rgOutputDevTypes_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        RibbonGallery g = sender as RibbonGallery;

        if (g != null)
        {
            if (g.HighlightedItem != null)
            {
                string strDeviceType = g.SelectedValue.ToString();
                int rulenum = CbeRulesGrid.SelectedIndex;

                _ruleVM.UpdateOutputDevType(rulenum, strDeviceType);
                CbeRulesGrid.SelectedIndex = rulenum;


            }
        }
    }

    #endregion
    #region Custom Tone & Volume Combo
    /// <summary>
    /// Custom tone and volume are allowed for a zone or cell activation that has a sounder element.
    /// Failing that, a module activation is allowed when the loop data reports the rule's output
    /// loop and device as a sounder. The combo's enabled state mirrors the final result.
    /// </summary>
    private void cmbCustomTV_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int selectedIndex = this.CbeRulesGrid.SelectedIndex;
            if (selectedIndex != -1)
            {
                e.CanExecute = _ruleVM.IsZoneOrCellActivated(selectedIndex);
                if (e.CanExecute)
                {
                    e.CanExecute = _ruleVM.HasSounderElement(selectedIndex);
                }
                if (!e.CanExecute)
                {
                    if (_ruleVM.IsModuleActivated(selectedIndex))
                    {
                       // The rule's output LoopNum and DeviceID are checked against
                       // _loopViewModel, whose loops the panel-data commands in this file reload.
                       CbeRule output = _ruleVM.GetDeviceDetails(selectedIndex);
                       e.CanExecute = _loopViewModel.IsSounder(output.Output.LoopNum,output.Output.DeviceID);
                    }
                }


                this.cmbCustomTV.IsEnabled = e.CanExecute;

            }
            else
            {
                this.cmbCustomTV.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// The custom tones combo follows IsSounderCircuit for the selected rule and is disabled when
    /// no row is selected.
    /// </summary>
    private void cmbCustomTones_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int selectedIndex = this.CbeRulesGrid.SelectedIndex;
            if (selectedIndex != -1)
            {
                e.CanExecute = _ruleVM.IsSounderCircuit(selectedIndex);
                this.cmbCustomTones.IsEnabled = e.CanExecute;

            }
            else
            {
                this.cmbCustomTones.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// Stores the picked tone and volume value as a byte. A gallery value that is not a number from
    /// 0 to 255 makes byte.Parse throw.
    /// </summary>
    private void rbgCustomTV_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        RibbonGallery g = sender as RibbonGallery;

        if (g != null)
        {
            if (g.HighlightedItem != null)
            {
                string strlevel = g.SelectedValue.ToString();

                int rulenum = CbeRulesGrid.SelectedIndex;
                byte level = byte.Parse(strlevel);
                _ruleVM.AddCustomToneAndVolume(rulenum, level);
                CbeRulesGrid.SelectedIndex = rulenum;
            }
        }
    }
    #endregion
    #region ToD && Delay Combo

    /// <summary>
    /// A time-of-day program can be set only while the selected rule has a valid input.
    /// </summary>
    private void CommandBinding_CanExecute_SetToDProg(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int rulenum = this.CbeRulesGrid.SelectedIndex;
            if (rulenum != -1)
            {
              e.CanExecute = _ruleVM.IsValidInput(rulenum);
            }

        }
    }


    /// <summary>
    /// Removing delays is enabled while IsDelaySet holds for the selected rule.
    /// </summary>
    private void CommandBinding_CanExecute_RemoveDelays(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute = false;
        }
        else
        {
            int rulenum = this.CbeRulesGrid.SelectedIndex;
            if (rulenum != -1)
            {
                e.CanExecute = _ruleVM.IsDelaySet(rulenum);
                CbeRulesGrid.SelectedIndex = rulenum;

            }

        }
    }

    /// <summary>
    /// Removing the time-of-day needs three conditions together: a time-of-day set, IsNotdayNight
    /// and IsNonfireOrTrueInput. The &amp;&amp; chain stops querying at the first false.
    /// </summary>
    private void CommandBinding_CanExecute_RemoveToD(object sender, CanExecuteRoutedEventArgs e)
    {
        if (this.CbeRulesGrid == null)
        {
            e.CanExecute= false;
        }
        else
        {
            int rulenum = this.CbeRulesGrid.SelectedIndex;
            if (rulenum != -1)
            {
                e.CanExecute = _ruleVM.IsTimeOfDaySet(rulenum);
                e.CanExecute = e.CanExecute && _ruleVM.IsNotdayNight(rulenum) ;
                e.CanExecute = e.CanExecute && _ruleVM.IsNonfireOrTrueInput(rulenum);
                CbeRulesGrid.SelectedIndex = rulenum;

            }

        }
    }


    private void CommandBinding_Executed_RemoveToD(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        _ruleVM.RemoveToD(rulenum);
        CbeRulesGrid.SelectedIndex = rulenum;
    }

    /// <summary>
    /// Time-of-day programs are loaded only when the panel's list is empty, so later opens reuse
    /// what is already loaded. On OK the rule takes the dialog's ProgID; a cancel changes neither
    /// the panel nor the rule.
    /// </summary>
    private void CommandBinding_Executed_SetToDProg(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        if (FirePanel.CurrentPanel.TODPrograms.Count == 0)
            FirePanel.CurrentPanel.LoadTODPrograms();
        TimeOfDayDlg timeofday = new TimeOfDayDlg();
        timeofday.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        timeofday.ShowDialog();
        if (timeofday.DialogResult == true)
        {
            // Timers are saved to the panel only when the dialog reports changes, and this happens
            // before the rule is pointed at ProgID.
            if (timeofday.HasChanged)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                FirePanel.CurrentPanel.SaveTimers(); 
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            _ruleVM.UpdateToD(rulenum, timeofday.ProgID);
            CbeRulesGrid.SelectedIndex = rulenum;
        }

    }

    /// <summary>
    /// Calls RemoveDelays only; the time-of-day is removed by the separate RemoveToD handler.
    /// </summary>
    private void CommandBinding_Executed_RemoveDelaysOrToD(object sender, ExecutedRoutedEventArgs e)
    {
        int rulenum = CbeRulesGrid.SelectedIndex;
        _ruleVM.RemoveDelays(rulenum);
        CbeRulesGrid.SelectedIndex = rulenum;
    }




    #endregion
}
}
