using DortaTor.Csa.Hardware.Interfaces;
using System;

namespace DortaTor.Csa.Hardware
{
    public class StandardTransportSettings : ITransportSettings
    {
        /// <summary>
        /// Gets or sets the timeout for transport operations in milliseconds. Set to null to
        /// let the controller calculate a reasonable timeout strategy.
        /// </summary>
        public virtual int? MilliTimeout { get; set; }


        /// <summary>
        /// Sets the timeout for operations executed on the returned object until it is disposed.
        /// </summary>
        /// <param name="millitimeout">The positive number of milliseconds with which to operate with.</param>
        /// <returns>Returns a disposable object that will restore the setting when destructed.</returns>
        public IDisposable WithTimeout( int millitimeout )
        {
            // Captures the previous value, null included, before overwriting it, so disposal
            // restores exactly that value.
            var restoreTimeout = new TimeoutRestore( this, this.MilliTimeout );

            // Nested WithTimeout scopes restore correctly only when disposed in reverse order.
            this.MilliTimeout = millitimeout;

            return ( restoreTimeout );
        }


        /// <summary>
        /// Resets all settings to their default values (typically null).
        /// </summary>
        public void ResetToDefaults()
        {
            this.DoResetToDefaults();
        }


        protected virtual void DoResetToDefaults()
        {
            // Null lets the controller choose the timeout, as MilliTimeout describes.
            MilliTimeout = null;
        }


        private class TimeoutRestore : IDisposable
        {
            private ITransportSettings owner;


            public TimeoutRestore( ITransportSettings owner, int? timeoutToRestore )
            {
                this.owner = owner;
                this.TimeoutToRestore = timeoutToRestore;
            }


            public int? TimeoutToRestore { get; }


            public void Dispose()
            {
                if ( owner != null )
                {
                    owner.MilliTimeout = this.TimeoutToRestore;
                    // Clearing owner makes a second Dispose a no-op, so it cannot overwrite a
                    // later setting.
                    owner = null;
                }
            }
        }
    }
}
