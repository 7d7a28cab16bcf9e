/*
 * Keeps a lock-guarded list of the platform providers in use, without duplicates.
 * PlatformProvidersChanged is raised only when an add or remove actually changes the list, and it
 * is raised while the lock is still held. Readers get a read-only snapshot.
 */
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.DeviceApiSupport
{
    public sealed class PlatformMonitor
    {
        #region Private Fields

        private object lockObject = new object();
        private List<IPlatformProvider> platformProviders = new List<IPlatformProvider>();

        #endregion

        #region Public Properties

        public IEnumerable<IPlatformProvider> PlatformProviders
        {
            get
            {
                // Read-only copy taken under the lock, so later adds or removes do not affect it.
                lock (lockObject)
                {
                    // The list is copied under the lock, so later adds or removes do not change a
                    // snapshot already returned.
                    return new List<IPlatformProvider>(platformProviders).AsReadOnly();
                }
            }
        }

        #endregion

        #region Public Events

        public event EventHandler PlatformProvidersChanged;

        #endregion

        #region Public Methods

        /// <summary>
        /// Adding a provider that is already listed changes nothing and raises no event.
        /// </summary>
        public void AddPlatformProvider(IPlatformProvider platformProvider)
        {
            platformProvider.AssertNotNull(nameof(platformProvider));

            lock (lockObject)
            {
                if (!platformProviders.Contains(platformProvider))
                {
                    platformProviders.Add(platformProvider);
                    OnPlatformProvidersChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns false, and raises no event, when the provider was not in the list.
        /// </summary>
        public bool RemovePlatformProvider(IPlatformProvider platformProvider)
        {
            var result = false;

            platformProvider.AssertNotNull(nameof(platformProvider));

            lock (lockObject)
            {
                result = platformProviders.Remove(platformProvider);
                if (result)
                {
                    OnPlatformProvidersChanged(EventArgs.Empty);
                }
            }

            return result;
        }

        #endregion

        #region Private Methods

        private void OnPlatformProvidersChanged(EventArgs e)
        {
            e.Raise(this, ref PlatformProvidersChanged);
        }

        #endregion
    }
}
