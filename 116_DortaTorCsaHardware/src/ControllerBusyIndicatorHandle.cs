namespace DortaTor.Csa.Hardware
{
    using System;

    /// <summary>
    /// Controller Busy Indicator handle used to communicate and synchronise the isWorking state
    /// to all subscribing viewModels.
    /// </summary>
    public class ControllerBusyIndicatorHandle
    {
        /// <summary>
        /// Occurs when the working state changes.
        /// </summary>
        public event EventHandler ParametersChanged;

        /// <summary>
        /// Gets a value indicating whether this instance is working.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is working; otherwise, <c>false</c>.
        /// </value>
        public bool IsWorking
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the working message to display on view models.
        /// </summary>
        /// <value>
        /// The working message.
        /// </value>
        public string WorkingMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the is working flag.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetWorking(bool value)
        {
            // The flag is updated before subscribers are told, so a handler that reads IsWorking
            // sees the new value.
            this.IsWorking = value;

            if (this.ParametersChanged != null)
            {
                // The event fires on every call, even when the value has not changed.
                this.ParametersChanged(this, EventArgs.Empty);
            }
        }
    }
}
