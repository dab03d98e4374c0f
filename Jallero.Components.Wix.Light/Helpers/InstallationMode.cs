namespace Jallero.Components.Wix.Light.Helpers
{
    /// <summary>
    /// What the wizard does; Install is the default.
    /// </summary>
    public enum InstallationMode
    {
        Install,
        Upgrade,
        Repair,
        Customize,
        Uninstall,
        Cancel
    }
}
