using System;

namespace DortaTor.Csa
{
    /// <summary>
    /// Provides data for the events of CSA.
    /// </summary>
    /// <typeparam name="TData">The type of data.</typeparam>
    public class EventArgs<TData> : EventArgs
    {
        private TData data;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventArgs{TData}"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public EventArgs(TData data)
        {
            // Read-only after construction, but a reference-type value is shared, so handlers can
            // still change its contents.
            this.data = data;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public TData Data
        {
            get
            {
                return data;
            }
        }
    }
}
