using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NuGet;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// Reads the packages of one package source through its NuGet repository.
    /// </summary>
    public abstract class PackageSourceReader : IDisposable
    {
        protected PackageSourceReader(PackageSource source, IPackageRepository repository)
        {
            source.AssertNotNull(nameof(source));
            repository.AssertNotNull(nameof(repository));
            this.Source = source;
            this.Repository = repository;
        }

        public PackageSource Source { get; }

        protected IPackageRepository Repository { get; }

        /// <summary>
        /// Gets the cancellation of the read under way; <see cref="Cancel"/> signals it.
        /// </summary>
        protected CancellationTokenSource CancelToken { get; private set; } = new CancellationTokenSource();

        /// <summary>
        /// Reads the packages of the source. A read that fails leaves its message in the source's error message.
        /// </summary>
        public IEnumerable<IPackage> ReadRepository()
        {
            if (this.CancelToken.IsCancellationRequested)
            {
                this.CancelToken = new CancellationTokenSource();
            }

            try
            {
                var packages = this.DoReadRepository().ToList();
                this.Source.SetErrorMessage(null);
                return packages;
            }
            catch (Exception ex)
            {
                if (ex.RequiresThrow() || ex is OperationCanceledException)
                {
                    throw;
                }

                this.Source.SetErrorMessage(ex.Message);
                return Enumerable.Empty<IPackage>();
            }
        }

        /// <summary>
        /// Cancels the read under way.
        /// </summary>
        public void Cancel()
        {
            this.CancelToken.Cancel();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes every version of a package from the repository.
        /// </summary>
        /// <returns>True if a package was removed.</returns>
        internal virtual bool Remove(string packageId)
        {
            var packages = this.Repository.FindPackagesById(packageId).ToList();
            packages.ForEach(this.Repository.RemovePackage);
            return packages.Any();
        }

        internal bool Remove(IPackage package)
        {
            if (package == null)
            {
                return false;
            }

            this.Repository.RemovePackage(package);
            return true;
        }

        protected abstract IEnumerable<IPackage> DoReadRepository();

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.CancelToken.Cancel();
                this.CancelToken.Dispose();
            }
        }
    }
}
