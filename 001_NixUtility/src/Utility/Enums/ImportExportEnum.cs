namespace Utility.Enums
{
    /// <summary>
    /// Whether a settings file is read in or written out.
    /// </summary>
    public enum ImportExportEnum
    {
        Import,
        Export
    }
}
