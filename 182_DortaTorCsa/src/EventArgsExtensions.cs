using System;
using System.Threading;

namespace DortaTor.Csa
{
    /// <summary>
    /// Contains helper extensions and methods for event arguments.
    /// </summary>
    public static class EventArgsExtensions
    {
        /// <summary>
        /// Raises an event.
        /// </summary>
        /// <typeparam name="TEventArgs">The type of event arguments.</typeparam>
        /// <param name="e">The value of the event argument to pass to subscribers of the event.</param>
        /// <param name="sender">The <see cref="object"/> that will be passed into the event handler's sender argument.</param>
        /// <param name="eventDelegate">A pointer to the event handler.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "This method raises an event, so the Raise name is sensible.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", Justification = "This method requires the pointer to the event handler, in case another thread removes the last delegate from the chain resulting in a null pointer.")]
        public static void Raise<TEventArgs>(this TEventArgs e, object sender, ref EventHandler<TEventArgs> eventDelegate)
            where TEventArgs : EventArgs
        {
            // CompareExchange with null and null reads the field atomically without changing it.
            // The delegate is captured once, so a concurrent unsubscribe between the null check
            // and Invoke cannot cause a NullReferenceException. Handlers run on the calling
            // thread, and one that throws stops the rest.
            Interlocked.CompareExchange(ref eventDelegate, null, null)?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises an event.
        /// </summary>
        /// <param name="e">The value of the event argument to pass to subscribers of the event.</param>
        /// <param name="sender">The <see cref="object"/> that will be passed into the event handler's sender argument.</param>
        /// <param name="eventDelegate">A pointer to the event handler.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "This method raises an event, so the Raise name is sensible.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", Justification = "This method requires the pointer to the event handler, in case another thread removes the last delegate from the chain resulting in a null pointer.")]
        public static void Raise(this EventArgs e, object sender, ref EventHandler eventDelegate)
        {
            // Same atomic read and single capture as the generic overload.
            Interlocked.CompareExchange(ref eventDelegate, null, null)?.Invoke(sender, e);
        }
    }
}
