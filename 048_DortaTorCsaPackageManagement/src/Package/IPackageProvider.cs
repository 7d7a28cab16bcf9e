using DortaTor.Csa.Package;
using NuGet.Common;
using NuGet.PackageManagement;
using NuGet.Packaging.Core;
using NuGet.Protocol.Core.Types;
using NuGet.Resolver;
using System;
using System.Linq;
using System.Runtime;

namespace DortaTor.Csa.PackageManagement.Package
{
    /// <summary>
    /// Package action to take
    /// </summary>
    public enum PackageProviderAction
    {
        Install,
        Uninstall,
        Update,
        None,
        /// <summary>Removes every installed version of the package.</summary>
        UninstallAll,
        /// <summary>Removes every installed version of the package and installs the plug-in its tags name as its replacement.</summary>
        UninstallAndReplace
    }

    /// <summary>
    /// Item object defining a single action from physical spit/preprocess phase
    /// </summary>
    public class PackageProviderActionItem
    {
        /// <summary>
        /// Required data for specific package provider action
        /// </summary>
        /// <param name="packageinfo">package identifiation</param>
        /// <param name="action">action type <see cref="PackageProviderAction"/></param>
        internal PackageProviderActionItem(IPackageInfo packageinfo, PackageProviderAction action)
        {
            // Only the package description is checked; the action needs no check because every
            // enum value, None included, is a valid step.
            packageinfo.AssertNotNull(nameof(packageinfo));

            PackageInfo = packageinfo;
            Action = action;
        }

        /// <summary>
        /// Both values are set only by the internal constructor and never change afterwards, so a
        /// created item always carries a non-null package description.
        /// </summary>
        public IPackageInfo PackageInfo { get; private set; }
        public PackageProviderAction Action { get; private set; }
    }
}
