namespace WpfConfigTool.Model
{
    /// <summary>
    /// Current loop module types, as tblModuleSpec.DeviceType holds them.
    /// </summary>
    internal enum ModuleTypes
    {
        Curr20ma,
        MonitorCurr20ma,
        MonitorCurr4to20ma
    }
}
