namespace DortaTor.Csa.PackageManagement.Package
{
    using System.ComponentModel;

    /// <summary>
    /// State of a package, and the package list a filter shows.
    /// </summary>
    public enum PackageState
    {
        None,
        Any,
        Installed,
        Available,
        [Description("Update Available")]
        Updateable,
        Updates,
        Update = Updates
    }
}
