using System;
using System.Xml;

namespace DortaTor.Vector.Scripting 
{
	/// <summary>
	/// This object is used internally by other classes to add objects to a <see cref="ScriptConfig"/> configuration.
	/// </summary>
    public class ScriptObjectNode : ScriptNodeContainer
	{
		/// <summary>
		/// The object <see cref="IScriptable.Name"/> property.
		/// </summary>
		public override string Name
		{
			get
			{
				return this.Item.Name;
			}
		}

		/// <summary>
		/// The object <see cref="IScriptable.Description"/> property.
		/// </summary>
		public override string Description
		{
			get
			{
				return this.Item.Description;
			}
		}

		/// <summary>
		/// Gets the collection of objects contained in this object (if it is an <see cref="IScriptableProvider"/>)
		/// </summary>
		public new ScriptNodeList Objects
		{
			get
			{
				return base.Objects;
			}
		}

		/// <summary>
		/// Gets the collection of method nodes that correspond to <i>functions</i> in this object based on <see cref="ScriptableAttribute"/> attributes.
		/// </summary>
		public new ScriptNodeList Methods
		{
			get
			{
				return base.Methods;
			}
		}

		/// <summary>
		/// Gets the item that the node represents in the object model.
		/// </summary>
		public IScriptable Item
		{
			get;
		}

		/// <summary>
		/// Transforms the <see cref="ScriptObjectNode"/> and all child nodes into an <i>XML document</i> that describes the scripting interface.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes.</param>
		/// <returns>An XML node containing information about the scripting <i>object</i> interface.</returns>
		public override XmlNode ToXmlNode( XmlDocument doc )
		{
			XmlElement pGrp = doc.CreateElement( "object" );

			// Get list nodes
			XmlNode pObjGrp = WriteListToXmlNode( doc, ScriptNodeType.Object );
			XmlNode pMthGrp = WriteListToXmlNode( doc, ScriptNodeType.Method );
			
			// Build into one
			pGrp.SetAttribute( "name", this.Item.Name );
			pGrp.SetAttribute( "description", this.Item.Description );
			pGrp.AppendChild( pObjGrp );
			pGrp.AppendChild( pMthGrp );
			
			// Return the node
			return pGrp;			
		}

		/// <summary>
		/// This method is responsible for running an specific command into the scripting interface and returning an XML response to the client.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes for the response.</param>
		/// <param name="command_node">The command node containing the name of the command to run.</param>
		/// <returns>XML-based response document for the command executed.</returns>
		protected internal override XmlNode RunXmlCommand( XmlDocument doc, XmlNode command_node )
		{
			return base.RunXmlCommand( doc, command_node );
		}

		/// <summary>
		/// Create an instance of the <see cref="ScriptObjectNode"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="ScriptConfig"/> that owns this node.</param>
		/// <param name="item">The <see cref="IScriptable"/> object to model into this node.</param>
		internal ScriptObjectNode( ScriptConfig owner, IScriptable item )
			: base( owner, ScriptNodeType.Object )
		{
			this.Item = item;

			// Check if this object provides sub-objects
			Type pt = this.Item.GetType().GetInterface( "IScriptableProvider", false );
			if ( pt != null )
			{
				this.AddObjectsToList( owner, (IScriptableProvider)this.Item );
			}
			// Add my methods
			this.AddMethodsToList( owner, this.Item );
		}
	}
}
