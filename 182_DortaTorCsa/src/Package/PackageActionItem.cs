/*
 * Pairs a package's info with the action to apply to it; both values are fixed once the item is
 * constructed.
 */
using System;
using DortaTor.Csa;

namespace DortaTor.Csa.Package
{
    public class PackageActionItem
    {
        /// <summary>
        /// Internal, so only code in this assembly can create items.
        /// </summary>
        internal PackageActionItem(IPackageInfo packageinfo, PackageAction action)
        {
            packageinfo.AssertNotNull("packageinfo");
            this.PackageInfo = packageinfo;
            this.Action = action;
        }

        public IPackageInfo PackageInfo { get; private set; }
        public PackageAction Action { get; private set; }
    }
}
