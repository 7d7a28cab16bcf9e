/*
 * Implements the package commands on top of NuGetPackageCommand and NuGetPackagesDataProvider,
 * configuring the provider once per process in the constructor. Search terms pass through
 * GetSearchPattern, which trims them and treats blank or "all" as match-everything; Remove and
 * Install then act on every package or on the single named one. Listing methods copy matching
 * provider packages, filtered by IsMatch, into fresh Package objects, and Version reports whether
 * any installed package is older than its repository entry. Most public commands log a failure to
 * Trace and rethrow it; ListAlreadyInstalledPackages returns an empty list instead.
 */
using DortaTor.Csa.App.Manage.Plugins.DataProvider;
using DortaTor.Csa.App.Manage.Plugins.Interfaces;
using DortaTor.Csa.App.Manage.Plugins.NuGetPackageLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DortaTor.Csa.App.Manage.Plugins
{
    public sealed class PackageCommand : IPackageCommand
    {
        #region class scope fields
        /// <summary>
        /// Static, so the first PackageCommand created configures the provider and every later
        /// instance reuses that configuration whatever paths it is given. If Configure throws, the
        /// flag stays false and the next constructor tries again.
        /// </summary>
        private static bool isConfigured = false;
        #endregion

        #region private methods
        /// <summary>
        /// UpdatePackages with no existing list hands back the whole repository unmerged, which is
        /// then narrowed by searchPattern into copied Package objects.
        /// </summary>
        private static Packages GetRepositoryPackagesList(string searchPattern = "")
        {
            Trace.WriteLine("GetRepositoryPackagesList(" + searchPattern + ")");
            var packages = NuGetPackageCommand.UpdatePackages(); 
            return ApplySearchPattern(packages, searchPattern);
        }

        /// <summary>
        /// Copies each repository package that IsMatch accepts, installed or not; IsMatch first
        /// replaces null fields on the provider's own objects, so those changes outlive this list.
        /// </summary>
        private static Packages GetRepositoryPackages(string searchPattern = "")
        {

            Trace.WriteLine("GetRepositoryPackages(" + searchPattern + ")");
            var packages = new Packages();
            var repository = NuGetPackagesDataProvider.GetRepositoryPackages(true);
            foreach (var package in repository)
            {
                if (IsMatch(package, searchPattern))
                {
                    packages.Add(new Package()
                    {
                         Dependencies = package.Dependencies,
                         Description = package.Description,
                         IsInstalled = package.IsInstalled,
                         IsNewVersionAvailable = package.IsNewVersionAvailable,
                         PackageName = package.PackageName,
                         Tags = package.Tags,
                         Title = package.Title,
                         Version = package.Version
                    });
                }
            }

            return packages;
        }

        /// <summary>
        /// With findUpdates the installed list is merged with the repository first, which also
        /// appends packages not installed; passing true for careAboutIfInstalled then drops every
        /// entry whose IsInstalled is false, leaving installed ones with any newer versions found.
        /// </summary>
        private static Packages GetInstalledPackages(string searchPattern, bool findUpdates = false)
        {
            Trace.WriteLine("GetInstalledPackages(" + searchPattern + ")");
            var packages = NuGetPackagesDataProvider.GetLocallyInstalledPackages();

            return ApplySearchPattern(findUpdates ? NuGetPackageCommand.UpdatePackages(packages) : packages, searchPattern, true);
        }

        /// <summary>
        /// Returns new Package objects, so callers can change their fields without touching the
        /// source list, though each copy shares its Dependencies list with the original.
        /// </summary>
        private static Packages ApplySearchPattern(Packages packages, string searchPattern = "", bool careAboutIfInstalled = false)
        {
            var packageList = new Packages();

            // The pre-filter keeps every named package; IsMatch then tests the pattern against
            // name, description, tags, dependencies and version.
            var items = packages.FindAll(p => p.PackageName != null);

            foreach (var package in items)
            {
                if (!careAboutIfInstalled || (package.IsInstalled))
                {
                    if (IsMatch(package, searchPattern))
                    {
                        packageList.Add(new Package
                        {
                            Dependencies = package.Dependencies,
                            Description = package.Description,
                            IsInstalled = package.IsInstalled,
                            IsNewVersionAvailable = package.IsNewVersionAvailable,
                            PackageName = package.PackageName,
                            Tags = package.Tags,
                            Title = package.Title,
                            Version = package.Version
                        });
                    }
                }
            }

            return packageList;
        }

        /// <summary>
        /// Null fields of the package are replaced with empty values in place before testing.
        /// Matching is a case-sensitive substring test: "json" does not match "Json.Tools", while
        /// "2.1" matches version "12.1.0".
        /// </summary>
        private static bool IsMatch(Package package, string searchText = "")
        {
            var dependencyMatch = false;
            package.Dependencies = package.Dependencies ?? new List<string>();
            package.Description = package.Description ?? string.Empty;
            package.PackageName = package.PackageName ?? string.Empty;
            package.Tags = package.Tags ?? string.Empty;
            package.Version = package.Version ?? string.Empty;

            // A blank or "all" pattern already matches, so the dependency scan runs only for a
            // real pattern; any dependency containing it counts.
            if (!IsSearchForAny(searchText) && (package.Dependencies.Count > 0))
            {
                foreach (var dependency in package.Dependencies)
                {
                    if (dependency.Contains(searchText))
                    {
                        dependencyMatch = true;
                        break;
                    }
                }
            }

            var match = IsSearchForAny(searchText) || dependencyMatch ||
                       package.Description.Contains(searchText) ||
                       package.PackageName.Contains(searchText) ||
                       package.Tags.Contains(searchText) ||
                       package.Version.Contains(searchText);

            return match;
        }

        /// <summary>
        /// Example: " All " becomes empty and " Core " becomes "Core"; only the trimmed word all,
        /// in any case, means everything, and null input returns empty.
        /// </summary>
        private static string GetSearchPattern(string searchTerms)
        {
            if (string.IsNullOrWhiteSpace(searchTerms) ||
                searchTerms.Trim().ToLower() == "all")
            {
                searchTerms = string.Empty;
            }

            return searchTerms.Trim();
        }

        /// <summary>
        /// True for null, blank and "all".
        /// </summary>
        private static bool IsSearchForAny(string searchTerms)
        {
            return string.IsNullOrWhiteSpace(GetSearchPattern(searchTerms));
        }

        /// <summary>
        /// Same rule as NuGetPackageCommand.CompareVersions, except the fallback uses
        /// culture-sensitive string.CompareTo; Version checks the installed version for null before
        /// calling this.
        /// </summary>
        private static int CompareVersions(string left, string right)
        {
            global::System.Version leftVersion, rightVersion;
            if (global::System.Version.TryParse(left, out leftVersion) && global::System.Version.TryParse(right, out rightVersion))
            {
                return leftVersion.CompareTo(rightVersion);
            }

            return left.CompareTo(right);
        }
        #endregion

        #region constructor
        public PackageCommand(string pluginInstallPath, string repositoryPath, string repositoryConfigurationPath)
        {
            try
            {
                if (!isConfigured)
                {
                    NuGetPackagesDataProvider.Configure(pluginInstallPath, repositoryPath, repositoryConfigurationPath);
                    isConfigured = true;
                }

            }
            catch (Exception error)
            {
                Trace.WriteLine("Unexpected exception encountered in 'PackageCommand' class constructor. Error=" + error.Message);
                throw;
            }
        }
        #endregion

        #region IPackageCommand
        public void Remove(string nameOfPackage = "")
        {
            try
            {
                Trace.WriteLine("Remove package(s).");
                // Blank or "all" removes every locally installed package; anything else is trimmed
                // and passed as one exact name, with its case kept.
                if (IsSearchForAny(nameOfPackage))
                {
                    NuGetPackageCommand.RemoveAllPackages();
                }
                else
                {
                    NuGetPackageCommand.RemovePackage(GetSearchPattern(nameOfPackage));
                }
            }
            catch (Exception error)
            {
                Trace.WriteLine("Unexpected exception encountered in 'Remove'. Error=" + error.Message);
                throw;
            }
        }

        public void Install(string nameOfPackage = "")
        {
            try
            {
                nameOfPackage = GetSearchPattern(nameOfPackage);
                // Installing everything first removes all local packages, then installs the whole
                // repository; a single name is removed and then installed with its dependencies,
                // so an existing copy is replaced rather than kept.
                if (IsSearchForAny(nameOfPackage))
                {
                    NuGetPackageCommand.RemoveAllPackages();
                    NuGetPackageCommand.InstallAllPackages();
                }
                else
                {
                    Trace.WriteLine("Install package(s).");
                    NuGetPackageCommand.RemovePackage(nameOfPackage);
                    NuGetPackageCommand.InstallPackageAndDependants(nameOfPackage);
                }
            }
            catch (Exception error)
            {
                Trace.WriteLine("Unexpected exception encountered in 'Install'. Error=" + error.Message);
                throw;
            }
        }

        public Packages ListPackagesInRepository(string searchTerms = "")
        {
            Trace.WriteLine("List package(s) in repository.");

            var listOfPackages = new Packages();
            try
            {
                // Empty or "all" lists the entire repository, installed or not.
                listOfPackages = GetRepositoryPackages(GetSearchPattern(searchTerms));
            }
            catch (Exception error)
            {
                Trace.WriteLine("Unexpected exception encountered in 'ListAlreadyInstalledPackages'. Error=" + error.Message);
                throw;
            }

            return listOfPackages;
        }

        public Packages ListAlreadyInstalledPackages(string searchTerms = "", bool findUpdates = false)
        {
            var listOfPackages = new Packages();
            try
            {
                Trace.WriteLine("List already installed package(s).");
                listOfPackages = GetInstalledPackages(GetSearchPattern(searchTerms), findUpdates);

            }
            catch (Exception error)
            {
                // The failure is logged but not rethrown, so the caller receives the empty list
                // created above.
                Trace.WriteLine("Unexpected exception encountered in 'ListAlreadyInstalledPackages'. Error=" + error.Message);
            }

            return listOfPackages;
        }
        
        public Packages UpdateStatusOfPackages(Packages installedPackages, Packages repository)
        {
            // Null arguments become empty lists; the merge changes installedPackages in place and
            // returns that same list, unchanged when the repository is empty.
            installedPackages = installedPackages ?? new Packages();
            repository = repository ?? new Packages();
            return NuGetPackageCommand.RefreshListFromRepository(installedPackages, repository);
        }

        public bool Version(string searchTerms = "", Packages repository = null)
        {
            try
            {
                searchTerms = GetSearchPattern(searchTerms);
                Trace.WriteLine("Get version information");

                // if no new packages are supplied then we get the repository packages and look for updates
                if (repository == null)
                {
                    // Search terms apply only when no repository is passed; a supplied repository
                    // is checked whole.
                    repository = GetRepositoryPackages(GetSearchPattern(searchTerms));
                }

                // Returns true at the first installed package whose local version is older;
                // packages not installed locally are ignored.
                foreach (var package in repository)
                {
                    if (NuGetPackagesDataProvider.IsInstalled(package.PackageName))
                    {
                        // what version is installed?
                        var localPackage = NuGetPackagesDataProvider.GetLocallyInstalledPackage(package.PackageName);
                        // Versions are compared numerically when both parse, else as text. A
                        // package whose version has not been read is skipped.
                        if (localPackage.Version != null && CompareVersions(localPackage.Version, package.Version) < 0)
                        {
                            Trace.WriteLine("New version(s) available ? *yes*");
                            return true;
                        }
                    }
                }

                Trace.WriteLine("New version(s) available ? *no*");
            }
            catch (Exception error)
            {
                Trace.WriteLine("Unexpected exception encountered in 'Version'. Error=" + error.Message);
                throw;
            }

            return false;
        }
        #endregion
    }
}
