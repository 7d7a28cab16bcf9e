using System;
using System.Xml;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This class is used to map script parameters to a parameter of a <see cref="ScriptMethodNode"/>.
	/// </summary>
	public class ScriptParameterNode : ScriptNodeBase
	{
		private string name;
		private string description;

		/// <summary>
		/// Gets the <see cref="ScriptParameterType"/> of the parameter.
		/// </summary>
		public ScriptParameterType ParameterType
		{
			get;
		}

		/// <summary>
		/// Returns <b>true</b> if this parameter node is a <i>return value</i>, or <b>false</b> otherwise.
		/// </summary>
		public bool IsRetVal
		{
			get;
		}

		/// <summary>
		/// Gets the name of the parameter.
		/// </summary>
		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Gets the description of the parameter.
		/// </summary>
		public override string Description
		{
			get
			{
				return this.description;
			}
		}

		/// <summary>
		/// Transforms the <see cref="ScriptParameterNode"/> into an XML node representation of this object (using <see cref="ScriptParameterType"/> as the resultant type).
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes.</param>
		/// <returns>An XML node representing this <see cref="ScriptParameterNode"/> object.</returns>
		public override XmlNode ToXmlNode( XmlDocument doc )
		{
			XmlElement pBase = doc.CreateElement( IsRetVal ? "retval" : "arg" );
			if ( !IsRetVal )
			{
				pBase.SetAttribute( "name", name );
			}
			pBase.SetAttribute( "type", ScriptTypes.GetScriptName( ParameterType ) );
			return pBase;
		}

		/// <summary>
		/// Takes an <see cref="XmlNode"/> and converts it to a value.
		/// </summary>
		/// <param name="paramNode">The <see cref="XmlNode"/> with the <i>text element</i> with the parameter value in it.</param>
		/// <returns>The value of the converted parameter as an <see cref="Object"/>.</returns>
		protected internal Object GetValueFromXml( XmlNode paramNode )
		{
			return this.OwnerConfig.TypeConverter.FromString( paramNode.InnerText, this.ParameterType );
		}

		/// <summary>
		/// Takes an <see cref="Object"/> value and converts it to a node in an <see cref="XmlDocument"/>.
		/// </summary>
		/// <param name="doc">The source document used for allocating new <i>arguments</i> XML nodes.</param>
		/// <param name="value">The <see cref="Object"/> value to convert.</param>
		/// <returns>An <see cref="XmlNode"/> containing this parameter node along with the associated value.</returns>
		protected internal XmlNode GetXmlFromValue( XmlDocument doc, Object value )
		{
			// Pass-through exceptions
			XmlElement argNode = doc.CreateElement( IsRetVal ? "retval" : "arg" );
			argNode.InnerText = this.OwnerConfig.TypeConverter.ToString( value, this.ParameterType );
			return argNode;
		}

		/// <summary>
		/// Internal use only.
		/// </summary>
		protected internal override XmlNode RunXmlCommand( XmlDocument doc, XmlNode command_node )
		{
			return null;
		}
		
		/// <summary>
		/// Creates an instance of <see cref="ScriptParameterNode"/> that is <b>not</b> a RetVal type.
		/// </summary>
		internal ScriptParameterNode( ScriptConfig owner, ScriptParameterType type, string name, string description )
			: base( owner, ScriptNodeType.Parameter )
		{
			this.name = name;
			this.description = description;
			this.ParameterType = type;
			this.IsRetVal = false;
		}

		/// <summary>
		/// Creates an instance of <see cref="ScriptParameterNode"/> that should be a simple type (as given in <see cref="ScriptParameterType"/>).
		/// </summary>
		/// <param name="owner">The <see cref="ScriptConfig"/> that owns this node.</param>
		/// <param name="type">A <see cref="ScriptParameterType"/> to use for this parameter.</param>
		/// <param name="name">The name of this parameter.</param>
		/// <param name="description">The description of this parameter.</param>
		/// <param name="is_ret_val"><b>true</b> if this parameter is a <i>return value</i>, <b>false</b> otherwise.</param>
		internal ScriptParameterNode( ScriptConfig owner, ScriptParameterType type, string name, string description, bool is_ret_val )
			: base( owner, is_ret_val ? ScriptNodeType.Return : ScriptNodeType.Parameter )
		{
			this.name = name;
			this.description = description;
			this.ParameterType = type;
			this.IsRetVal = is_ret_val;
		}
	}
}
