using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This implementation of <see cref="ScriptClientBase"/> implements TCP transport for communicating with a server using script commands.
	/// </summary>
	public class TcpScriptClient : ScriptClientBase
	{		
		private string ipString;
		private TcpClient client;
		
		/// <summary>
		/// Gets or sets the TCP port to connect to the script server over.
		/// </summary>
		public int Port
		{
			get;
			set;
		}

		/// <summary>
		/// Sends a script command over the TCP channel and returns the response from the script server.
		/// </summary>
		/// <param name="command">The command to send to the script server.</param>
		/// <returns>The response from the script server based on the command sent, or <b>null</b> if no response.</returns>
		public override string ProcessCommand( string command )
		{
			string response;
			NetworkStream stream = this.client.GetStream();
			StreamReader reader = new StreamReader( stream, this.StringEncoding );
			StreamWriter writer = new StreamWriter( stream, this.StringEncoding );
			// The server reads a command up to "\r\n", whatever the platform's own line end is.
			writer.NewLine = "\r\n";
			
			writer.WriteLine( command );
			writer.Flush();
			response = reader.ReadLine();
			
			reader.Close();
			writer.Close();
			stream.Close();
			return response;
		}

		/// <summary>
		/// Executed on the <see cref="ScriptClientBase.Connect"/> request to actually implement the connection logic of the client.
		/// </summary>
		/// <returns><b>true</b> if the client connects successfully, <b>false</b> otherwise.</returns>
		protected override bool ConnectClient()
		{
			client = new TcpClient();
			client.Connect( IPAddress.Parse( ipString ), Port );
			return true;
		}

		/// <summary>
		/// Executed on the <see cref="ScriptClientBase.Disconnect"/> request to actually implement the disconnection logic of the client.
		/// </summary>
		/// <returns><b>true</b> if the client disconnects successfully, <b>false</b> otherwise.</returns>
		protected override bool DisconnectClient()
		{
			this.client.Close();
			return true;
		}

		/// <summary>
		/// Create an instance of <see cref="TcpScriptClient"/> for use with a specific IP and TCP Port.
		/// </summary>
		/// <param name="ipString">String containing the IP address of the script server.</param>
		/// <param name="port">The TCP port to connect to the script server.</param>
		public TcpScriptClient( string ipString, int port )
		{
			this.ipString = ipString;
			this.Port = port;
		}
	}
}
