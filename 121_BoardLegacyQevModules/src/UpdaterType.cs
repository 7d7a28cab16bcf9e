namespace Board.LegacyQevModules
{
    /// <summary>
    /// The kind of updater associated with a module.
    /// </summary>
    public enum UpdaterType
    {
        Generic = 0,
        Module = 1,
        None = 2,
        Unspecified = 3,
    }
}
