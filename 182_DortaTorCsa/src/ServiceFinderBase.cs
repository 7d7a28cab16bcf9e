/*
 * Refresh picks one service: it takes the candidates from DoFindServices, keeps those
 * FilterServices accepts, sorts them with the subclass's Compare and holds the first. The choice
 * is kept only weakly, and a different instance raises ServiceChanged. Dispose clears the choice,
 * and Refresh then throws.
 */
using DortaTor.Csa.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa
{
    public abstract class ServiceFinderBase<T> : IServiceFinder<T>, IServiceFinder, IDisposable, IComparer<T> where T : class
    {
        /// <summary>
        /// Weak, so Service may read null once nothing else holds the chosen instance and it is
        /// collected.
        /// </summary>
        private readonly WeakReference service = new WeakReference(null);
        private bool isDisposed;

        public event EventHandler ServiceChanged;

        public abstract int Compare(T x, T y);

        protected abstract bool FilterServices(T serviceOption);

        protected abstract IEnumerable<T> DoFindServices();

        public T Service
        {
            get
            {
                return this.service.Target as T;
            }
            private set
            {
                // Reference comparison: assigning the same instance again raises no event.
                if (this.service.Target != value)
                {
                    this.service.Target = value;
                    this.ServiceChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        object IServiceFinder.Service
        {
            get
            {
                return this.Service;
            }
        }

        public virtual bool AutoRefresh { get; set; }

        public void Refresh()
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ServiceFinderBase");
            }

            // The candidate Compare ranks lowest wins; with no candidates Service becomes null.
            Service = DoFindServices()
                        .Where(s => FilterServices(s))
                        .OrderBy(s => s, this)
                        .FirstOrDefault();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed && disposing)
            {
                try
                {
                    this.Service = null;
                }
                finally
                {
                    // Set in finally, so the finder counts as disposed even if a ServiceChanged
                    // handler throws.
                    this.isDisposed = true;
                }
            }
        }
    }
}
