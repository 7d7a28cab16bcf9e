using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This implementation of <see cref="ScriptServerBase"/> provides an accepted form of communication for <see cref="ScriptClientBase"/> clients in TCP form.
	/// </summary>
	public class TcpScriptServer : ScriptServerBase
	{
		private string ipString;
		private int port;
		private System.Net.SocketPermission perm;
		private System.Net.Sockets.TcpListener listener;
		private System.Threading.Thread procThread;

		/// <summary>
		/// Gets the <see cref="IPEndPoint"/> containing the IP address and TCP Port to listen to.
		/// </summary>
		public IPEndPoint LocalEndPoint
		{
			get
			{
				return this.listener.LocalEndpoint as IPEndPoint;
			}
		}

		/// <summary>
		/// Runs the TCP listener server and starts a thread to accept scripting commands from clients.
		/// Since TCP is a <i>reliable</i> stream, scripting commands can be multiple-segmented
		/// and are reassembled prior to processing.
		/// </summary>
		/// <returns><b>true</b>.</returns>
		protected override bool ActivateServer()
		{
			if ( procThread == null )
			{
				listener.Start();
				procThread = new Thread( new ThreadStart( _AcceptClients ) );
				procThread.Name = "Server Thread";
				procThread.Priority = ThreadPriority.Highest;
				procThread.Start();
			}
			return true;
		}

		/// <summary>
		/// Releases all TCP listener and objects created during <see cref="ActivateServer"/>.
		/// </summary>
		/// <returns><b>true</b> if the server is destroyed, <b>false</b> otherwise.</returns>
		protected override bool DeactivateServer()
		{
			if ( procThread != null )
			{
				if ( procThread.IsAlive )
				{
					procThread.Abort();
					procThread = null;
					listener.Stop();
				}
			}			
			return true;
		}

		private void _AcceptClients()
		{
			while ( true )
			{
				_ProcessClient();
			}
		}

		private void _ProcessClient()
		{
			Socket s = listener.AcceptSocket();
			try
			{
			if ( s.Connected )
			{
				string command, response;
				byte[] buffer;
				NetworkStream streamToClient = new NetworkStream( s );
				
				// Setup the stream and read until "\r\n" (terminated text string)
				// We process the command when we receive the full string version in ASCII
				buffer = new byte[ 1 ];
				command = string.Empty;
				do
				{
					if ( streamToClient.Read( buffer, 0, 1 ) == 0 )
					{
						// The client closed the connection before a full command arrived
						streamToClient.Close();
						s.Close();
						return;
					}
					command += StringEncoding.GetString( buffer, 0, 1 );
				}
				while ( !command.EndsWith( "\r\n", StringComparison.Ordinal ) );

				response = this.CommandHandler.ProcessCommand( command );
				response += "\r\n";
				byte[] responseBytes = StringEncoding.GetBytes( response );
				streamToClient.Write( responseBytes, 0, responseBytes.Length );

				// Close this delicate TCP stream
				streamToClient.Close();
			}
			}
			catch ( Exception )
			{
				// Drop this client and keep accepting others
			}
			finally
			{
				s.Close();
			}
		}

		/// <summary>
		/// Creates an instance of <see cref="TcpScriptServer"/> without a transport processor defined at this object creation time.
		/// </summary>
		/// <param name="ipString">The IP address to listen to request from.</param>
		/// <param name="port">The TCP port to acccept connections over.</param>
		public TcpScriptServer( string ipString, int port )
		{
			this.ipString = ipString;
			this.port = port;
			this.perm = new SocketPermission( NetworkAccess.Accept, TransportType.Tcp, ipString, port );
			this.listener = new TcpListener( IPAddress.Parse( this.ipString ), port );
		}

		/// <summary>
		/// Creates an instance of <see cref="TcpScriptServer"/> with a command handler.
		/// </summary>
		/// <param name="ipString">The IP address to listen to request from.</param>
		/// <param name="port">The TCP port to acccept connections over.</param>
		/// <param name="commandHandler">A <see cref="IScriptCommandHandler"/> to process commands with.</param>
		public TcpScriptServer( string ipString, int port, IScriptCommandHandler commandHandler )
			: base( commandHandler )
		{
			this.ipString = ipString;
			this.port = port;
			this.perm = new SocketPermission( NetworkAccess.Accept, TransportType.Tcp, ipString, port );
			this.listener = new TcpListener( IPAddress.Parse( this.ipString ), port );
		}
	}
}
