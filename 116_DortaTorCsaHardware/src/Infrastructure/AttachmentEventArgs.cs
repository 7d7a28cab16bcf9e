namespace DortaTor.Csa.Hardware.Infrastructure 
{
	using System;

	/// <summary>
	/// Defines the event data for the events raised as a result of a controller attachment.
	/// </summary>
	/// <remarks>The events handled are not cancelable.</remarks>
	public class AttachmentEventArgs : EventArgs
	{
		/// <summary>
		/// Both fields are set only in the constructor, so the args cannot change while a handler
		/// reads them.
		/// </summary>
		private IController controllerSource;
		private ControllerAttachmentState eventState;

		/// <summary>
		/// Initializes a new instance of the <see cref="AttachmentEventArgs"/> class with the 
		/// specified colleague and <see cref="ControllerAttachmentState"/>.
		/// </summary>
		/// <param name="state">The <see cref="ControllerAttachmentState"/> for the change.</param>
		/// <param name="interC">The specific <see cref="IController"/> being attached/detached.</param>
		public AttachmentEventArgs(ControllerAttachmentState state, IController interC)
		{
			// No null check is made, so ControllerSource can be null if the caller passes null.
			this.controllerSource = interC;
			this.eventState = state;
		}

		#region - Properties -
		/// <summary>
		/// Gets the associated <see cref="IController"/> instance.
		/// </summary>
		public IController ControllerSource
		{
			get
			{
				return this.controllerSource;
			}
		}

		/// <summary>
		/// Gets the attachment state of the <see cref="IController"/> instance.
		/// </summary>
		public ControllerAttachmentState EventState
		{
			get
			{
				return this.eventState;
			}
		}
		#endregion
	}
}
