/*
 * Installs, removes and merges package lists by calling NuGetPackagesDataProvider, and gathers the
 * text lines that install and remove steps produce. Installing refreshes every dependency by
 * removing and reinstalling it. Removing everything also empties the provider's shared
 * LoadedPackages map. Merging updates an existing Packages list in place from a repository list,
 * matching names without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.App.Manage.Plugins.DataProvider;

namespace DortaTor.Csa.App.Manage.Plugins.NuGetPackageLib
{
    internal static class NuGetPackageCommand
    {
        /// <summary>
        /// Result lines follow repository order; a dependency named by several packages is removed
        /// and reinstalled once for each of them.
        /// </summary>
        public static List<string> InstallAllPackages()
        {
            var textResults = new List<string>();

            var allNamesInRepositoryRepository = NuGetPackagesDataProvider.GetRepositoryPackages(true);

            foreach (var package in allNamesInRepositoryRepository)
            {
                textResults.AddRange(InstallPackageAndDependants(package.PackageName));
            }

            return textResults;
        }

        /// <summary>
        /// The package itself is installed first, then each name RefreshDependenciesList reports is
        /// removed locally and installed again, so dependencies are refreshed even if already
        /// present. searchPattern goes to that call unchanged.
        /// </summary>
        public static List<string> InstallPackageAndDependants(string packageName, string searchPattern = "")
        {
            var textResults = new List<string>();

            textResults.AddRange(NuGetPackagesDataProvider.InstallPackage(packageName));

            var nameOfDependencies = NuGetPackagesDataProvider.RefreshDependenciesList(packageName, searchPattern);

            foreach (string dependencyPackageName in nameOfDependencies)
            {
                NuGetPackagesDataProvider.RemoveLocalPackage(dependencyPackageName);
                textResults.AddRange(NuGetPackagesDataProvider.InstallPackage(dependencyPackageName));
            }
            return textResults;

        }

        /// <summary>
        /// Each installed package is removed and its LoadedPackages entry, keyed by lowercased
        /// name, is dropped; the returned list has one "Removed" line per package.
        /// </summary>
        public static List<string> RemoveAllPackages()
        {
            var textResults = new List<string>();
            
            var packages = NuGetPackagesDataProvider.GetLocallyInstalledPackages();
            foreach (var package in packages)
            {
                var packageNameLower = package.PackageName.ToLower();
                textResults.AddRange(RemovePackage(package.PackageName));
                
                if (NuGetPackagesDataProvider.LoadedPackages.ContainsKey(packageNameLower))
                {
                    NuGetPackagesDataProvider.LoadedPackages.Remove(packageNameLower);
                }
            }
            // Clearing afterwards also empties entries whose key matched no locally installed
            // package.
            NuGetPackagesDataProvider.LoadedPackages.Clear();

            return textResults;
        }
        
        public static List<string> RemovePackage(string packageName)
        {
            var list = new List<string>();
            NuGetPackagesDataProvider.RemoveLocalPackage(packageName);
            list.Add("Removed " + packageName);
            return list;
        }

        /// <summary>
        /// A null or empty existing list returns the repository list itself; otherwise the
        /// repository is merged into the given list, which is changed and returned.
        /// </summary>
        public static Packages UpdatePackages(Packages existingPackages = null)
        {
            existingPackages = existingPackages ?? new Packages();

            var repository = NuGetPackagesDataProvider.GetRepositoryPackages(true);

            if (existingPackages.Count == 0)
            {
                return repository;
            }

            return RefreshListFromRepository(existingPackages, repository);
        }

        /// <summary>
        /// Names already in packagesToUpdate are refreshed in place and new names are appended, so
        /// the caller's list is mutated and the same instance is returned.
        /// </summary>
        internal static Packages RefreshListFromRepository(Packages packagesToUpdate, Packages repository)
        {
            foreach (var item in repository)
            {
                // Matching is by whole name, ignoring case, both here and in the loop below.
                var bFoundName = FindPackageName(item.PackageName, packagesToUpdate);
                if (bFoundName)
                {
                    foreach (var oldItem in packagesToUpdate)
                    {
                        // Whole-name match: "Core" does not update an existing "Core.Extras".
                        if (oldItem.PackageName.ToLower() == item.PackageName.ToLower())
                        {
                            // Example: installed 1.2 and repository 1.10 both parse, 1.2 < 1.10,
                            // so the entry takes version 1.10 and its flags; an equal or older
                            // repository version leaves the entry, IsInstalled included,
                            // unchanged.
                            bool isNewer = CompareVersions(oldItem.Version, item.Version) < 0;
                            if ((oldItem.IsInstalled != item.IsInstalled) ||
                                (oldItem.IsNewVersionAvailable != item.IsNewVersionAvailable) ||
                                (oldItem.Version != item.Version))
                            {
                                // Versions compare numerically when both parse, so "10.0" is
                                // taken as newer than "9.0".
                                if (isNewer)
                                {
                                    oldItem.Version = item.Version;
                                    oldItem.IsInstalled = item.IsInstalled;
                                    oldItem.IsNewVersionAvailable = item.IsNewVersionAvailable;
                                }
                            }

                            // Details are copied whenever the repository version was newer
                            // before the step above.
                            if (isNewer)
                            {
                                oldItem.Dependencies = item.Dependencies;
                                oldItem.Description = item.Description;
                                oldItem.Tags = item.Tags;
                            }
                        }

                    }
                }
                else
                {
                    // The repository object itself is appended, not a copy, so later changes
                    // through either list affect the same Package.
                    packagesToUpdate.Add(item);
                }

            }
            return packagesToUpdate;
        }

        private static bool FindPackageName(string packageName, Packages packageList)
        {
            var target = packageName.ToLower();
            return packageList.Any(item => item.PackageName.ToLower() == target);
        }

        /// <summary>
        /// Falls back to ordinal comparison when either string fails to parse as System.Version,
        /// e.g. "1.0-beta"; a null string there sorts before any non-null one.
        /// </summary>
        private static int CompareVersions(string left, string right)
        {
            Version leftVersion, rightVersion;
            if (Version.TryParse(left, out leftVersion) && Version.TryParse(right, out rightVersion))
            {
                return leftVersion.CompareTo(rightVersion);
            }
            return string.CompareOrdinal(left, right);
        }
    }
}
