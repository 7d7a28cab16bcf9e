/*
 * Installs plug-in packages from a zip archive. Install first rejects the archive if any package's
 * tags require a newer application build than the running one. It then installs every package
 * matching a "Board." search into a random temporary cache folder, updates each one's
 * dependencies, and moves each cache subfolder into the plug-in cache path. The temporary folder
 * is deleted after Install, whether it succeeds or fails, and again on Dispose.
 */
using DortaTor.Csa.Interfaces;
using NuGet;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using DortaTor.Csa.Plugins;

namespace DortaTor.Csa.Package
{
	public class ZippedPluginsInstaller: IDisposable
	{
		private readonly string packageCacheFolder;
		private ZipRepository repository;

		public ZippedPluginsInstaller(string path)
		{
			this.repository = new ZipRepository(path);

			// A fresh random name per instance keeps separate installers from sharing a cache
			// folder.
			this.packageCacheFolder = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName());
		}

		public void Install()
		{
			try
			{
				var packages =
					from p in repository.GetPackages()
					select new PackageTags(p.Tags);

				// For an empty archive Max returns null, so the following call throws and the
				// catch wraps it.
				Version maxBuildVersion = packages.Max(t => t.ApplicationBuildVersion);

				// Example: packages need 5.2 while 5.1 is running, so the comparison is positive
				// and installation stops before anything is written.
				if(maxBuildVersion.CompareTo(RuntimeEnvironment.CurrentApplicationVersion) > 0)
				{
					string message = string.Format("Plug-in(s) contained in {0} require ACE version {1} or greater. ", Path.GetFileName(repository.Source), maxBuildVersion) +
						"\r\n\r\n" +
						"You can download the latest version of ACE from http://www.vendor.example/ace.";

					if(RuntimeEnvironment.IsApplicationUpdatingAvailable)
					{
						message += "\r\n\r\n" + "If you are connected to the internet, ACE will notify you that an application update is available.";
					}

					throw new InvalidOperationException(message);
				}

				FileSystem.EnsureDirectoryExists(packageCacheFolder, ExceptionAction.Throw);

				var installedPackages = new PluginFileSystem(PluginPaths.PluginInstallPath, null);

				var localPackagesRepository = new OptimizedLocalPackageRepository(new DefaultPackagePathResolver(installedPackages), installedPackages, true);

				// Package files are written under the temporary cache folder, with the installed
				// plug-in repository passed as a second source.
				var packageCachedRepository = new OverlayPackageRepository(
					new DefaultPackagePathResolver(packageCacheFolder),
					new PhysicalFileSystem(packageCacheFolder),
					localPackagesRepository
				);

				// Dependency lookups search both the cache overlay and the zip.
				var uninstallerRepositories = new AggregateRepository(new IPackageRepository[] {
					packageCachedRepository,
					repository
				});

				// The zip is the source and the cache overlay the target, so nothing reaches the
				// plug-in cache path until the final move.
				var manager = new PackageManager(repository, packageCachedRepository.Resolver, packageCachedRepository.FileSystem, packageCachedRepository);

				// Only manifests are kept with the extracted files, not the package archives.
				manager.LocalRepository.PackageSaveMode = PackageSaveModes.Nuspec;
				manager.DependencyVersion = DependencyVersion.Highest;

				foreach(IPackage package in repository.Search("Board.", true))
				{
					// Skipped when a newer version of the same id is already present locally; an
					// equal version still installs.
					if(manager.LocalRepository.FindPackagesById(package.Id.Trim()).FirstOrDefault(pkg => pkg.Version > package.Version) == null)
					{
						manager.InstallPackage(package, false, true);
						// Dependencies arrive deepest first, so each is updated after its own
						// dependencies.
						foreach(IPackage pkg in ExpandDependencies(package, uninstallerRepositories))
						{
							manager.UpdatePackage(pkg, false, true);
						}
					}
				}

				// Once everything for ALL packages has been successfully installed into our packageCacheFolder it
				// is time to move the contents of the cache folder into the plug-in cache folder
				foreach(string packageDirectory in Directory.GetDirectories(packageCacheFolder).Where(ValidatePluginFolder))
				{
					var packageInfo = new DirectoryInfo(packageDirectory);
					string destination = Path.Combine(PluginPaths.PluginCachePath, packageInfo.Name);

					// A failure here throws into the catch; folders already moved stay in place.
					FileSystem.MoveDirectory(packageDirectory, destination, ExceptionAction.Throw);
				}
			}
			catch(Exception ex)
			{
				// Every failure, including the version check, surfaces as
				// InvalidOperationException with the inner message prefixed.
				throw new InvalidOperationException("ACEZIP installation error:\r\n\r\n" + ex.Message, ex);
			}
			finally
			{
				// Runs on success and failure alike; delete errors are logged rather than thrown.
				ClearPackageCacheFolder();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				repository?.Dispose();
				// Nulling the field makes a second Dispose skip the repository.
				repository = null;

				ClearPackageCacheFolder();
			}
		}

		/// <summary>
		/// Override to filter which cache subfolders are moved; the base accepts every folder.
		/// </summary>
		protected virtual bool ValidatePluginFolder(string folder)
		{
			return true;
		}

		/// <summary>
		/// Walks dependencies depth first, taking the highest version of each id found in repo and
		/// skipping ids it lacks. Example: A needs B and C, B needs C; this yields C, B, C, so a
		/// package can appear more than once.
		/// </summary>
		private static IEnumerable<IPackage> ExpandDependencies(IPackage package, IPackageRepository repo)
		{
			var dependants =
				from package_dependancy_sets in package.DependencySets
				from dependency in package_dependancy_sets.Dependencies
				let id = dependency.Id.Trim()
				select id;

			// Distinct stops an id listed in several dependency sets from being expanded twice at
			// this level.
			var packages =
				from id in dependants.Distinct()
				let pack_enum =
					from p in repo.FindPackagesById(id)
					orderby p.Version descending
					select p
				select pack_enum.FirstOrDefault();

			foreach(IPackage dep in packages.Where(p => p != null))
			{
				foreach(IPackage p in ExpandDependencies(dep, repo))
				{
					yield return p;
				}

				yield return dep;
			}
		}

		/// <summary>
		/// Deletes recursively; errors are logged and do not throw.
		/// </summary>
		private void ClearPackageCacheFolder()
		{
			FileSystem.DeleteDirectory(packageCacheFolder, true, ExceptionAction.LogAndContinue);
		}
	}
}
