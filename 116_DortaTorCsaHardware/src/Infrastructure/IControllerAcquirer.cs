namespace DortaTor.Csa.Hardware.Infrastructure
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Represents an object use to acquire <see cref="IController"/> instances in the system.
	/// </summary>
	public interface IControllerAcquirer : ICloneable
	{
		/// <summary>
		/// The compatible controller list changed.
		/// </summary>
		event EventHandler CompatibleControllerListChanged;

		/// <summary>
		/// Gets a list of compatible controllers.
		/// </summary>
		IEnumerable<IController> CompatibleControllers { get; }

		/// <summary>
		/// Gets the <see cref="IController"/> instance acquired by this instance.
		/// </summary>
		IController Controller { get; }

		/// <summary>
		/// Gets or sets the <see cref="IControllerComponent"/> that owns this object.
		/// </summary>
		IControllerComponent Parent { get; set; }

		/// <summary>
		/// Determines if a specified <see cref="IController"/> is a match for this instance's <see cref="IController"/>.
		/// </summary>
		/// <param name="toCheck">The <see cref="IController"/> instance to check for compatiblity.</param>
		/// <returns>true if the <see cref="IController"/> is a match, false otherwise.</returns>
		bool IsControllerInfoMatch(IController toCheck);

		/// <summary>
		/// Determines if the evaluation system of a specified <see cref="IController"/> is a match for this 
		/// instance's <see cref="IController"/>'s evaluation system.
		/// </summary>
		/// <param name="toCheck">The <see cref="IController"/> instance to check for compatiblity.</param>
		/// <returns>true if the <see cref="IController"/> is a match, false otherwise.</returns>
		bool IsEvalSystemMatch(IController toCheck);

		/// <summary>
		/// Acquires a matching <see cref="IController"/> instance.
		/// </summary>
		/// <param name="controller"><see cref="IController"/> to acquire.</param>
		void Acquire(IController controller);

		/// <summary>
		/// Tries to acquire an <see cref="IController"/> instance if it is a match.
		/// </summary>
		/// <param name="controller">The <see cref="IController"/> to try and acquire.</param>
		/// <returns>true if the <see cref="IController"/> is acquired, false otherwise.</returns>
		bool TryAcquire(IController controller);

		/// <summary>
		/// Releases the <see cref="IController"/> instance being acquired.
		/// </summary>
		void Release();

		/// <summary>
		/// Determines if the specified <see cref="IController"/> is acquired by this instance.
		/// </summary>
		/// <param name="toCheck">The <see cref="IController"/> to check.</param>
		/// <returns>true if it is acquired, false otherwise.</returns>
		bool IsControllerAcquired(IController toCheck);
	}
}
