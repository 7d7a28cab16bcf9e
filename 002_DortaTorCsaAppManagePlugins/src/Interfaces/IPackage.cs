using System.Collections.Generic;

namespace DortaTor.Csa.App.Manage.Plugins.Interfaces
{
    /// <summary>
    /// All data values are public and with set/get 
    /// methods to aid with serialization to and from xml
    /// </summary>
    public interface IPackage
    {
        string PackageName { get; set; }

        string Title { get; set; }

        string Version { get; set; }

        string Description { get; set; }

        /// <summary>
        /// May be null after deserialization; IsMatch swaps null for an empty list.
        /// </summary>
        List<string> Dependencies { get; set; }

        string Tags { get; set; }

        bool IsInstalled { get; set; }

        /// <summary>
        /// Taken from repository data; not worked out by this type.
        /// </summary>
        bool IsNewVersionAvailable { get; set; }
    }
}
