namespace WpfConfigTool.Model
{
    /// <summary>
    /// Input function codes of a module input that lie beyond the six of the input function list
    /// (alarm, fault, auxiliary, technical alarm, local silence, non-latched fire). Legacy module
    /// types count Disabled and SCI one higher.
    /// </summary>
    internal enum InputFunct : byte
    {
        Is_Disabled = 6,
        Is_SCI = 7,
        Is_50ms_Timed_Opiut_For_Fire_Device = 8
    }
}
