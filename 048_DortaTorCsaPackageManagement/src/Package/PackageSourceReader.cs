namespace DortaTor.Csa.PackageManagement.Package
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using NuGet.Protocol.Core.Types;

    /// <summary>
    /// Reads the packages of one package source and keeps the result of the last read.
    /// </summary>
    public abstract class PackageSourceReader : IDisposable
    {
        private List<IPackageSearchMetadata> packages = new List<IPackageSearchMetadata>();

        protected PackageSourceReader(CsaPackageSource source)
        {
            source.AssertNotNull(nameof(source));
            this.Source = source;
        }

        public CsaPackageSource Source { get; }

        /// <summary>
        /// Gets a value indicating whether a read is under way.
        /// </summary>
        public bool IsReading { get; private set; }

        /// <summary>
        /// Gets the packages of the last read.
        /// </summary>
        public IEnumerable<IPackageSearchMetadata> Packages
        {
            get
            {
                lock (this.packages)
                {
                    return this.packages.ToList();
                }
            }
        }

        /// <summary>
        /// Gets the cancellation of the read under way; <see cref="Cancel"/> signals it.
        /// </summary>
        protected CancellationTokenSource CancelToken { get; private set; } = new CancellationTokenSource();

        /// <summary>
        /// Reads the packages of the source. A read that fails leaves its message in the source's error message.
        /// </summary>
        public async Task<IEnumerable<IPackageSearchMetadata>> ReadRepositoryAsync()
        {
            if (this.CancelToken.IsCancellationRequested)
            {
                this.CancelToken = new CancellationTokenSource();
            }

            this.IsReading = true;
            try
            {
                var result = (await this.DoReadRepository().ConfigureAwait(false)).ToList();
                lock (this.packages)
                {
                    this.packages = result;
                }

                this.Source.SetErrorMessage(null);
                return result;
            }
            catch (Exception ex)
            {
                if (ex.RequiresThrow() || ex is OperationCanceledException)
                {
                    throw;
                }

                this.Source.SetErrorMessage(ex.Message);
                return Enumerable.Empty<IPackageSearchMetadata>();
            }
            finally
            {
                this.IsReading = false;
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
        /// Drops every version of a package from the read packages.
        /// </summary>
        /// <returns>True if a package was dropped.</returns>
        internal virtual bool Remove(string packageId)
        {
            lock (this.packages)
            {
                return this.packages.RemoveAll(p => p.Identity.Id.EqualsIgnoreCase(packageId)) > 0;
            }
        }

        internal bool Remove(IPackageSearchMetadata package)
        {
            if (package == null)
            {
                return false;
            }

            lock (this.packages)
            {
                return this.packages.Remove(package);
            }
        }

        protected abstract Task<IEnumerable<IPackageSearchMetadata>> DoReadRepository();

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
