/*
 * Lists the device kinds as an enum with fixed integer codes, grouped by device family under short
 * comments. Zero is reserved for an unset device.
 */
namespace ControlMatrix.Model
{
    /// <summary>
    /// Each member's number is assigned explicitly, so reordering or inserting members leaves
    /// existing codes unchanged. Casting an integer that has no member, such as 9 or 15, gives an
    /// unnamed value rather than an error.
    /// </summary>
    public enum DeviceTypes
    {
        /// <summary>
        /// Zero is the default for any enum field, so a device field that is never assigned reads
        /// as NotConfigured.
        /// </summary>
        NotConfigured = 0,

        //clip devices
        CLIPThermalDet = 1,
        CLIPIonisationDet = 2,
        CLIPPhotoDetector = 3,
        CLIPVIEWDetector = 4,
        CLIPLaserDetector = 5,
        CLIPMultiDetector = 6,
        CLIPSMART4Detector = 7,
        CLIP420MaGas = 8,
        /// <summary>
        /// The numbering skips 9 here.
        /// </summary>
        CLIPManCallPoint = 10,
        CLIPMonitorModule = 11,
        CLIPControlModule = 12,
        CLIPConvZoneIF = 13,
        CLIPLoopBooster = 14,

        //1902,1903,1453
        Ionisation = 20,
        PhotoDetector = 21,
        PhotoThermalDet = 22,
        SMART4Detector = 23,
        SMART3Detector = 24,
        ThermalStatic = 25,
        ThermalRateOfRise = 26,
        ThermalHighTemp = 27,

        //physical monitor modules
        SingleOutputModule = 28,
        SingleOutput240V = 29,
        ManualCallPoint = 30,
        ManualCallPointOD = 31,
        SingleInputModule = 32,
        DualInputModule = 33,
        DualIPSingleOP = 34,
        ConvZoneInterface = 35,
        SingleInputMini = 36,

        //physical control modules
        SixWayRelayModule = 37,
        SixWayRelaySuprd = 38,
        TenWayInputModule = 39,
        SixWayConvZoneIF = 40,

        //wireless devices
        AWS32WMSounder = 41,
        AWSB32WmsndrStrb = 42,
        AWBWMStrobe = 43,
        ABS32BaseSounder = 44,
        ABS32BaseSdrSt = 45,
        ABBBaseStrobe = 46,

        BeamDetector = 47,

        ConvZoneIFRes = 48,
        ASD22FAASTLT = 49,
        ASD11FAASTLT = 50,
        ASD12FAASTLT = 51,

        //wireless Gateway
        WirelessGateway = 52,

        WirelessPhotoSensor = 53,
        WirelessMCP = 54,
        WirelessThermalStatic = 55,
        WirelessThermalRateOfRise = 56,
        WirelessOptical = 57,
        /// <summary>
        /// This is the highest code, 58.
        /// </summary>
        WirelessRepeater = 58,
    }
}
