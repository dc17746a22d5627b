namespace ControlMatrix.Model
{
    /// <summary>
    /// Panel types as stored in tblPanels.PanelType.
    /// </summary>
    public enum PanelTypes : byte
    {
        Pearl = 1,
        ID2000 = 2,
        ID3000 = 3
    }

    /// <summary>
    /// Network type of a panel (tblPanels.NetworkType): 0 for a stand-alone panel, 2 for a node of a
    /// panel network.
    /// </summary>
    public enum ESystemType
    {
        Standalone = 0,
        NtwNode = 2
    }

    /// <summary>
    /// Event codes of a rule's input (InputRule.EventID). The gas interface events, 7 to 10, are in
    /// ERuleInput.
    /// </summary>
    public static class EventType
    {
        public const byte Alarm = 0;
        public const byte PreAlarm = 1;
        public const byte Fault = 2;
        public const byte Disablement = 3;
        public const byte NonFireActivation = 4;
        public const byte ThermalAlarm = 5;
        public const byte TechnicalAlarm = 6;
        public const byte FirstAlarm = 11;
        public const byte NonLatchFireAlarm = 12;
    }

    /// <summary>
    /// Gas interface events of a rule's input, numbered after the other event codes.
    /// </summary>
    public enum ERuleInput
    {
        GasAlarm1 = 7,
        GasAlarm2 = 8,
        GasAction1 = 9,
        GasAction2 = 10
    }

    /// <summary>
    /// Action codes of a rule's output (OutputRule.ActionCode).
    /// </summary>
    public static class VariableOutput
    {
        public const byte Activate = 0;
        public const byte Disable = 1;
        public const byte ThermalOnly = 2;
    }

    /// <summary>
    /// Device type filters of a rule: the input's device subtype (InputRule.DeviceSubType) and the
    /// output's device type (OutputRule.DeviceType). Zero is no filter.
    /// </summary>
    public static class ByteCode
    {
        public const byte AnyInput = 0;
        public const byte Ionisation = 1;
        public const byte Optical = 2;
        public const byte AnySensor = 3;
        public const byte CallPoint = 4;
        public const byte View = 5;
        public const byte SmokeHeat = 6;
        public const byte SensorAndCallPoint = 7;
        public const byte ViewOther = 8;
        public const byte Quad = 9;
        public const byte MultiSensor = 10;
        public const byte ThermalSensor = 15;

        public const byte AllOutputs = 0;
        public const byte Strobes = 1;
        public const byte Sounders = 2;
        public const byte ControlModules = 3;
        public const byte SoundersAndStrobes = 4;
        public const byte FireProtection = 5;
    }
}
