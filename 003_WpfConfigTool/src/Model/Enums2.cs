namespace WpfConfigTool.Model
{
    public enum CommunicationDialogResult
    {
        Yes = 0,
        No = 1,
        Cancel = 2
    };

    // Used by display filter to indicate who to show hints events on in filter dialog.
    public enum DisplayFilterType
    { 
        Panel = 0,
        Zone = 1, 
        ControlEvent = 2,
    };

    internal enum ZoneType
    {
        /// <summary>
        /// 0 is also the value of an unset ZoneType field.
        /// </summary>
        Not_Defined = 0,	// not defined
        SensorsOnly = 1,		// all sensors
        ModulesOnly = 2,		// all modules
        MCPsOnly = 3,		// MCP devices

    };

    /// <summary>
    /// Values are not level numbers: Level2 is 3, and the confirmation variants sit between.
    /// </summary>
    public enum PanelAccessSecurityLevel
    {
        Disabled = 0,
        Level1 = 1,
        Level1TickConfirmation = 2,
        Level2 = 3,
        Level2TickConfirmation = 4,
        Level2CodeConfirmation = 5
    };

}
