using System;
using System.Xml;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This implementation uses an XML-based command structure for script commands to invoke objects and methods for
	/// communication over a client/server interface.
	/// </summary>
	public class XMLScriptManager : ScriptManagerBase
	{
		/// <summary>
		/// Create an instance of <see cref="XMLScriptManager"/> based on a configuration.
		/// </summary>
		/// <param name="config">The <see cref="ScriptConfig"/> containing the object and method information.</param>
		public XMLScriptManager( ScriptConfig config )
			: base( config ) {}

		/// <summary>
		/// Create an instance of <see cref="XMLScriptManager"/> with a new configuration.
		/// </summary>
		/// <param name="name">The name of the new configuration.</param>
		/// <param name="description">The description of the new configuration.</param>
		/// <param name="version">The version string of the new configuration.</param>
		public XMLScriptManager( string name, string description, string version )
			: base( new ScriptConfig( name, description, version ) ) { }

		/// <summary>
		/// Actually implements the command execution and type conversion used by <see cref="ScriptManagerBase.ProcessCommand"/>.
		/// </summary>
		/// <param name="command">The command to invoke objects and methods with.</param>
		/// <returns>The response string containing return values and invocation information.</returns>
		protected override string RunCommand( string command )
		{
            XmlElement command_node;
            XmlElement response_node;
            XmlElement retval_node;
            string message;
			XmlDocument command_doc = new XmlDocument();
			command_doc.XmlResolver = null;

			response_node = command_doc.CreateElement( "response" );
			retval_node = command_doc.CreateElement( "status" );
			try
			{
				// Perform these actions in the case of an inquiry or configuration request
				// Also supports OEM requirement of requiring the "ID?" containing the name and version information
				if ( command.StartsWith( "ID?", StringComparison.Ordinal ) )
				{
					message = "ID?";
                    command_node = command_doc.CreateElement( "id" );
                    command_node.SetAttribute("name", Config.Name);
                    command_node.SetAttribute("version", Config.Version);					
				}
				else if ( command.StartsWith( "CONFIG?", StringComparison.Ordinal ) )
				{
					message = "CONFIG?";
					command_node = (XmlElement)Config.ToXmlNode( command_doc );
				}
				else
				{
					// Deal with command issues on the XML layer
					try
					{
						command_doc.LoadXml( command );
					}
					catch ( XmlException err )
					{
						throw new ScriptException( ScriptExceptionCode.Format, "Exception: Invalid XML command format.", err );
					}

					// Grab the root node and handle null results
					XmlNode root = command_doc[ "command" ];
					if ( root == null )
					{
						throw new ScriptException( ScriptExceptionCode.Format, "Exception: Invalid command format; Command not found.", null );
					}

					// Get command name information
					message = ((XmlElement)root).GetAttribute( "name" );

					// Run actual command
					command_node = (XmlElement)Config.RunXmlCommand( command_doc, root );
				}
				
                // Setup XML response
				response_node.SetAttribute( "name", message );
                retval_node.SetAttribute( "code", ((int)ScriptExceptionCode.None).ToString() );
                retval_node.SetAttribute( "description", string.Empty );
			}
			
			// Setup error response
			catch ( ScriptException err )
			{
				command_node = command_doc.CreateElement( "retvals" );
                retval_node.SetAttribute( "code", err.Code.ToString() );
                retval_node.SetAttribute( "description", err.Message );
			}

			// Handle unallowed exceptions
			catch
			{
				command_node = command_doc.CreateElement( "retvals" );
				retval_node.SetAttribute( "code", ((int)ScriptExceptionCode.Unknown).ToString() );
				retval_node.SetAttribute( "description", ScriptException.GetMessage( ScriptExceptionCode.Unknown ) );
			}

			// Build XML-based response string
			response_node.AppendChild( command_node );
			response_node.AppendChild( retval_node );
			return response_node.OuterXml;
		}
	}
}
