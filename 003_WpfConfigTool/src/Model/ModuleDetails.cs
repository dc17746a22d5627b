using System.Linq;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// What a module type offers and the settings of one module: its channels beyond channel A, its
    /// input or output function, and which settings the loop view shows for it.
    /// </summary>
    public class ModuleDetails
    {
        /// <summary>
        /// The settings kept in tblModuleSpec, under columns of the same names.
        /// </summary>
        internal static readonly string[] TableFields =
        {
            "InputFunction", "OutputFunction", "LoopPowered", "ShortCC", "OpenCC", "AlarmDelay", "FaultDelay",
            "NonSilenceable", "Latched", "DisplayMode", "SensorRef1", "SensorRef2"
        };

        // Module types by what their base channel (A) does.
        private static readonly uint[] InputTypes = { 10, 11, 13, 30, 31, 32, 33, 34, 35, 36, 39, 40, 47, 48, 49, 50, 51 };
        private static readonly uint[] McpTypes = { 10, 30, 31 };
        private static readonly uint[] AspiratingTypes = { 49, 50, 51 };
        private static readonly uint[] SounderTypes = { 41, 42, 43, 44, 45, 46 };

        /// <summary>
        /// The settings of a new module of the type: loop powered, every other setting 0 or off,
        /// sounders with the sounder output function.
        /// </summary>
        public ModuleDetails(uint devTypeCode, int protocol)
        {
            switch (devTypeCode)
            {
                case 33: // two inputs
                case 49: // T-device: a second view sensor on channel B
                    NumOfInputCh = 1;
                    break;
                case 34: // two inputs, one output
                    NumOfInputCh = 1;
                    NumOfOutputCh = 1;
                    break;
                case 37: // six outputs
                case 38:
                    NumOfOutputCh = 5;
                    break;
                case 39: // ten inputs
                    NumOfInputCh = 9;
                    break;
                case 40: // six zone inputs
                    NumOfInputCh = 5;
                    break;
            }

            bool isInput = InputTypes.Contains(devTypeCode);
            ShowInputFunction = isInput && !McpTypes.Contains(devTypeCode) && !AspiratingTypes.Contains(devTypeCode) && devTypeCode != 47;
            ShowDisplayMode = ShowInputFunction;
            ShowPriority = isInput;
            ShowOutputfunc = !isInput;
            ShowNonsilenceable = !isInput;
            ShowLoopPowered = (devTypeCode == (uint)DeviceTypes.Type_CLIP_CMX || devTypeCode == (uint)DeviceTypes.Type_S200_MOD_1OP);
            SetBlinkRed = McpTypes.Contains(devTypeCode);
            SetNonBlink = SounderTypes.Contains(devTypeCode);
            ShowBlinkOps = !SetNonBlink;
            ShowSensorRef1 = AspiratingTypes.Contains(devTypeCode);
            ShowSensorRef2 = (devTypeCode == (uint)DeviceTypes.Type_S200_ASD12);

            LoopPowered = true;
            OutputFunction = (byte)(SetNonBlink ? 1 : 0);
        }

        #region Type

        /// <summary>
        /// Input channels after channel A (sub addresses 2 on), then NumOfOutputCh output channels.
        /// </summary>
        public byte NumOfInputCh { get; private set; }

        public byte NumOfOutputCh { get; private set; }

        public bool ShowInputFunction { get; private set; }

        public bool ShowOutputfunc { get; private set; }

        public bool ShowDisplayMode { get; private set; }

        public bool ShowPriority { get; private set; }

        public bool ShowNonsilenceable { get; private set; }

        public bool ShowLoopPowered { get; private set; }

        public bool ShowBlinkOps { get; private set; }

        /// <summary>
        /// Manual call points blink red.
        /// </summary>
        public bool SetBlinkRed { get; private set; }

        /// <summary>
        /// Sounders have no LED to blink.
        /// </summary>
        public bool SetNonBlink { get; private set; }

        /// <summary>
        /// Aspirating detectors name the view sensors they use.
        /// </summary>
        public bool ShowSensorRef1 { get; private set; }

        public bool ShowSensorRef2 { get; private set; }

        #endregion

        #region Settings

        /// <summary>
        /// Index into the input function list: alarm, fault, auxiliary, technical alarm, local
        /// silence, non-latched fire (see also InputFunct).
        /// </summary>
        public byte InputFunction { get; set; }

        /// <summary>
        /// Index into the output function list: control, sounder, fire protection, strobe, fire
        /// routing.
        /// </summary>
        public byte OutputFunction { get; set; }

        public bool LoopPowered { get; set; }

        public bool ShortCC { get; set; }

        public bool OpenCC { get; set; }

        public byte AlarmDelay { get; set; }

        public byte FaultDelay { get; set; }

        public bool NonSilenceable { get; set; }

        public bool Latched { get; set; }

        public bool DisplayMode { get; set; }

        /// <summary>
        /// Addresses of the view sensors an aspirating detector uses.
        /// </summary>
        public byte SensorRef1 { get; set; }

        public byte SensorRef2 { get; set; }

        #endregion

        internal ModuleDetails Copy()
        {
            return (ModuleDetails)MemberwiseClone();
        }
    }
}
