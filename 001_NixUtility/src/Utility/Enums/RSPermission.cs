namespace Utility.Enums
{
    /// <summary>
    /// What the device does when unattended remote support asks to connect.
    /// </summary>
    public enum RSPermission
    {
        Allow,
        Deny,
        Prompt
    }
}
