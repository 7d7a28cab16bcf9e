using System;

namespace DortaTor.Csa.Evaluation.Interfaces
{
    /// <summary>
    /// Interface: IDirtyStateProvider
    /// Description: Defines the interface that all IDirtyStateProvider object must inherit from
    /// </summary>
    public interface IDirtyStateProvider
    {
        /// <summary>
        /// Returns true or false as to whether a IDirtyStateProvider object is dirty or not
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Event: IsDirtyChanged
        /// Description: Event handler that fires when a IDirtyStateProvider object's IsDirty property has changed
        /// </summary>
        event EventHandler IsDirtyChanged;
    }
}
