using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using System.Text.RegularExpressions;

// ScriptNodeList
// ScriptNodeEnumerator
// ScriptNodeBase
// ScriptNodeContainer

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This class contains a typed collection of <see cref="ScriptNodeBase"/> objects for use in enumerating the <see cref="ScriptConfig"/>.
	/// </summary>
	public class ScriptNodeList : IEnumerable
	{
		/// <summary>
		/// Gets the total number of <see cref="ScriptNodeBase"/> objects in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return list.Count;
			}
		}

		/// <summary>
		/// Gets the specific <see cref="ScriptNodeBase"/> based on the value at an index.
		/// </summary>
		/// <param name="index">The integer index (must be valid).</param>
		/// <returns>The specific <see cref="ScriptNodeBase"/> object into the collection based on the index.</returns>
		public ScriptNodeBase this[ int index ]
		{
			get
			{
				return ((ScriptNodeBase)list[ index ]);
			}
		}

		/// <summary>
		/// Determines if a specific <see cref="ScriptNodeBase"/> object exists in the collection.
		/// </summary>
		/// <param name="value">The <see cref="ScriptNodeBase"/> object to determine existence in the collection.</param>
		/// <returns><b>true</b> if the <see cref="ScriptNodeBase"/> object is found in the collection, <b>false</b> otherwise.</returns>
		public bool Contains( ScriptNodeBase value )
		{
			return list.Contains( value );
		}

		/// <summary>
		/// Determines the index of a specific <see cref="ScriptNodeBase"/> object in the collection.
		/// </summary>
		/// <param name="value">The <see cref="ScriptNodeBase"/> object to locate in the collection.</param>
		/// <returns>The index of the <see cref="ScriptNodeBase"/> object in the collection if found, or <b>-1</b> otherwise.</returns>
		public int IndexOf( ScriptNodeBase value )
		{
			return list.IndexOf( value );
		}

		/// <summary>
		/// Gets an enumerator object to iterate through the <see cref="ScriptNodeList"/>.
		/// </summary>
		/// <returns>A specific <see cref="ScriptNodeEnumerator"/> object to enumerate through this <see cref="ScriptNodeList"/> collection.</returns>
		public IEnumerator GetEnumerator()
		{
			return new ScriptNodeEnumerator( this );
		}

		internal void Clear()
		{
			list.Clear();
		}

		internal void Insert( int index, ScriptNodeBase value )
		{
			list.Insert( index, value );
		}

		internal void Remove( ScriptNodeBase value )
		{
			list.Remove( value );
		}

		internal int Add( ScriptNodeBase value )
		{
			return list.Add( value );
		}
		
		private ArrayList list;

		internal ScriptNodeList()
		{
			list = new ArrayList();
		}
	}

	/// <summary>
	/// This class contains an enumerator for a <see cref="ScriptNodeList"/>.
	/// </summary>
	internal class ScriptNodeEnumerator : IEnumerator
	{
		private ScriptNodeList list;
		private Int32 index;

		public ScriptNodeEnumerator(ScriptNodeList list)
		{
			this.list = list;
			this.index = -1;
		}

		public Object Current
		{
			get
			{
				return list[ index ];
			}
		}

		public void Reset()
		{
			index = -1;
		}
		
		public bool MoveNext()
		{
			index++;
			return ( index < list.Count );
		}
	}

	/// <summary>
	/// This base class of <i>configuration</i> nodes provides support for enumerating valid commands and communicating between client and server.
	/// </summary>
	public abstract class ScriptNodeBase
	{
		/// <summary>
		/// Implement in a class to get the name of the object.  This is typically used to generate the list of commands for the CONFIG? query command.
		/// </summary>
		public abstract string Name
		{
			get;
		}

		/// <summary>
		/// Implement in a class to get the description of the object.  This is typically used to generate the list of commands for the CONFIG? query command.
		/// </summary>
		public abstract string Description
		{
			get;
		}

		/// <summary>
		/// The <see cref="ScriptNodeType"/> of the node being modeled by this class.
		/// </summary>
		public ScriptNodeType NodeType
		{
			get;
			private set;
		}

		/// <summary>
		/// The <see cref="ScriptConfig"/> object that owns this node.
		/// </summary>
		public ScriptConfig OwnerConfig
		{
			get;
		}

		/// <summary>
		/// Overridden in implementing classes to provide an XML-based version of the status of the object since XML transport is used.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes.</param>
		/// <returns>An XML node containing information about the node derived from this class.</returns>
		public abstract XmlNode ToXmlNode( XmlDocument doc );

		/// <summary>
		/// This method is responsible for running an specific command into the <i>configuration</i> of the scripting server and return XML response to the client.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes for the response.</param>
		/// <param name="commandNode">The ID (or <i>name</i>) of the command to run.</param>
		/// <returns>XML-based response document for the command executed.</returns>
		protected internal abstract XmlNode RunXmlCommand( XmlDocument doc, XmlNode commandNode );

		/// <summary>
		/// Changes to a specific <see cref="ScriptNodeType"/> (used by external child classes specific implementation only).
		/// </summary>
		/// <param name="nodeType">The new <see cref="ScriptNodeType"/> for the node derived in a child class.</param>
		protected void SetType( ScriptNodeType nodeType )
		{
			this.NodeType = nodeType;
		}

		/// <summary>
		/// Create an instance of the <see cref="ScriptNodeBase"/> class for use in child classes.
		/// </summary>
		/// <param name="owner">The <see cref="ScriptConfig"/> object that owns this node.</param>
		/// <param name="nodeType">The <see cref="ScriptNodeType"/> to set this node to.</param>
		protected ScriptNodeBase( ScriptConfig owner, ScriptNodeType nodeType )
		{
			this.NodeType = nodeType;
			this.OwnerConfig = owner;
		}
	}

	/// <summary>
	/// This base class of node <i>configuration</i> object containers provides for holding tree-based objects
	/// and methods as a part of the object model.
	/// </summary>
	/// <remarks>This class is overridden in the <see cref="ScriptConfig"/> and <see cref="ScriptObjectNode"/> objects.</remarks>
	public abstract class ScriptNodeContainer : ScriptNodeBase
	{
		private const string PATTERNOBJECT = @"\A\w+[.]{1}"; // Match 'object.' at beginning of string only
		private const string PATTERNMETHOD = @"\A\w+\Z";     // Match 'method' only string
		private Regex reObject;
		private Regex reMethod;

		/// <summary>
		/// A <see cref="ScriptNodeList"/> of objects that belong to this container object.
		/// </summary>
		protected ScriptNodeList Objects
		{
			get;
		}

		/// <summary>
		/// A <see cref="ScriptNodeList"/> of methods that belong to this container object.
		/// </summary>
		protected ScriptNodeList Methods
		{
			get;
		}

		/// <summary>
		/// Clears both the <see cref="Objects"/> and <see cref="Methods"/> collections in this container object.
		/// </summary>
		public void ClearList()
		{
			this.Methods.Clear();
			this.Objects.Clear();
		}

		/// <summary>
		/// This method is responsible for running an specific command into the <i>configuration</i> of the scripting server and return XML response to the client.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes for the response.</param>
		/// <param name="command_node">The command node containing the ID (or <i>name</i>) of the command to run.</param>
		/// <returns>XML-based response document for the command executed.</returns>
		/// <remarks>This method is typically re-implemented in derived classes.</remarks>
		protected internal override XmlNode RunXmlCommand( XmlDocument doc, XmlNode command_node )
		{
			try
			{
				// Command name should be placed in the 'name' attribute of the 'command' node
				XmlAttribute nameAttribute = ( command_node as XmlElement ).GetAttributeNode( "name" );
				if ( nameAttribute == null )
				{
					throw new ScriptException( ScriptExceptionCode.Format, "Exception: Invalid command format; Command name not specified.", null );
				}

				// Is the command valid and point do an object?
				// It could also point to a method via "object.method"
				string commandName = nameAttribute.Value;
				Match instanceMatch = this.reObject.Match( commandName );
				if ( instanceMatch.Success )
				{
					// Search for a match to the remainder of the command with available objects (the next entry)
					string strObject = instanceMatch.Value.TrimEnd( '.' );
					foreach ( ScriptNodeBase node in this.Objects )
					{
						if ( strObject.Equals( node.Name, StringComparison.Ordinal ) )
						{
							// Strip off the object name from the command name
							nameAttribute.Value = this.reObject.Replace( commandName, string.Empty );

							try
							{
								// Run the requested command on the command node and return its response node
								return node.RunXmlCommand( doc, command_node );
							}
							finally
							{
								// Replace the original object name back in the original command
								nameAttribute.Value = commandName;
							}
						}
					}
					throw new ScriptException( ScriptExceptionCode.Object, "Exception: Invalid command; Object '" + strObject + "' not found.", null );
				}

				// If it fails an object, try the method
				instanceMatch = this.reMethod.Match( commandName );
				if ( instanceMatch.Success )
				{
					// Grab the argument node
					XmlNode argNode = command_node[ "args" ];
					if ( argNode == null )
					{
						throw new ScriptException( ScriptExceptionCode.Format, "Exception: Invalid command format; Arguments not correctly specified.", null );
					}

					// Search for the method in the method list and execute it if found
					foreach ( ScriptNodeBase node in this.Methods )
					{
						if ( instanceMatch.Value.Equals( node.Name, StringComparison.Ordinal ) )
						{
							// Run the method
							return node.RunXmlCommand( doc, argNode );
						}
					}
					throw new ScriptException( ScriptExceptionCode.Method, "Exception: Invalid command; Method '" + instanceMatch.Value + "' not found.", null );
				}

				// Well, it didn't match an object or method
				throw new ScriptException( ScriptExceptionCode.Format, "Exception: Invalid command format; Missing object or method in command name.", null );
			}

			catch ( ScriptException )
			{
				throw;
			}
			catch ( Exception err )
			{
				throw new ScriptException( ScriptExceptionCode.Unknown, err );
			}
		}

		/// <summary>
		/// Adds methods (from the <see cref="ScriptableAttribute"/>) to the <see cref="Methods"/> collection.
		/// </summary>
		/// <param name="owner">The <see cref="ScriptConfig"/> containing this object.</param>
		/// <param name="obj">The <see cref="IScriptable"/> object</param>
		/// <returns><b>true</b> if successful, <b>false</b> otherwise.</returns>
		/// <remarks>Implementation for * command functionality is dependent on the derived type.</remarks>
		protected virtual bool AddMethodsToList( ScriptConfig owner, IScriptable obj )
		{
			// Get type of the class
			MethodInfo[] methodList = obj.GetType().GetMethods();

			// Parameter information
			Type paramType = typeof( ScriptableAttribute );

			// Loop through attributes
			for ( int i = 0; i < methodList.Length; i++ )
			{
				// If the attribute is found in the type, add it to the list
				if ( Attribute.IsDefined( methodList[ i ], paramType ) )
				{
					// Convert attribute to a value
					var atrb = (ScriptableAttribute)Attribute.GetCustomAttribute( methodList[ i ], paramType );
					string atrbName = ( atrb.Name == null ? methodList[ i ].Name : atrb.Name );
					string atrbDescription = ( atrb.Description == null ? string.Empty : atrb.Description );

					// Add the method to the container
					Methods.Add( new ScriptMethodNode( owner, methodList[ i ], obj, atrbName, atrbDescription ) );
				}
			}
			return true;
		}

		/// <summary>
		/// Adds an <see cref="IScriptable"/> object to the container.
		/// </summary>
		/// <param name="owner">The <see cref="ScriptConfig"/> containing this object.</param>
		/// <param name="obj">The <see cref="IScriptable"/> object</param>
		/// <returns><b>true</b> if successful, <b>false</b> otherwise.</returns>
		protected virtual bool AddObjectToList( ScriptConfig owner, IScriptable obj )
		{
			Objects.Add( new ScriptObjectNode( owner, obj ) );
			return true;
		}

		/// <summary>
		/// Adds an <see cref="IScriptableProvider"/> object and all its sub-objects to the container.
		/// </summary>
		/// <param name="owner">The <see cref="ScriptConfig"/> containing this object.</param>
		/// <param name="obj">The <see cref="IScriptableProvider"/> object</param>
		/// <returns><b>true</b> if successful, <b>false</b> otherwise.</returns>
		protected virtual bool AddObjectsToList( ScriptConfig owner, IScriptableProvider obj )
		{
			bool b = false;

			// Create objects
			IScriptable[] types = obj.ScriptItems;
			if ( types != null && types.Length > 0 )
			{
				b = true;
				for ( int i = 0; i < types.Length; i++ )
				{
					b = b && AddObjectToList( owner, types[ i ] );
				}
			}
			
			// Return result
			return b;
		}

		/// <summary>
		/// Converts the <see cref="Objects"/> and <see cref="Methods"/> lists to an <see cref="XmlNode"/>.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes.</param>
		/// <param name="type">Which list to convert.</param>
		/// <returns>XML version of the list.</returns>
		protected virtual XmlNode WriteListToXmlNode( XmlDocument doc, ScriptNodeType type )
		{
			// Get the list
			ScriptNodeList innerList;
			string innerName;
			switch ( type )
			{
				case ScriptNodeType.Method:
					innerList = this.Methods;
					innerName = "methods";
					break;
				case ScriptNodeType.Object:
					innerList = this.Objects;
					innerName = "objects";
					break;
				default:
					// This shouldn't happen!
					return null;
			}

			// Create a new tag element
			XmlElement pGrp = doc.CreateElement( innerName );

			// Go through the list and add all child nodes
			foreach ( ScriptNodeBase node in innerList )
			{
				pGrp.AppendChild( node.ToXmlNode( doc ) );
			}
			return pGrp;
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptNodeContainer"/> for use by child classes.
		/// </summary>
		protected ScriptNodeContainer( ScriptConfig owner, ScriptNodeType nodeType )
			: base( owner, nodeType )
		{
			this.Objects = new ScriptNodeList();
			this.Methods = new ScriptNodeList();
			this.reObject = new Regex( PATTERNOBJECT );
			this.reMethod = new Regex( PATTERNMETHOD );
		}
	}
}
