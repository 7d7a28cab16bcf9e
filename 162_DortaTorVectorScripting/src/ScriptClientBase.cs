using System.Text;
using System.Net.Sockets;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This base class allows for scripting clients to be created to send script commands to a script server.
	/// </summary>
	public abstract class ScriptClientBase : IScriptCommandHandler
	{
		/// <summary>
		/// Gets or sets the encoding used for converting text to bytes to send over the client communication channel.  ASCII by default.
		/// </summary>
		public System.Text.Encoding StringEncoding
		{
			get;
			set;
		}

		/// <summary>
		/// Sends a script command over the communication channel of the client and returns the response from the script server.
		/// </summary>
		/// <param name="command">The command to send to the script server.</param>
		/// <returns>The response from the script server based on the command sent, or <b>null</b> if no response.</returns>
		public abstract string ProcessCommand( string command );

		/// <summary>
		/// Executed on the <see cref="Connect"/> request to actually implement the connection logic of the client.
		/// </summary>
		/// <returns><b>true</b> if the client connects successfully, <b>false</b> otherwise.</returns>
		protected abstract bool ConnectClient();

		/// <summary>
		/// Executed on the <see cref="Disconnect"/> request to actually implement the disconnection logic of the client.
		/// </summary>
		/// <returns><b>true</b> if the client disconnects successfully, <b>false</b> otherwise.</returns>
		protected abstract bool DisconnectClient();

		/// <summary>
		/// Gets if the client is active and ready to send data over the communication channel.
		/// </summary>
		public bool IsActive
		{
			get;
			private set;
		}

		/// <summary>
		/// Attempts to connect a client.
		/// </summary>
		/// <returns><b>true</b> if the client connects successfully, <b>false</b> otherwise.</returns>
		public bool Connect()
		{
			if ( !IsActive )
			{
				if ( ConnectClient() )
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
		/// Attempts to disconnect a client.
		/// </summary>
		/// <returns><b>true</b> if the client disconnects successfully, <b>false</b> otherwise.</returns>
		public bool Disconnect()
		{
			if ( IsActive )
			{
				if ( DisconnectClient() )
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
		/// Create an instance of <see cref="ScriptClientBase"/> for use by child classes.
		/// </summary>
		protected ScriptClientBase()
		{
			StringEncoding = Encoding.ASCII;
			IsActive = false;
		}
	}
}
