namespace DortaTor.Csa.Hardware.Infrastructure 
{
	using System;

	/// <summary>
	/// Defines the event data for the events raised as a result of a controller acquirement.
	/// </summary>
	/// <remarks>The events handled are not cancelable.</remarks>
	public class AcquirementEventArgs : EventArgs
	{
		#region - Fields -
		/// <summary>
		/// Holds the <see cref="IController"/> being assessed for acquirement.
		/// </summary>
		private IController controller;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="AcquirementEventArgs"/> class with the
		/// target controller.
		/// </summary>
		/// <param name="ctrl">The <see cref="IController"/> being acquired.</param>
		public AcquirementEventArgs(IController ctrl)
		{
			// A null controller is accepted; HardwareId then returns null instead of throwing.
			this.controller = ctrl;
		}

		#region - Properties -
		/// <summary>
		/// Gets the hardware ID of the controller that is the target of the event.
		/// </summary>
		public string HardwareId
		{
			get 
			{
				// Guards against a null controller; the controller's own HardwareId may still be
				// null.
				if (this.controller != null)
				{
					return this.controller.HardwareId;
				}

				return null;
			}
		}
		#endregion

		#region - Internal Properties -
		/// <summary>
		/// Gets the acquirement target.
		/// </summary>
		internal IController AcquirementTarget
		{
			get
			{
				// This is internal, so outside code can read only the hardware ID and never the
				// controller itself.
				return this.controller;
			}
		}
		#endregion
	}
}
