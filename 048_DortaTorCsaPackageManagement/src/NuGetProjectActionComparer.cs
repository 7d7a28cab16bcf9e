/*
 * Treats two NuGet project actions as the same when they target the same package identity with the
 * same action type, so an install and an uninstall of one package are different.
 */
using System.Collections.Generic;
using NuGet.PackageManagement;

namespace DortaTor.Csa.PackageManagement
{
    /// <summary>
    /// A comparer for NuGetProjectActions.
    /// </summary>
    public class NuGetProjectActionComparer : IEqualityComparer<NuGetProjectAction>
    {
        /// <inheritdoc/>
        public bool Equals(NuGetProjectAction x, NuGetProjectAction y)
        {
            bool areActionTypesEqual = x.PackageIdentity.Equals(y.PackageIdentity);
            bool arePackagesEqual = x.NuGetProjectActionType == y.NuGetProjectActionType;
            
            return areActionTypesEqual && arePackagesEqual;
        }

        /// <inheritdoc/>
        public int GetHashCode(NuGetProjectAction obj)
        {
            // Hashes the same two values that Equals compares; both methods expect non-null
            // actions.
            return obj.PackageIdentity.CombineHash(obj.NuGetProjectActionType);
        }
    }
}
