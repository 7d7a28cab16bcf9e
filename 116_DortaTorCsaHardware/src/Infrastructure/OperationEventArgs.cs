namespace DortaTor.Csa.Hardware.Infrastructure 
{
	using System;

	/// <summary>
	/// Defines the event data for the events raised as a result of a controller operation state change.
	/// </summary>
	public class OperationEventArgs : EventArgs
	{
		/// <summary>
		/// Both fields are set only in the constructor and have no setters; a null or empty message
		/// is stored as given.
		/// </summary>
		private ControllerOperationState state;
		private string message;

		/// <summary>
		/// Initializes a new instance of the <see cref="OperationEventArgs"/> class with the 
		/// specified <see cref="ControllerOperationState"/> and message.
		/// </summary>
		/// <param name="state">The new <see cref="ControllerOperationState"/>.</param>
		/// <param name="message">The message describing the operation state.</param>
		public OperationEventArgs(ControllerOperationState state, string message)
		{
			// The message is stored as given, so Message can return null.
			this.message = message;
			this.state = state;
		}

		#region - Properties -
		/// <summary>
		/// Gets the operation state.
		/// </summary>
		public ControllerOperationState State
		{
			get
			{
				return this.state;
			}
		}

		/// <summary>
		/// Gets the operation state message.
		/// </summary>
		public string Message
		{
			get
			{
				return this.message;
			}
		}
		#endregion
	}
}
