namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This base class allows for scripting manager implementations to be created to communicate over various transports.
	/// </summary>
	public abstract class ScriptServerBase
	{
		/// <summary>
		/// Implement this method to create platform-specific server.
		/// </summary>
		/// <returns><b>true</b> if the new server is created, <b>false</b> otherwise.</returns>
		protected abstract bool ActivateServer();

		/// <summary>
		/// Implement this method to destroy the previously created platform-specific server.
		/// </summary>
		/// <returns><b>true</b> if the server is destroyed, <b>false</b> otherwise.</returns>
		protected abstract bool DeactivateServer();

		/// <summary>
		/// Gets or sets the <see cref="IScriptCommandHandler"/> used for handling processed commands.
		/// </summary>
		public IScriptCommandHandler CommandHandler
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the encoding used for converting text to bytes to send over the client communication channel.  ASCII by default.
		/// </summary>
		public System.Text.Encoding StringEncoding
		{
			get;
			set;
		}

		/// <summary>
		/// Gets if the server is active and ready to process commands.
		/// </summary>
		public bool IsActive
		{
			get;
			private set;
		}

		/// <summary>
		/// Instructs the server to build necessary components to start and to accept and process commands.
		/// </summary>
		/// <returns><b>true</b> if the server activates successfully, <b>false</b> otherwise.</returns>
		public bool Activate()
		{
			if ( !IsActive )
			{
				if ( ActivateServer() )
				{
					IsActive = true;
					return true;
				}
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Instructs the server to destroy all necessary components and to stop accepting and processing commands.
		/// </summary>
		/// <returns><b>true</b> if the server deactivates successfully, <b>false</b> otherwise.</returns>
		public bool Deactivate()
		{
			if ( IsActive )
			{
				if ( DeactivateServer() )
				{
					IsActive = false;
					return true;
				}
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptServerBase"/> for use by child classes without a transport processor defined at this object creation time.
		/// </summary>
		/// <remarks>This method is useful when binding the transport layer from one scripting manager to another.</remarks>
		protected ScriptServerBase()
		{
			StringEncoding = System.Text.Encoding.ASCII;
			IsActive = false;
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptServerBase"/> for use by child classes.
		/// </summary>
		/// <param name="commandHandler">A <see cref="IScriptCommandHandler"/> to process commands with.</param>
		protected ScriptServerBase( IScriptCommandHandler commandHandler )
		{
			CommandHandler = commandHandler;
			StringEncoding = System.Text.Encoding.ASCII;
			IsActive = false;
		}
	}
}
