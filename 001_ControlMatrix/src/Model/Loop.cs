using System.Collections.ObjectModel;

namespace ControlMatrix.Model
{
    /// <summary>
    /// A loop of a panel in the loop tree, holding its devices.
    /// </summary>
    public class Loop
    {
        public Loop(byte loopNum)
        {
            LoopNum = loopNum;
            Devices = new ObservableCollection<Device>();
        }

        public byte LoopNum { get; private set; }
        public string Desc { get { return CeStrings.txtLoop + " " + LoopNum; } }
        public ObservableCollection<Device> Devices { get; private set; }
    }

    /// <summary>
    /// A loop device (a tblDevices row with Channel 0 or 1). Channel is 1 for a module whose
    /// channel A is the device itself; its further channels, B onwards, are in Channels.
    /// </summary>
    public class Device
    {
        public Device()
        {
            Channels = new ObservableCollection<Channel>();
        }

        public byte LoopNum { get; set; }
        public byte Address { get; set; }
        public byte Channel { get; set; }
        public byte PanelAddress { get; set; }
        /// <summary>
        /// A DeviceTypes code.
        /// </summary>
        public byte DeviceType { get; set; }
        public bool IsModule { get; set; }
        public string Description { get; set; }
        public ObservableCollection<Channel> Channels { get; private set; }

        /// <summary>
        /// The device as rule descriptions name it: loop/address and its text.
        /// </summary>
        public string DeviceText
        {
            get { return string.Format("{0}/{1} {2}", LoopNum, Address, Description).Trim(); }
        }

        /// <summary>
        /// The device's channel A as rule descriptions name it.
        /// </summary>
        public string ChannelAText
        {
            get { return string.Format("{0}/{1}A {2}", LoopNum, Address, Description).Trim(); }
        }

        /// <summary>
        /// Text of the device in the loop tree.
        /// </summary>
        public string Desc
        {
            get { return string.Format("{0}{1} - {2}", Address, Channel == 1 ? "A" : string.Empty, (DeviceTypes)DeviceType); }
        }

        public bool IsMultiCriteria()
        {
            switch ((DeviceTypes)DeviceType)
            {
                case DeviceTypes.CLIPMultiDetector:
                case DeviceTypes.CLIPSMART4Detector:
                case DeviceTypes.PhotoThermalDet:
                case DeviceTypes.SMART3Detector:
                case DeviceTypes.SMART4Detector:
                    return true;
            }
            return false;
        }

        public bool IsGasInterface()
        {
            return (DeviceTypes)DeviceType == DeviceTypes.CLIP420MaGas;
        }

        /// <summary>
        /// Input modules, whose inputs give auxiliary and technical alarm inputs.
        /// </summary>
        public bool IsAuxInput()
        {
            return IsInputType(DeviceType);
        }

        public bool IsTechnAlarmInput()
        {
            return IsInputType(DeviceType);
        }

        public bool IsOutputDevice()
        {
            switch ((DeviceTypes)DeviceType)
            {
                case DeviceTypes.CLIPControlModule:
                case DeviceTypes.SingleOutputModule:
                case DeviceTypes.SingleOutput240V:
                case DeviceTypes.DualIPSingleOP:
                case DeviceTypes.SixWayRelayModule:
                case DeviceTypes.SixWayRelaySuprd:
                    return true;
            }
            return IsSounder();
        }

        public bool IsSounder()
        {
            return DeviceType >= (byte)DeviceTypes.AWS32WMSounder && DeviceType <= (byte)DeviceTypes.ABBBaseStrobe;
        }

        internal static bool IsInputType(byte deviceType)
        {
            switch ((DeviceTypes)deviceType)
            {
                case DeviceTypes.CLIPMonitorModule:
                case DeviceTypes.SingleInputModule:
                case DeviceTypes.DualInputModule:
                case DeviceTypes.DualIPSingleOP:
                case DeviceTypes.SingleInputMini:
                case DeviceTypes.TenWayInputModule:
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A further channel of a module (a tblDevices row with Channel 2 or more, its sub-address).
    /// </summary>
    public class Channel
    {
        public byte LoopNum { get; set; }
        public byte Address { get; set; }
        public byte SubAddress { get; set; }
        public byte PanelAddress { get; set; }
        public string Description { get; set; }
        public bool IsInput { get; set; }

        /// <summary>
        /// True for an output channel, whose sub-address an activation names.
        /// </summary>
        public bool IndicateOtputChannel { get { return !IsInput; } }

        public string ChannelName { get { return ((char)('A' + SubAddress - 1)).ToString(); } }

        public string DeviceText
        {
            get { return string.Format("{0}/{1}{2} {3}", LoopNum, Address, ChannelName, Description).Trim(); }
        }

        public string Desc
        {
            get { return string.Format("{0}{1} {2}", Address, ChannelName, Description).Trim(); }
        }
    }
}
