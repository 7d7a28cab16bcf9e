using System;
using System.Xml;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This class defines a <i>configuration</i> for a script server.
	/// It contains a collection of <see cref="ScriptObjectNode"/>
	/// with methods and child objects.  It also defines the script version.
	/// </summary>
	/// <remarks>Objects are specified via an <see cref="IScriptableProvider"/> interface with methods specified using attributes via the <see cref="ScriptableAttribute"/> attribute.</remarks>
	public class ScriptConfig : ScriptNodeContainer
	{
		private string name;
		private string description;
		private ScriptTypeConverterBase typeConv;

		/// <summary>
		/// A collection of <see cref="ScriptObjectNode"/> added to the collection in the <see cref="AddObject"/> method.
		/// </summary>
		public new ScriptNodeList Objects
		{
			get
			{
				return base.Objects;
			}
		}

		/// <summary>
		/// Gets all root-level methods added with the <see cref="AddMethods"/> method.
		/// </summary>
		public new ScriptNodeList Methods
		{
			get
			{
				return base.Methods;
			}
		}

		/// <summary>
		/// Gets the name of the <see cref="ScriptConfig"/> object.
		/// </summary>
		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Gets the description of the <see cref="ScriptConfig"/> object.
		/// </summary>
		public override string Description
		{
			get
			{
				return this.description;
			}
		}
		
		/// <summary>
		/// Gets the version of the <see cref="ScriptConfig"/> object.
		/// </summary>
		public string Version
		{
			get;
		}

		/// <summary>
		/// Gets or sets the <see cref="ScriptTypeConverterBase"/> used for converting between client side strings and .NET variables/parameters/return values.
		/// </summary>
		public ScriptTypeConverterBase TypeConverter
		{
			get
			{
				return this.typeConv;
			}

			set
			{
				if ( value != null )
				{
					this.typeConv = value;
				}
			}
		}

		/// <summary>
		/// Adds methods (from the <see cref="ScriptableAttribute"/>) to the collection.
		/// </summary>
		/// <param name="obj">The <see cref="IScriptable"/> object</param>
		/// <returns><b>true</b> if successful, <b>false</b> otherwise.</returns>
		/// <remarks>Use this method to specify <i>root-level</i> items for servers that reply directly to a client instead of going through an object to specify commands.</remarks>
		public bool AddMethods( IScriptable obj )
		{
			return AddMethodsToList( this, obj );
		}

		/// <summary>
		/// Adds an <see cref="IScriptable"/> object to the container.
		/// </summary>
		/// <param name="obj">The <see cref="IScriptable"/> object</param>
		/// <returns><b>true</b> if successful, <b>false</b> otherwise.</returns>
		public bool AddObject( IScriptable obj )
		{
			return AddObjectToList( this, obj );
		}

		/// <summary>
		/// Adds an <see cref="IScriptableProvider"/> object and all its sub-objects to the container.
		/// </summary>
		/// <param name="obj">The <see cref="IScriptableProvider"/> object</param>
		/// <returns><b>true</b> if successful, <b>false</b> otherwise.</returns>
		public bool AddObjects( IScriptableProvider obj )
		{
			return AddObjectsToList( this, obj );
		}

		/// <summary>
		/// Clears all root objects and methods from the <see cref="ScriptConfig"/>.
		/// </summary>
		/// <remarks>This is very useful to do when more than one client can connect, but each client needs specific access to object(s).</remarks>
		public void Clear()
		{
			ClearList();
		}

		/// <summary>
		/// Transforms the <see cref="ScriptConfig"/> object into an <i>XML document</i> that describes the scripting interface.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes.</param>
		/// <returns>An XML node containing information about the scripting <b> root </b> interface.</returns>
		public override XmlNode ToXmlNode( XmlDocument doc )
		{
			// Create a new tag element
			XmlElement pGrp = doc.CreateElement( "config" );

			// Get list nodes
			XmlNode pObjGrp = WriteListToXmlNode( doc, ScriptNodeType.Object );
			XmlNode pMthGrp = WriteListToXmlNode( doc, ScriptNodeType.Method );
			
			// Build into one
			pGrp.SetAttribute( "name", name );
            pGrp.SetAttribute( "version", this.Version );
			pGrp.SetAttribute( "description", description );
			pGrp.AppendChild( pObjGrp );
			pGrp.AppendChild( pMthGrp );
			
			// Return the node
			return pGrp;			
		}

		/// <summary>
		/// This method is responsible for running an specific command into the scripting interface and returning an XML response to the client.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes for the response.</param>
		/// <param name="command_node">The command node containing the ID of the command to run.</param>
		/// <returns>XML-based response document for the command executed.</returns>
		protected internal override XmlNode RunXmlCommand( XmlDocument doc, XmlNode command_node )
		{
			return base.RunXmlCommand( doc, command_node );
		}

		/// <summary>
		/// Creates a new instance of <see cref="ScriptConfig"/>
		/// </summary>
		/// <param name="name">The name of the object.</param>
		/// <param name="description">The description of the object.</param>
		/// <param name="version">The version of the scripting server.</param>
		public ScriptConfig( string name, string description, string version )
			: base( null, ScriptNodeType.Config )
		{
			this.name = name;
			this.description = description;
			this.Version = version;
			this.typeConv = new ASCIITypeConverter();
		}
	}
}
