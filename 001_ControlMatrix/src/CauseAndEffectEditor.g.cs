#pragma warning disable 1591

namespace ControlMatrix {
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using Microsoft.Windows.Controls.Ribbon;
    
    
    /// <summary>
    /// CauseAndEffectEditor
    /// </summary>
    public partial class CauseAndEffectEditor : Microsoft.Windows.Controls.Ribbon.RibbonWindow, System.Windows.Markup.IComponentConnector {
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Window = ((ControlMatrix.CauseAndEffectEditor)(target));
            
            #line 23 "..\..\CauseAndEffectEditor.xaml"
            this.Window.Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 73 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Help);
            
            #line default
            #line hidden
            
            #line 73 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_Help);
            
            #line default
            #line hidden
            return;
            case 3:
            
            #line 77 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ExitFromDlg);
            
            #line default
            #line hidden
            return;
            case 4:
            
            #line 82 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DelayTypeHelpCmd);
            
            #line default
            #line hidden
            
            #line 82 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DelayTypeHelpCmd);
            
            #line default
            #line hidden
            return;
            case 5:
            
            #line 87 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Print);
            
            #line default
            #line hidden
            
            #line 87 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_Print);
            
            #line default
            #line hidden
            return;
            case 6:
            
            #line 89 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_SaveConfig);
            
            #line default
            #line hidden
            
            #line 89 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_SaveConfig);
            
            #line default
            #line hidden
            return;
            case 7:
            
            #line 95 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanSaveAsXLS);
            
            #line default
            #line hidden
            
            #line 95 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_SaveAsXls);
            
            #line default
            #line hidden
            return;
            case 8:
            
            #line 104 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 104 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_Evac);
            
            #line default
            #line hidden
            return;
            case 9:
            
            #line 107 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateOnly);
            
            #line default
            #line hidden
            
            #line 107 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_Reset);
            
            #line default
            #line hidden
            return;
            case 10:
            
            #line 108 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateOnly);
            
            #line default
            #line hidden
            
            #line 108 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_SilenceIn);
            
            #line default
            #line hidden
            return;
            case 11:
            
            #line 109 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateOnly);
            
            #line default
            #line hidden
            
            #line 109 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_WalkTest);
            
            #line default
            #line hidden
            return;
            case 12:
            
            #line 112 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_TrueInput);
            
            #line default
            #line hidden
            
            #line 112 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_TrueInput);
            
            #line default
            #line hidden
            return;
            case 13:
            
            #line 113 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 113 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_UEReturnInput);
            
            #line default
            #line hidden
            return;
            case 14:
            
            #line 114 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 114 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_BackupFireInput);
            
            #line default
            #line hidden
            return;
            case 15:
            
            #line 115 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 115 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_BackupFireLineIn);
            
            #line default
            #line hidden
            return;
            case 16:
            
            #line 116 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 116 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_PanelFaultIn);
            
            #line default
            #line hidden
            return;
            case 17:
            
            #line 117 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 117 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_VasFaultIn);
            
            #line default
            #line hidden
            return;
            case 18:
            
            #line 120 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 120 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_PanelDisablementIn);
            
            #line default
            #line hidden
            return;
            case 19:
            
            #line 121 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 121 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_PanelDisableAlarmsIn);
            
            #line default
            #line hidden
            return;
            case 20:
            
            #line 122 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 122 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_InPanelDisableRemFire);
            
            #line default
            #line hidden
            return;
            case 21:
            
            #line 125 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 125 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_Input1);
            
            #line default
            #line hidden
            return;
            case 22:
            
            #line 126 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 126 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_Input2);
            
            #line default
            #line hidden
            return;
            case 23:
            
            #line 127 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 127 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_InputFlag);
            
            #line default
            #line hidden
            return;
            case 24:
            
            #line 128 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 128 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_InputSk1Cmd);
            
            #line default
            #line hidden
            return;
            case 25:
            
            #line 129 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 129 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_InputSk2Cmd);
            
            #line default
            #line hidden
            return;
            case 26:
            
            #line 130 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 130 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_InputSk3Cmd);
            
            #line default
            #line hidden
            return;
            case 27:
            
            #line 131 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 131 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_Inputsk4Cmd);
            
            #line default
            #line hidden
            return;
            case 28:
            
            #line 141 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 141 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_FaultInputAnyZone);
            
            #line default
            #line hidden
            return;
            case 29:
            
            #line 142 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 142 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DisablementInputAnyZone);
            
            #line default
            #line hidden
            return;
            case 30:
            
            #line 147 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 147 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_NonFireActivationInputAnyZone);
            
            #line default
            #line hidden
            return;
            case 31:
            
            #line 148 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 148 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ThermalAlarmInputAnyZone);
            
            #line default
            #line hidden
            return;
            case 32:
            
            #line 149 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 149 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_PrealarmInputAnyZone);
            
            #line default
            #line hidden
            return;
            case 33:
            
            #line 150 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 150 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_AlarmInputAnyZone);
            
            #line default
            #line hidden
            return;
            case 34:
            
            #line 151 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 151 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_FirstAlarmInputAnyZone);
            
            #line default
            #line hidden
            return;
            case 35:
            
            #line 152 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 152 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_TechAlarmInputAnyZone);
            
            #line default
            #line hidden
            return;
            case 36:
            
            #line 153 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 153 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_NonLatchedFireAlarmInputAnyZone);
            
            #line default
            #line hidden
            return;
            case 37:
            
            #line 154 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 154 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_GasAction1AnyZoneCmd);
            
            #line default
            #line hidden
            return;
            case 38:
            
            #line 155 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 155 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_GasAction2AnyZoneCmd);
            
            #line default
            #line hidden
            return;
            case 39:
            
            #line 156 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 156 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_GasAlarm1AnyZoneCmd);
            
            #line default
            #line hidden
            return;
            case 40:
            
            #line 157 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 157 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_GasAlarm2AnyZoneCmd);
            
            #line default
            #line hidden
            return;
            case 41:
            
            #line 160 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ZoneInputFromNtw);
            
            #line default
            #line hidden
            
            #line 160 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_AnyPanelCmd);
            
            #line default
            #line hidden
            return;
            case 42:
            
            #line 161 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ZoneInputFromNtw);
            
            #line default
            #line hidden
            
            #line 161 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_SelectPanelCmd);
            
            #line default
            #line hidden
            return;
            case 43:
            
            #line 162 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ZoneInputFromNtw);
            
            #line default
            #line hidden
            
            #line 162 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_LocalPanelCmd);
            
            #line default
            #line hidden
            return;
            case 44:
            
            #line 163 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_NtwPanelInputCmd);
            
            #line default
            #line hidden
            
            #line 163 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_NtwPanelInputCmd);
            
            #line default
            #line hidden
            return;
            case 45:
            
            #line 164 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_NtwPanelInputCmd);
            
            #line default
            #line hidden
            
            #line 164 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_LocalPanelInputCmd);
            
            #line default
            #line hidden
            return;
            case 46:
            
            #line 165 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_NtwPanelInputCmd);
            
            #line default
            #line hidden
            
            #line 165 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_EvacFromAnyPanelCmd);
            
            #line default
            #line hidden
            return;
            case 47:
            
            #line 168 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_LoadNtwPanelCmd);
            
            #line default
            #line hidden
            
            #line 168 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_LoadNtwPanelsDataCmd);
            
            #line default
            #line hidden
            return;
            case 48:
            
            #line 169 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_LoadNtwPanelCmd);
            
            #line default
            #line hidden
            
            #line 169 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_LoadLocalPanelsDataCmd);
            
            #line default
            #line hidden
            return;
            case 49:
            
            #line 172 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceCoincidence);
            
            #line default
            #line hidden
            
            #line 172 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceCoincidence);
            
            #line default
            #line hidden
            return;
            case 50:
            
            #line 173 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceCoincidence);
            
            #line default
            #line hidden
            
            #line 173 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_NoCoincidenceCmd);
            
            #line default
            #line hidden
            return;
            case 51:
            
            #line 176 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ZoneCoincidenceCmd);
            
            #line default
            #line hidden
            
            #line 176 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneCoincidenceCmd);
            
            #line default
            #line hidden
            return;
            case 52:
            
            #line 184 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputPanelFunctions);
            
            #line default
            #line hidden
            
            #line 184 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_OutputMuteBuzzer);
            
            #line default
            #line hidden
            return;
            case 53:
            
            #line 185 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputPanelFunctions);
            
            #line default
            #line hidden
            
            #line 185 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_OutputSilenceAlarms);
            
            #line default
            #line hidden
            return;
            case 54:
            
            #line 186 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputPanelFunctions);
            
            #line default
            #line hidden
            
            #line 186 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_OutputReset);
            
            #line default
            #line hidden
            return;
            case 55:
            
            #line 187 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputPanelFunctions);
            
            #line default
            #line hidden
            
            #line 187 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_SetNightMode);
            
            #line default
            #line hidden
            return;
            case 56:
            
            #line 188 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputPanelFunctions);
            
            #line default
            #line hidden
            
            #line 188 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_SetDayMode);
            
            #line default
            #line hidden
            return;
            case 57:
            
            #line 189 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputPanelFunctions);
            
            #line default
            #line hidden
            
            #line 189 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DayNightMode);
            
            #line default
            #line hidden
            return;
            case 58:
            
            #line 190 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputPanelFunctions);
            
            #line default
            #line hidden
            
            #line 190 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ToggleDayNightToD);
            
            #line default
            #line hidden
            return;
            case 59:
            
            #line 191 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputPanelFunctions);
            
            #line default
            #line hidden
            
            #line 191 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ExtendDelays);
            
            #line default
            #line hidden
            return;
            case 60:
            
            #line 192 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputPanelFunctions);
            
            #line default
            #line hidden
            
            #line 192 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_EndDelays);
            
            #line default
            #line hidden
            return;
            case 61:
            
            #line 195 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputDisablementsOrThermalAlarm);
            
            #line default
            #line hidden
            
            #line 195 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_OutputDisableAlarms);
            
            #line default
            #line hidden
            return;
            case 62:
            
            #line 199 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateOutputCmd);
            
            #line default
            #line hidden
            
            #line 199 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ActivateFireOutput);
            
            #line default
            #line hidden
            return;
            case 63:
            
            #line 202 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateOutputCmd);
            
            #line default
            #line hidden
            
            #line 202 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ActivateFireProtection);
            
            #line default
            #line hidden
            return;
            case 64:
            
            #line 208 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputFlag);
            
            #line default
            #line hidden
            
            #line 208 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_OutputFlag);
            
            #line default
            #line hidden
            return;
            case 65:
            
            #line 212 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_LogicalExp);
            
            #line default
            #line hidden
            
            #line 212 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_LogicalANDgate);
            
            #line default
            #line hidden
            return;
            case 66:
            
            #line 213 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_LogicalExp);
            
            #line default
            #line hidden
            
            #line 213 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_LogicalANDNOTgate);
            
            #line default
            #line hidden
            return;
            case 67:
            
            #line 214 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_LogicalExp);
            
            #line default
            #line hidden
            
            #line 214 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_LogicalORgate);
            
            #line default
            #line hidden
            return;
            case 68:
            
            #line 218 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateZoneOutputCmd);
            
            #line default
            #line hidden
            
            #line 218 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ActivateOutputAnyZoneCmd);
            
            #line default
            #line hidden
            return;
            case 69:
            
            #line 223 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputDisablementsOrThermalAlarm);
            
            #line default
            #line hidden
            
            #line 223 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_SetThermalOnlyAllZones);
            
            #line default
            #line hidden
            return;
            case 70:
            
            #line 227 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DevieInput);
            
            #line default
            #line hidden
            return;
            case 71:
            
            #line 228 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceInThermalAlarmCmd);
            
            #line default
            #line hidden
            
            #line 228 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceInThermalAlarm);
            
            #line default
            #line hidden
            return;
            case 72:
            
            #line 231 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceAuxInputCmd);
            
            #line default
            #line hidden
            
            #line 231 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceAuxInputCmd);
            
            #line default
            #line hidden
            return;
            case 73:
            
            #line 232 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceInAlarmCmd);
            
            #line default
            #line hidden
            
            #line 232 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceInAlarmCmd);
            
            #line default
            #line hidden
            return;
            case 74:
            
            #line 233 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceInPreAlarmCmd);
            
            #line default
            #line hidden
            
            #line 233 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceInPreAlarmCmd);
            
            #line default
            #line hidden
            return;
            case 75:
            
            #line 234 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceTechnAlarm);
            
            #line default
            #line hidden
            
            #line 234 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceTechnAlarm);
            
            #line default
            #line hidden
            return;
            case 76:
            
            #line 235 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceInFromGas);
            
            #line default
            #line hidden
            
            #line 235 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceGasAlarm1Cmd);
            
            #line default
            #line hidden
            return;
            case 77:
            
            #line 236 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceInFromGas);
            
            #line default
            #line hidden
            
            #line 236 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceGasAlarm2Cmd);
            
            #line default
            #line hidden
            return;
            case 78:
            
            #line 237 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceInFromGas);
            
            #line default
            #line hidden
            
            #line 237 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceGasAction1Cmd);
            
            #line default
            #line hidden
            return;
            case 79:
            
            #line 238 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceInFromGas);
            
            #line default
            #line hidden
            
            #line 238 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceGasAction2Cmd);
            
            #line default
            #line hidden
            return;
            case 80:
            
            #line 239 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DeviceNonLatchedFireAlarm);
            
            #line default
            #line hidden
            
            #line 239 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeviceNonLatchedFireAlarm);
            
            #line default
            #line hidden
            return;
            case 81:
            
            #line 240 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecuteDeviceOutput);
            
            #line default
            #line hidden
            return;
            case 82:
            
            #line 244 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateOutputDevice);
            
            #line default
            #line hidden
            
            #line 244 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ActivateOutputDevice);
            
            #line default
            #line hidden
            return;
            case 83:
            
            #line 245 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_DisableOutputDevice);
            
            #line default
            #line hidden
            
            #line 245 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DisableOutputDevice);
            
            #line default
            #line hidden
            return;
            case 84:
            
            #line 247 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_CellInputCmd);
            
            #line default
            #line hidden
            return;
            case 85:
            
            #line 250 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 250 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_CellInAlarmCmd);
            
            #line default
            #line hidden
            return;
            case 86:
            
            #line 251 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 251 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_CellInPrealarmCmd);
            
            #line default
            #line hidden
            return;
            case 87:
            
            #line 252 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 252 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_CellInGasAlarm1Cmd);
            
            #line default
            #line hidden
            return;
            case 88:
            
            #line 253 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 253 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_CellInGasAlarm2Cmd);
            
            #line default
            #line hidden
            return;
            case 89:
            
            #line 254 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 254 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_CellInGasAction1Cmd);
            
            #line default
            #line hidden
            return;
            case 90:
            
            #line 255 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 255 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_CellInGasAction2Cmd);
            
            #line default
            #line hidden
            return;
            case 91:
            
            #line 256 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 256 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_NonFireActivationCellCmd);
            
            #line default
            #line hidden
            return;
            case 92:
            
            #line 260 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateOutputCmd);
            
            #line default
            #line hidden
            
            #line 260 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ActivateCellCmd);
            
            #line default
            #line hidden
            return;
            case 93:
            
            #line 261 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 261 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_TechAlarmCellCmd);
            
            #line default
            #line hidden
            return;
            case 94:
            
            #line 264 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ZoneInputCmd);
            
            #line default
            #line hidden
            return;
            case 95:
            
            #line 266 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 266 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInAlarmCmd);
            
            #line default
            #line hidden
            return;
            case 96:
            
            #line 267 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 267 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInPreAlarmCmd);
            
            #line default
            #line hidden
            return;
            case 97:
            
            #line 268 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 268 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInNonFireActivationCmd);
            
            #line default
            #line hidden
            return;
            case 98:
            
            #line 269 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 269 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInThermalAlarmCmd);
            
            #line default
            #line hidden
            return;
            case 99:
            
            #line 270 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 270 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInFaultCmd);
            
            #line default
            #line hidden
            return;
            case 100:
            
            #line 271 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndTransfer);
            
            #line default
            #line hidden
            
            #line 271 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_zoneInDisablementCmd);
            
            #line default
            #line hidden
            return;
            case 101:
            
            #line 272 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 272 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInTechAlarmCmd);
            
            #line default
            #line hidden
            return;
            case 102:
            
            #line 273 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 273 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInGasAlarm1Cmd);
            
            #line default
            #line hidden
            return;
            case 103:
            
            #line 274 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 274 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInGasAlarm2Cmd);
            
            #line default
            #line hidden
            return;
            case 104:
            
            #line 275 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 275 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInGasAction1Cmd);
            
            #line default
            #line hidden
            return;
            case 105:
            
            #line 276 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 276 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInGasAction2Cmd);
            
            #line default
            #line hidden
            return;
            case 106:
            
            #line 277 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateAndLogic);
            
            #line default
            #line hidden
            
            #line 277 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInFirstAlarmCmd);
            
            #line default
            #line hidden
            return;
            case 107:
            
            #line 278 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 278 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ZoneInNonLatchFireAlarmCmd);
            
            #line default
            #line hidden
            return;
            case 108:
            
            #line 281 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputZoneCmd);
            
            #line default
            #line hidden
            return;
            case 109:
            
            #line 284 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateZoneOutputCmd);
            
            #line default
            #line hidden
            
            #line 284 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ActivateOutputZone);
            
            #line default
            #line hidden
            return;
            case 110:
            
            #line 285 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputDisablementsOrThermalAlarm);
            
            #line default
            #line hidden
            
            #line 285 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DisableOutputZone);
            
            #line default
            #line hidden
            return;
            case 111:
            
            #line 286 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputDisablementsOrThermalAlarm);
            
            #line default
            #line hidden
            
            #line 286 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ThermalOnlyOutputZone);
            
            #line default
            #line hidden
            return;
            case 112:
            
            #line 290 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_VopCmd);
            
            #line default
            #line hidden
            return;
            case 113:
            
            #line 293 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_ActivateOutputCmd);
            
            #line default
            #line hidden
            
            #line 293 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_ActivateVopCmd);
            
            #line default
            #line hidden
            return;
            case 114:
            
            #line 294 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_OutputDisablementsOrThermalAlarm);
            
            #line default
            #line hidden
            
            #line 294 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DisableVopCmd);
            
            #line default
            #line hidden
            return;
            case 115:
            
            #line 303 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_RemoveDelays);
            
            #line default
            #line hidden
            
            #line 303 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_RemoveDelaysOrToD);
            
            #line default
            #line hidden
            return;
            case 116:
            
            #line 304 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_SetToDProg);
            
            #line default
            #line hidden
            
            #line 304 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_SetToDProg);
            
            #line default
            #line hidden
            return;
            case 117:
            
            #line 305 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_RemoveToD);
            
            #line default
            #line hidden
            
            #line 305 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_RemoveToD);
            
            #line default
            #line hidden
            return;
            case 118:
            
            #line 309 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 309 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_DeleteRuleCmd);
            
            #line default
            #line hidden
            return;
            case 119:
            
            #line 310 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 310 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_CopyRuleCmd);
            
            #line default
            #line hidden
            return;
            case 120:
            
            #line 311 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_Everything);
            
            #line default
            #line hidden
            
            #line 311 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_CutRuleCmd);
            
            #line default
            #line hidden
            return;
            case 121:
            
            #line 312 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute_PasteRuleCmd);
            
            #line default
            #line hidden
            
            #line 312 "..\..\CauseAndEffectEditor.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed_PasteRuleCmd);
            
            #line default
            #line hidden
            return;
            case 122:
            this.LayoutRoot = ((System.Windows.Controls.Grid)(target));
            return;
            case 123:
            this.Ribbon = ((Microsoft.Windows.Controls.Ribbon.Ribbon)(target));
            return;
            case 124:
            this.btnHelp = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            
            #line 527 "..\..\CauseAndEffectEditor.xaml"
            this.btnHelp.Click += new System.Windows.RoutedEventHandler(this.btnHelp_Click);
            
            #line default
            #line hidden
            return;
            case 125:
            this.QATButton1 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            
            #line 529 "..\..\CauseAndEffectEditor.xaml"
            this.QATButton1.Click += new System.Windows.RoutedEventHandler(this.QATButton1_Click);
            
            #line default
            #line hidden
            return;
            case 126:
            this.Save = ((Microsoft.Windows.Controls.Ribbon.RibbonApplicationMenuItem)(target));
            return;
            case 127:
            this.SaveAs = ((Microsoft.Windows.Controls.Ribbon.RibbonApplicationSplitMenuItem)(target));
            return;
            case 128:
            this.Excel = ((Microsoft.Windows.Controls.Ribbon.RibbonApplicationMenuItem)(target));
            return;
            case 129:
            this.Print = ((Microsoft.Windows.Controls.Ribbon.RibbonApplicationMenuItem)(target));
            return;
            case 130:
            this.Exit = ((Microsoft.Windows.Controls.Ribbon.RibbonApplicationMenuItem)(target));
            return;
            case 131:
            this.rbtnExit = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 132:
            this.rbtHomeTab = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            return;
            case 133:
            this.grpPanel = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 134:
            this.btnStanAlone = ((Microsoft.Windows.Controls.Ribbon.RibbonRadioButton)(target));
            return;
            case 135:
            this.btnNetworkPanel = ((Microsoft.Windows.Controls.Ribbon.RibbonRadioButton)(target));
            return;
            case 136:
            this.txtPanelName = ((Microsoft.Windows.Controls.Ribbon.RibbonTextBox)(target));
            return;
            case 137:
            this.rbtInputPanelTab = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            return;
            case 138:
            this.rbgMiscInput = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 139:
            this.Evac = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 140:
            this.ResetPanel = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 141:
            this.Silence = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 142:
            this.WalkTest = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 143:
            this.UEReturn = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 144:
            this.TrueInput = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 145:
            this.InputFlag = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 146:
            this.backupFireEvent = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 147:
            this.backupFireLine = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 148:
            this.rgbFaultInput = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 149:
            this.Fault = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 150:
            this.VasFault = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 151:
            this.rbgDisablementInput = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 152:
            this.DisableAlarms = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 153:
            this.DisableRemFire = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 154:
            this.Disablement = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 155:
            this.rgbSoftKeysInput = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 156:
            this.Sk1 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 157:
            this.Sk2 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 158:
            this.Sk3 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 159:
            this.Sk4 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 160:
            this.rgbNonfirePanelInput = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 161:
            this.Input1 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 162:
            this.Input2 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 163:
            this.rgrNetworkInfo = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 164:
            this.rbtnInputPanel = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 165:
            this.rbtnAnyInputPanel = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 166:
            this.rbtnInputLocalPanel = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 167:
            this.rbtInputAnyZoneTab = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            return;
            case 168:
            this.rgbEventTypes = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 169:
            this.AlarmAnyZ = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 170:
            this.PreAlarmAnyZ = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 171:
            this.FaultAnyZ = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 172:
            this.DisablementAnyZ = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 173:
            this.NonfireActivationAnyZ = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 174:
            this.ThermalOnlyAlarmAnyZ = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 175:
            this.TechAlarmAnyZ = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 176:
            this.NonLatchedFireAlarmAnyZ = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 177:
            this.btnFirstAlarm = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 178:
            this.rbgInputDeviceTypes = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 179:
            this.cmbInputDevTypes = ((Microsoft.Windows.Controls.Ribbon.RibbonComboBox)(target));
            
            #line 716 "..\..\CauseAndEffectEditor.xaml"
            this.cmbInputDevTypes.AddHandler(System.Windows.Input.CommandManager.PreviewCanExecuteEvent, new System.Windows.Input.CanExecuteRoutedEventHandler(this.cmbInputDevTypes_PreviewCanExecute));
            
            #line default
            #line hidden
            return;
            case 180:
            this.rgInputDevTypes = ((Microsoft.Windows.Controls.Ribbon.RibbonGallery)(target));
            
            #line 717 "..\..\CauseAndEffectEditor.xaml"
            this.rgInputDevTypes.SelectionChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.rgInputDevTypes_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 181:
            this.rgiAnyInType = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 182:
            this.rgiHeat = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 183:
            this.rgiIon = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 184:
            this.rgiOpti = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 185:
            this.rgiAnySens = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 186:
            this.rgiMCP = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 187:
            this.rgiView = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 188:
            this.rgiSmokeHeat = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 189:
            this.rgiSenMCP = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 190:
            this.rgiViewOther = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 191:
            this.rgiSmarts = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 192:
            this.rgiMulti = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 193:
            this.rbgGasEvenTypes = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 194:
            this.GasActionAnyZ1 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 195:
            this.GasActionAnyZ2 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 196:
            this.GasAlarmAnyZ1 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 197:
            this.GasAlarmAnyZ2 = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 198:
            this.grpNetwork = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 199:
            this.btnSpecificNode = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 200:
            this.btnAnyPanel = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 201:
            this.btnLocalPanel = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 202:
            this.rbtCoincidences = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            return;
            case 203:
            this.CoincidenceRules = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 204:
            this.rbNoCoinc = ((Microsoft.Windows.Controls.Ribbon.RibbonRadioButton)(target));
            return;
            case 205:
            this.rbDeviceCoinc = ((Microsoft.Windows.Controls.Ribbon.RibbonRadioButton)(target));
            return;
            case 206:
            this.rbMultipleZone = ((Microsoft.Windows.Controls.Ribbon.RibbonRadioButton)(target));
            return;
            case 207:
            this.cmbConcidenceLevel = ((Microsoft.Windows.Controls.Ribbon.RibbonComboBox)(target));
            return;
            case 208:
            this.rgLevel = ((Microsoft.Windows.Controls.Ribbon.RibbonGallery)(target));
            return;
            case 209:
            this.cmbItemLevel = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryCategory)(target));
            return;
            case 210:
            this.rbtDelaysAndTodTab = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            return;
            case 211:
            this.DelayTypes = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 212:
            this.cmbDelays = ((Microsoft.Windows.Controls.Ribbon.RibbonComboBox)(target));
            
            #line 873 "..\..\CauseAndEffectEditor.xaml"
            this.cmbDelays.AddHandler(System.Windows.Input.CommandManager.PreviewCanExecuteEvent, new System.Windows.Input.CanExecuteRoutedEventHandler(this.cmbDelays_PreviewCanExecute));
            
            #line default
            #line hidden
            return;
            case 213:
            this.rbgDelays = ((Microsoft.Windows.Controls.Ribbon.RibbonGallery)(target));
            
            #line 874 "..\..\CauseAndEffectEditor.xaml"
            this.rbgDelays.SelectionChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.rbgDelays_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 214:
            this.rbiStandardDelay = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 215:
            this.rbiFixedDelay = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 216:
            this.rbiExtendDelay = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 217:
            this.rbiNonSDelay = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 218:
            this.rbiNonSExtDelay = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 219:
            this.rbiStdExtendDelay = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 220:
            this.rbiNonSilExtendDelay = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 221:
            this.btnRemoveDelay = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 222:
            this.btnDelayInfo = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 223:
            this.rbgTOD = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 224:
            this.btnToDPrg = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 225:
            this.btnRemoveToD = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 226:
            this.rbtPanelOutputTab = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            return;
            case 227:
            this.rbgMiscOutput = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 228:
            this.Mutebuzzer = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 229:
            this.Silencsounders = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 230:
            this.ResetOutput = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 231:
            this.ExtendDelay = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 232:
            this.EndDelays = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 233:
            this.rbgActivatePanelFunc = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 234:
            this.ActivateFireOutput = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 235:
            this.ActivateFireProtection = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 236:
            this.cmbActivateCC = ((Microsoft.Windows.Controls.Ribbon.RibbonComboBox)(target));
            
            #line 920 "..\..\CauseAndEffectEditor.xaml"
            this.cmbActivateCC.AddHandler(System.Windows.Input.CommandManager.PreviewCanExecuteEvent, new System.Windows.Input.CanExecuteRoutedEventHandler(this.cmbActivateCC_PreviewCanExecute));
            
            #line default
            #line hidden
            return;
            case 237:
            this.rgActivateCC = ((Microsoft.Windows.Controls.Ribbon.RibbonGallery)(target));
            
            #line 921 "..\..\CauseAndEffectEditor.xaml"
            this.rgActivateCC.SelectionChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.RibbonGallery_SelectionChanged_ActivateCC);
            
            #line default
            #line hidden
            return;
            case 238:
            this.rbgcSounderC = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryCategory)(target));
            return;
            case 239:
            this.rbiSC1 = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 240:
            this.rbiSC2 = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 241:
            this.rbiSC3 = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 242:
            this.rbiSC4 = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 243:
            this.cmbCustomTones = ((Microsoft.Windows.Controls.Ribbon.RibbonComboBox)(target));
            
            #line 939 "..\..\CauseAndEffectEditor.xaml"
            this.cmbCustomTones.AddHandler(System.Windows.Input.CommandManager.PreviewCanExecuteEvent, new System.Windows.Input.CanExecuteRoutedEventHandler(this.cmbCustomTones_PreviewCanExecute));
            
            #line default
            #line hidden
            return;
            case 244:
            this.rbgCustomTones = ((Microsoft.Windows.Controls.Ribbon.RibbonGallery)(target));
            
            #line 940 "..\..\CauseAndEffectEditor.xaml"
            this.rbgCustomTones.SelectionChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.rbgCustomTV_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 245:
            this.rbgDisablePanelOutput = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 246:
            this.DisableSounder = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 247:
            this.rbgOutputFlagAndLogicalExp = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 248:
            this.OutputFlag = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 249:
            this.LogicalAnd = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 250:
            this.LogicalANDNOT = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 251:
            this.LogicalOR = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 252:
            this.NonFirePanelOutput = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 253:
            this.DayMode = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 254:
            this.NightMode = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 255:
            this.btnDayNight = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 256:
            this.btnNextToD = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 257:
            this.rbtAllzonesOutputTab = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            return;
            case 258:
            this.rbgActivateAllZones = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 259:
            this.ActivateZones = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 260:
            this.cmbOutputDevTypes = ((Microsoft.Windows.Controls.Ribbon.RibbonComboBox)(target));
            
            #line 1055 "..\..\CauseAndEffectEditor.xaml"
            this.cmbOutputDevTypes.AddHandler(System.Windows.Input.CommandManager.PreviewCanExecuteEvent, new System.Windows.Input.CanExecuteRoutedEventHandler(this.cmbOutputDevTypes_PreviewCanExecute));
            
            #line default
            #line hidden
            return;
            case 261:
            this.rgOutputDevTypes = ((Microsoft.Windows.Controls.Ribbon.RibbonGallery)(target));
            
            #line 1056 "..\..\CauseAndEffectEditor.xaml"
            this.rgOutputDevTypes.SelectionChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.rgOutputDevTypes_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 262:
            this.rbiAllOut = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 263:
            this.rbiStrobes = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 264:
            this.rbiSounders = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 265:
            this.rbiCtrls = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 266:
            this.rbiSoundersStrobes = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 267:
            this.rbiFireProt = ((Microsoft.Windows.Controls.Ribbon.RibbonGalleryItem)(target));
            return;
            case 268:
            this.cmbCustomTV = ((Microsoft.Windows.Controls.Ribbon.RibbonComboBox)(target));
            
            #line 1075 "..\..\CauseAndEffectEditor.xaml"
            this.cmbCustomTV.AddHandler(System.Windows.Input.CommandManager.PreviewCanExecuteEvent, new System.Windows.Input.CanExecuteRoutedEventHandler(this.cmbCustomTV_PreviewCanExecute));
            
            #line default
            #line hidden
            return;
            case 269:
            this.rbgCustomTV = ((Microsoft.Windows.Controls.Ribbon.RibbonGallery)(target));
            
            #line 1076 "..\..\CauseAndEffectEditor.xaml"
            this.rbgCustomTV.SelectionChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.rbgCustomTV_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 270:
            this.rbgThermalOnlyMode = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 271:
            this.ThermalOnlyZones = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 272:
            this.rbtEdit = ((Microsoft.Windows.Controls.Ribbon.RibbonTab)(target));
            return;
            case 273:
            this.rbgEditRule = ((Microsoft.Windows.Controls.Ribbon.RibbonGroup)(target));
            return;
            case 274:
            this.Copy = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 275:
            this.Cut = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 276:
            this.Paste = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 277:
            this.Delete = ((Microsoft.Windows.Controls.Ribbon.RibbonButton)(target));
            return;
            case 278:
            this.ViewGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 279:
            this.txtProjectExp = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 280:
            this.btnSelectNtw = ((System.Windows.Controls.Button)(target));
            return;
            case 281:
            this.btnLocal = ((System.Windows.Controls.Button)(target));
            return;
            case 282:
            this.tabLoopView = ((System.Windows.Controls.TabItem)(target));
            return;
            case 283:
            this.img = ((System.Windows.Controls.Image)(target));
            return;
            case 284:
            this.txtLoopView = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 285:
            this.tvLoops = ((System.Windows.Controls.TreeView)(target));
            
            #line 1162 "..\..\CauseAndEffectEditor.xaml"
            this.tvLoops.AddHandler(System.Windows.Controls.TreeViewItem.SelectedEvent, new System.Windows.RoutedEventHandler(this.tvLoops_Selected));
            
            #line default
            #line hidden
            return;
            case 286:
            this.mnuSetTrigger = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 287:
            this.mnuAlarm = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 288:
            this.mnuPreAlarm = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 289:
            this.mnuNonFireEvent = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 290:
            this.mnuThermalAlarm = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 291:
            this.mnuTechAlarm = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 292:
            this.mnuNonLatchFireAlarm = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 293:
            this.mnuGasAction1 = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 294:
            this.mnuGasAction2 = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 295:
            this.mnuGasAlarm1 = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 296:
            this.mnuGasAlarm2 = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 297:
            this.mnuSetOutEffect = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 298:
            this.mnuActivate = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 299:
            this.mnuDisable = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 300:
            this.tabZoneView = ((System.Windows.Controls.TabItem)(target));
            return;
            case 301:
            this.zoneimg = ((System.Windows.Controls.Image)(target));
            return;
            case 302:
            this.txtZoneView = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 303:
            this.dtgZones = ((System.Windows.Controls.DataGrid)(target));
            return;
            case 304:
            this.hdrPanel = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 305:
            this.hdrZone = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 306:
            this.hdrNtwZone = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 307:
            this.hdrZoneTxt = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 308:
            this.mnuSetTriggerZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 309:
            this.mnuAlarmZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 310:
            this.mnuPreAlarmZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 311:
            this.mnuFaultZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 312:
            this.mnuDisablementZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 313:
            this.mnuNonFireActZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 314:
            this.mnuThermalAlZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 315:
            this.mnuTechAlarmZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 316:
            this.mnuNonLatchFireAlarmZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 317:
            this.mnuFirstalarmZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 318:
            this.mnuGasAction1Z = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 319:
            this.mnuGasAction2Z = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 320:
            this.mnuGasAlarm1Z = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 321:
            this.mnuGasAlarm2Z = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 322:
            this.mnuOutEffectZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 323:
            this.mnuActivateZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 324:
            this.mnuDisableZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 325:
            this.mnuThermalOnlyZ = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 326:
            this.tabCellView = ((System.Windows.Controls.TabItem)(target));
            return;
            case 327:
            this.txtCellView = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 328:
            this.dtgCells = ((System.Windows.Controls.DataGrid)(target));
            return;
            case 329:
            this.hdrPanelC = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 330:
            this.hdrCell = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 331:
            this.mnuSetTriggerC = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 332:
            this.mnuAlarmC = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 333:
            this.mnuPreAlarmC = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 334:
            this.mnuNonFireC = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 335:
            this.mnuTechAlarmC = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 336:
            this.mnuGasAction1C = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 337:
            this.mnuGasAction2C = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 338:
            this.mnuGasAlarm1C = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 339:
            this.mnuGasAlarm2C = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 340:
            this.mnuSetOutEffectC = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 341:
            this.mnuActivateC = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 342:
            this.tabVopView = ((System.Windows.Controls.TabItem)(target));
            return;
            case 343:
            this.txtVopView = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 344:
            this.dtgVops = ((System.Windows.Controls.DataGrid)(target));
            return;
            case 345:
            this.hdrVOP = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 346:
            this.hdrtype = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 347:
            this.hdrSilenceable = ((System.Windows.Controls.DataGridCheckBoxColumn)(target));
            return;
            case 348:
            this.hdrVZone = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 349:
            this.hdrPanelAddress = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 350:
            this.hdrDesc = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 351:
            this.mnuSetOutEffectV = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 352:
            this.mnuActivateV = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 353:
            this.mnuDisableV = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 354:
            this.grdSplitter = ((System.Windows.Controls.GridSplitter)(target));
            
            #line 1530 "..\..\CauseAndEffectEditor.xaml"
            this.grdSplitter.MouseEnter += new System.Windows.Input.MouseEventHandler(this.grdSplitter_MouseEnter);
            
            #line default
            #line hidden
            
            #line 1531 "..\..\CauseAndEffectEditor.xaml"
            this.grdSplitter.MouseLeave += new System.Windows.Input.MouseEventHandler(this.grdSplitter_MouseLeave);
            
            #line default
            #line hidden
            return;
            case 355:
            this.CbeRulesGrid = ((System.Windows.Controls.DataGrid)(target));
            
            #line 1536 "..\..\CauseAndEffectEditor.xaml"
            this.CbeRulesGrid.SourceUpdated += new System.EventHandler<System.Windows.Data.DataTransferEventArgs>(this.CbeRulesGrid_SourceUpdated);
            
            #line default
            #line hidden
            
            #line 1537 "..\..\CauseAndEffectEditor.xaml"
            this.CbeRulesGrid.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.CbeRulesGrid_PreviewKeyDown);
            
            #line default
            #line hidden
            return;
            case 356:
            this.hdrRuleID = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 357:
            this.hdrEvent = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 358:
            this.hdrDelay = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 359:
            this.hdrToD = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 360:
            this.hdrEffect = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 361:
            this.hdrComments = ((System.Windows.Controls.DataGridTextColumn)(target));
            return;
            case 362:
            this.mnuCopy = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 363:
            this.mnuCut = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 364:
            this.mnuPaste = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 365:
            this.mnuDelete = ((System.Windows.Controls.MenuItem)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
