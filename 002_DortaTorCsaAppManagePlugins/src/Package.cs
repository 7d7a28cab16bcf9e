/*
 * Holds one package's metadata and its installed and update-available flags as plain settable
 * properties, so XmlSerializer can fill it and command classes can copy or update it field by
 * field.
 */
using System.Collections.Generic;
using DortaTor.Csa.App.Manage.Plugins.Interfaces;

namespace DortaTor.Csa.App.Manage.Plugins
{
    public sealed class Package : IPackage
    {
        #region IPackage implementation

        public string PackageName { get; set; }

        public string Title { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        public List<string> Dependencies { get; set; }

        public string Tags { get; set; }

        public bool IsInstalled { get; set; }

        public bool IsNewVersionAvailable { get; set; }

        #endregion
    }
}
