using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Controller Acquirer interface
    /// </summary>
    /// <seealso cref="System.ICloneable" />
    public interface IControllerAcquirer : ICloneable
    {
        /// <summary>
        /// Occurs when a [compatible controllers list changed].
        /// </summary>
        event EventHandler CompatibleControllerListChanged;

        /// <summary>
        /// Gets the compatible controllers an acquirer could acquire.
        /// </summary>
        /// <value>The compatible controllers.</value>
        IEnumerable<IController> CompatibleControllers { get; }

        /// <summary>
        /// Either null or the Acquired controller.
        /// </summary>
        /// <value>The controller.</value>
        IController Controller { get; }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        IControllerComponent Parent { get; set; }

        /// <summary>
        /// Determines whether [is controller information match] [the specified to check].
        /// </summary>
        /// <param name="toCheck">To check.</param>
        /// <returns><c>true</c> if [is controller information match] [the specified to check]; otherwise, <c>false</c>.</returns>
        bool IsControllerInfoMatch(IController toCheck);

        /// <summary>
        /// Determines whether [is evaluation system match] [the specified to check].
        /// </summary>
        /// <param name="toCheck">To check.</param>
        /// <returns><c>true</c> if [is evaluation system match] [the specified to check]; otherwise, <c>false</c>.</returns>
        bool IsEvalSystemMatch(IController toCheck);

        /// <summary>
        /// Acquires the specified controller.
        /// </summary>
        /// <param name="controller">The controller.</param>
        void Acquire(IController controller);

        /// <summary>
        /// Tries to acquire specified controller.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        bool TryAcquire(IController controller);

        /// <summary>
        /// Releases this instance.
        /// </summary>
        void Release();

        /// <summary>
        /// Determines whether [is controller acquired] [the specified to check].
        /// </summary>
        /// <param name="toCheck">To check.</param>
        /// <returns><c>true</c> if to check is acquired; otherwise, <c>false</c>.</returns>
        bool IsControllerAcquired(IController toCheck);

        /// <summary>
        /// Tries to update hardware identifier.
        /// </summary>
        /// <param name="hardwareId">The hardware identifier.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        bool TryUpdateHardwareId(string hardwareId);
    }
}
