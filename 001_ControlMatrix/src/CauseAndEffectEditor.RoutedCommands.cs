/*
 * Declares the routed commands that the cause and effect editor's controls raise and handle, plus
 * a set of static flags shared by every editor. Each RoutedCommand carries no logic of its own:
 * executing it raises PreviewExecuted/Executed and CanExecute routed events from the command
 * target up the element tree until a CommandBinding for the same instance handles them. Because
 * bindings match on object identity, a command source and its handler must both reference these
 * exact static fields. The instances are created once, when the class is first used, and are
 * shared by every editor window in the process.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;

using DataAccessLayer;
using ControlMatrix.ViewModels;
using ControlMatrix.Model;

namespace ControlMatrix
{
    /// <summary>
    /// Cause and effect editor top control . This Control contains references to all the RoutedCommand which are handled by the user controls and the TabControl
    /// </summary>
    public partial class CauseAndEffectEditor : RibbonWindow
    {
        #region Static DataMembers used to identify commands and for command bindings
        /// <summary>
        /// These fields are not readonly; reassigning one after bindings are registered leaves
        /// those bindings tied to the old instance, so commands raised with the new instance would
        /// no longer reach them.
        /// </summary>
        public static RoutedCommand ExitFromDialogue = new RoutedCommand();
        /// <summary>
        /// Each command uses the parameterless constructor, so Name and OwnerType are empty and
        /// InputGestures starts empty; a keyboard shortcut only exists if an InputBinding or
        /// gesture is added for the instance.
        /// </summary>
        public static RoutedCommand SaveConfigCmd = new RoutedCommand();
        public static RoutedCommand SaveAsXlsCmd = new RoutedCommand();
        public static RoutedCommand PrintCbeCmd = new RoutedCommand();
        public static RoutedCommand DelayTypeHelpCmd = new RoutedCommand();
        public static RoutedCommand DeleteRuleCmd = new RoutedCommand();
        public static RoutedCommand CopyRuleCmd = new RoutedCommand();
        public static RoutedCommand CutRuleCmd = new RoutedCommand();
        /// <summary>
        /// When no binding on the route handles CanExecute, WPF reports the command as not
        /// executable, so buttons or menu items bound to it stay disabled.
        /// </summary>
        public static RoutedCommand PasteRuleCmd = new RoutedCommand();

        #region Input menu commands

        /// <summary>
        /// These are plain RoutedCommand, not RoutedUICommand, so they have no Text; a MenuItem
        /// bound to one does not get its header from the command and must set Header itself.
        /// </summary>
        public static RoutedCommand AnyPanelCmd = new RoutedCommand();
        public static RoutedCommand SelectPanelCmd = new RoutedCommand();
        public static RoutedCommand LocalPanelCmd = new RoutedCommand();
        public static RoutedCommand LocalPanelInputCmd = new RoutedCommand();
        public static RoutedCommand NtwPanelInputCmd = new RoutedCommand();

        /// <summary>
        /// A command source without an explicit CommandTarget routes from the element that has
        /// keyboard focus, so a handler is reached only if it sits on that element's ancestor
        /// chain.
        /// </summary>
        public static RoutedCommand EvacFromAnyPanelCmd = new RoutedCommand();
        public static RoutedCommand LoadNtwPanelsDataCmd = new RoutedCommand();
        public static RoutedCommand LoadLocalPanelsDataCmd = new RoutedCommand();
        public static RoutedCommand Evacuate = new RoutedCommand();
        public static RoutedCommand ResetPanelCmd = new RoutedCommand();
        public static RoutedCommand SilenceIn = new RoutedCommand();
        public static RoutedCommand WalkTestCmd = new RoutedCommand();

        /// <summary>
        /// Handlers get any CommandParameter set on the source through
        /// ExecutedRoutedEventArgs.Parameter, which lets one command serve several items if the
        /// handler tells them apart.
        /// </summary>
        public static RoutedCommand TrueInputCmd = new RoutedCommand();
        public static RoutedCommand UEReturnCmd = new RoutedCommand();
        public static RoutedCommand InputAnyFaultCmd = new RoutedCommand();
        public static RoutedCommand InputVasFaultCmd = new RoutedCommand();
        public static RoutedCommand InputDisablementCmd = new RoutedCommand();
        public static RoutedCommand DisableAlarmsCmd = new RoutedCommand();
        public static RoutedCommand InDisableRemFOutputCmd = new RoutedCommand();
        public static RoutedCommand Input1Cmd = new RoutedCommand();
        public static RoutedCommand Input2Cmd = new RoutedCommand();
        public static RoutedCommand InputFlagCmd = new RoutedCommand();
        public static RoutedCommand Sk1Cmd = new RoutedCommand();
        public static RoutedCommand Sk2Cmd = new RoutedCommand();
        public static RoutedCommand Sk3Cmd = new RoutedCommand();
        public static RoutedCommand Sk4Cmd = new RoutedCommand();

        /// <summary>
        /// Two fields are never aliases of each other even when their names are close; each
        /// instance needs its own CommandBinding to be handled.
        /// </summary>
        public static RoutedCommand BackupFireEventCmd = new RoutedCommand();
        public static RoutedCommand BackupFireLineCmd = new RoutedCommand();
        public static RoutedCommand MuteBuzzerCmd = new RoutedCommand();
        public static RoutedCommand SilenceAlarmsCmd = new RoutedCommand();
        public static RoutedCommand OtputPanelResetCmd = new RoutedCommand();
        public static RoutedCommand SetNightModeCmd = new RoutedCommand();
        public static RoutedCommand SetDayModeCmd = new RoutedCommand();
        public static RoutedCommand NextToDCmd = new RoutedCommand();
        public static RoutedCommand DayNightCmd = new RoutedCommand();
        public static RoutedCommand ExtendDelayCmd = new RoutedCommand();
        public static RoutedCommand EndDelayCmd = new RoutedCommand();
        public static RoutedCommand DisablealarmsOutCmd = new RoutedCommand();
        public static RoutedCommand DisableFireOutputCmd = new RoutedCommand();
        public static RoutedCommand DisableFireProtectionCmd = new RoutedCommand();
        public static RoutedCommand ActivateFireOutputCmd = new RoutedCommand();
        public static RoutedCommand ActivateFireProtectionCmd = new RoutedCommand();
        public static RoutedCommand OutputFlagCmd = new RoutedCommand();
        public static RoutedCommand ANDgateCmd = new RoutedCommand();
        public static RoutedCommand ANDNOTgateCmd = new RoutedCommand();
        public static RoutedCommand ORgateCmd = new RoutedCommand();

        /// <summary>
        /// WPF requeries CanExecute on input and focus changes, not when arbitrary state changes,
        /// so enabled states tied to editor data can lag until the next requery.
        /// </summary>
        public static RoutedCommand AlarmInputAnyZoneCmd = new RoutedCommand();
        public static RoutedCommand PreAlarmInputAnyZoneCmd = new RoutedCommand();
        public static RoutedCommand ThermalAlarmInputAnyZoneCmd = new RoutedCommand();
        public static RoutedCommand FaultInputAnyZoneCmd = new RoutedCommand();
        public static RoutedCommand DisablementInputAnyZoneCmd = new RoutedCommand();
        public static RoutedCommand NonFireActivationInputAnyZoneCmd = new RoutedCommand();
        public static RoutedCommand TechnicalAlarmAnyZoneCmd = new RoutedCommand();
        public static RoutedCommand GasAction1AnyZoneCmd = new RoutedCommand();
        public static RoutedCommand GasAction2AnyZoneCmd = new RoutedCommand();
        public static RoutedCommand GasAlarm1AnyZoneCmd = new RoutedCommand();
        public static RoutedCommand GasAlarm2AnyZoneCmd = new RoutedCommand();
        public static RoutedCommand FirstFireInputAnyZoneCmd = new RoutedCommand();
        public static RoutedCommand NonLatchedFireAlarmAnyZoneCmd = new RoutedCommand();
        /// <summary>
        /// All these flags start false and, being static, outlive any single editor window; a value
        /// set while one editor is open stays in place for the next editor opened in the same
        /// process unless code resets it.
        /// </summary>
        public static bool DeviceSelected = false;
        public static bool IsAuxInput = false;
        public static bool IsTechnAlarmInput = false;
        public static bool IsNonLatchedFireInput = false;
        /// <summary>
        /// If command availability depends on these flags, changing one from code may need
        /// CommandManager.InvalidateRequerySuggested so bound controls refresh at once.
        /// </summary>
        public static bool IsMultiCriteria = false;
        public static bool IsGasInterface = false;
        public static bool IsOutputDevice = false;
        public static bool IndicateOutputChannel = false;
        public static bool IsModule = false;
        public static bool IsSounder =false;

        /// <summary>
        /// Marking a CanExecute or Executed event as handled stops it from routing further up the
        /// tree, so an inner binding for one of these commands shadows any outer binding for the
        /// same instance.
        /// </summary>
        public static RoutedCommand ZoneInputCmd = new RoutedCommand();
        public static RoutedCommand ZoneInAlarmCmd = new RoutedCommand();
        public static RoutedCommand ZoneInPrealarmCmd = new RoutedCommand();
        public static RoutedCommand ZoneInThermalAlarmCmd = new RoutedCommand();
        public static RoutedCommand ZoneInFaultCmd = new RoutedCommand();
        public static RoutedCommand ZoneInDisableCmd = new RoutedCommand();
        public static RoutedCommand ZoneInNonFireEventCmd = new RoutedCommand();
        public static RoutedCommand ZoneInTechAlarmCmd = new RoutedCommand();
        public static RoutedCommand ZoneInGasAlarm1Cmd = new RoutedCommand();
        public static RoutedCommand ZoneInGasAlarm2Cmd = new RoutedCommand();
        public static RoutedCommand ZoneInGasAction1Cmd = new RoutedCommand();
        public static RoutedCommand ZoneInGasAction2Cmd = new RoutedCommand();
        public static RoutedCommand ZoneInFirstFireCmd = new RoutedCommand();
        public static RoutedCommand ZoneInNonLatchFireAlarmCmd = new RoutedCommand();
        /// <summary>
        /// A binding on an element that is not on the route of the current target never sees the
        /// command, even when it is registered in the same window.
        /// </summary>
        public static RoutedCommand NoCoincidenceCmd = new RoutedCommand();
        public static RoutedCommand DeviceCoincidenceCmd = new RoutedCommand();
        public static RoutedCommand ZoneCoincidenceCmd = new RoutedCommand();

        /// <summary>
        /// Several command sources may share one command instance; they all enable and disable
        /// together, since each asks the same CanExecute route from its own target.
        /// </summary>
        public static RoutedCommand ActivateOutputAnyZoneCmd = new RoutedCommand();
        public static RoutedCommand SetThermalOnlyAnyZoneCmd = new RoutedCommand();

        /// <summary>
        /// Executed handlers run on the UI thread during the routed event, so long work inside a
        /// handler blocks the editor until it returns.
        /// </summary>
        public static RoutedCommand OutputZoneCmd = new RoutedCommand();
        public static RoutedCommand ActivateOutputZoneCmd = new RoutedCommand();
        public static RoutedCommand SetThermalOnlyOutputZoneCmd = new RoutedCommand();
        public static RoutedCommand DisableOutputZoneCmd = new RoutedCommand();

        /// <summary>
        /// Calling Execute in code with a null target routes from the element that has keyboard
        /// focus; with no focused element the call does nothing.
        /// </summary>
        public static RoutedCommand DeviceInputCmd = new RoutedCommand();
        public static RoutedCommand DeviceInAlarmCmd = new RoutedCommand();
        public static RoutedCommand DeviceInPreAlarmCmd = new RoutedCommand();
        public static RoutedCommand DeviceAuxInputCmd = new RoutedCommand();
        public static RoutedCommand DeviceInThermalAlarmCmd = new RoutedCommand();
        public static RoutedCommand DeviceTechnAlarmCmd = new RoutedCommand();
        public static RoutedCommand DeviceNonLatchedFireAlarmCmd = new RoutedCommand();
        public static RoutedCommand DeviceGasAlarm1Cmd = new RoutedCommand();
        public static RoutedCommand DeviceGasAlarm2Cmd = new RoutedCommand();
        public static RoutedCommand DeviceGasAction1Cmd = new RoutedCommand();
        public static RoutedCommand DeviceGasAction2Cmd = new RoutedCommand();
        public static RoutedCommand DeviceOutputCmd = new RoutedCommand();
        public static RoutedCommand ActivateDeviceCmd = new RoutedCommand();
        public static RoutedCommand DisableDeviceCmd = new RoutedCommand();

        /// <summary>
        /// CanExecute raised from code with a null target likewise starts at the focused element,
        /// and returns false when nothing handles it.
        /// </summary>
        public static RoutedCommand CellInputCmd = new RoutedCommand();
        public static RoutedCommand CellInAlarmCmd = new RoutedCommand();
        public static RoutedCommand CellInPreAlarm = new RoutedCommand();
        public static RoutedCommand NonFireActivationCellCmd = new RoutedCommand();
        public static RoutedCommand TechAlarmCellCmd = new RoutedCommand();
        public static RoutedCommand ActivateCellCmd = new RoutedCommand();
        public static RoutedCommand CellInGasAlarm1Cmd = new RoutedCommand();
        public static RoutedCommand CellInGasAlarm2Cmd = new RoutedCommand();
        public static RoutedCommand CellInGasAction1Cmd = new RoutedCommand();
        public static RoutedCommand CellInGasAction2Cmd = new RoutedCommand();

        /// <summary>
        /// Static initializers in a partial class run in the type initializer, so every field here
        /// is ready before any static member of the class is first read.
        /// </summary>
        public static RoutedCommand VopCmd = new RoutedCommand();
        public static RoutedCommand ActivateVopCmd = new RoutedCommand();
        public static RoutedCommand DisableVopCmd = new RoutedCommand();

        /// <summary>
        /// Because the instances are static and shared, a binding added for them in one window does
        /// not serve another window; each element tree needs its own CommandBinding.
        /// </summary>
        public static RoutedCommand RemoveDelaysCmd = new RoutedCommand();
        public static RoutedCommand RemoveToDPrgCmd = new RoutedCommand();
        public static RoutedCommand SetTimeOfDayPrgCmd = new RoutedCommand();
        #endregion

        #endregion

    }
}
