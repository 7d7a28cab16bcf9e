using System;
using System.Xml;
using System.Reflection;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This class is used to map script method invocations to a method (based on its <see cref="MethodInfo"/>) into a <see cref="ScriptNodeBase"/>-derived instance.
	/// </summary>
    public class ScriptMethodNode : ScriptNodeBase
	{
		private string name;
		private string description;
		private object decObject;

		/// <summary>
		/// Gets the name of this method.
		/// </summary>
		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Gets the description of this method.
		/// </summary>
		public override string Description
		{
			get
			{
				return this.description;
			}
		}

		/// <summary>
		/// Gets the <see cref="MethodInfo"/> object that this node is mapped to.
		/// </summary>
		public MethodInfo Item
		{
			get;
		}

		/// <summary>
		/// Gets the collection of <see cref="ScriptNodeBase"/> (of types <see cref="ScriptNodeType.Parameter"/>) that are mapped to this method's parameters.
		/// </summary>
		public ScriptNodeList Parameters
		{
			get;
		}
		
		/// <summary>
		/// Gets the <see cref="ScriptNodeBase"/> (of type <see cref="ScriptNodeType.RetVal"/>) that is mapped to this method's return value.
		/// </summary>
		public ScriptNodeBase ReturnValue
		{
			get;
		}
		
		/// <summary>
		/// Transforms the <i>static</i> data members of this class (method name, description, list of parameters, and return types) into an XML node representation of this object.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes.</param>
		/// <returns>An <see cref="XmlNode"/> of all the <i>static</i> properties of this class.</returns>
		public override XmlNode ToXmlNode( XmlDocument doc )
		{
			XmlElement pMth = doc.CreateElement( "method" );
			XmlNode pArgs = doc.CreateElement( "args" );
			XmlNode pRets = doc.CreateElement( "retvals" );

			// Method name and description
			pMth.SetAttribute( "name", this.name );
			pMth.SetAttribute( "description", this.description );

			// Build arg list
			foreach ( ScriptNodeBase pn in Parameters )
			{
				pArgs.AppendChild( pn.ToXmlNode( doc ) );
			}
			pRets.AppendChild( ReturnValue.ToXmlNode( doc ) );

            pMth.AppendChild(pArgs);
            pMth.AppendChild(pRets);

            return pMth;
		}

		/// <summary>
		/// Invokes a set of parameters written in <see cref="XmlDocument"/> format for a <see cref="ScriptNodeBase"/> (of type <see cref="ScriptNodeType.Method"/>) on the mapped method.
		/// </summary>
		/// <param name="doc">The source XML document used for creating new XML nodes for the response.</param>
		/// <param name="command_node">An <see cref="XmlNode"/> object containing an <i>arguments</i> chunk of XML (commandName -&gt; args).</param>
		/// <returns>The XML-based result of executing the method call as an <see cref="XmlNode"/> object.</returns>
		protected internal override XmlNode RunXmlCommand( XmlDocument doc, XmlNode command_node )
		{
			// Catch pass-through protocol exceptions
			try
			{
				// Get a list of parameters
				XmlNodeList argList = ( command_node as XmlElement ).GetElementsByTagName( "arg" );
				if ( argList.Count != Parameters.Count )
				{
					throw new TargetParameterCountException();
				}

				// Run through parameters and cast value to appropriate internal strong type value
				Object[] args = new Object[ Parameters.Count ];
				for ( int i = 0; i < args.Length; i++ )
				{
					args[ i ] = ( Parameters[ i ] as ScriptParameterNode ).GetValueFromXml( argList[ i ] );
				}

				// Invoke the method with casted parameters
				Object retVal = this.Item.Invoke( this.decObject, args );

				// Cast return values to XML object
				XmlElement xmlRetVals = doc.CreateElement( "retvals" );

				// Check if nothing is expected back
				if ( ( this.ReturnValue as ScriptParameterNode ).ParameterType != ScriptParameterType.Void )
				{
					xmlRetVals.AppendChild( ( this.ReturnValue as ScriptParameterNode ).GetXmlFromValue( doc, retVal ) );
				}

				// Return node
				return xmlRetVals;
			}

			// Exception handling
			catch ( ScriptException )
			{
				throw;
			}

			// Parameters are invalid
			catch ( System.ArgumentException aerr )
			{
				throw new ScriptException( ScriptExceptionCode.Argument, aerr );
			}

			// Exception was delivered from internal routine, preserve it
			catch ( System.Reflection.TargetInvocationException terr )
			{
				if ( terr.InnerException is ScriptException )
				{
					throw terr.InnerException;
				}
				else
				{
					throw new ScriptException( terr.InnerException );
				}
			}

			// Parameters were not specified correctly or in the correct count
			catch ( TargetParameterCountException perr )
			{
				throw new ScriptException( ScriptExceptionCode.ParameterCount, perr );
			}

			// All other exceptions that cannot be predicted
			catch ( Exception err )
			{
				throw new ScriptException( ScriptExceptionCode.Unknown, err.Message, err );
			}
		}
		
		/// <summary>
		/// Constructs an instance of the <see cref="ScriptNodeBase"/>-derived node from a specific <see cref="MethodInfo"/>.
		/// </summary>
		/// <param name="owner">The <see cref="ScriptConfig"/> that owns this node.</param>
		/// <param name="item">The <see cref="MethodInfo"/> to inspect and construct this object with.</param>
		/// <param name="dec_object">The object the method is invoked on.</param>
		/// <param name="name">The name of the method that is given to it by a <see cref="ScriptableAttribute"/> attribute.</param>
		/// <param name="description">The description of the method that is given to it by a <see cref="ScriptableAttribute"/> attribute.</param>
		internal ScriptMethodNode( ScriptConfig owner, MethodInfo item, object dec_object, string name, string description )
			: base( owner, ScriptNodeType.Method )
		{
			// Collect parameter information
			ParameterInfo[] parms = item.GetParameters();

			// Build list
			this.Parameters = new ScriptNodeList();
			if ( parms != null )
			{
				for ( int i = 0; i < parms.Length; i++ )
				{
					this.Parameters.Add( new ScriptParameterNode( this.OwnerConfig, ScriptTypes.GetScriptType( parms[ i ].ParameterType ), parms[ i ].Name, string.Empty ) );
				}
			}

			// Build RetVal
			this.ReturnValue = new ScriptParameterNode( this.OwnerConfig, ScriptTypes.GetScriptType( item.ReturnType ), string.Empty, string.Empty, true );

			// Save parameters
			this.Item = item;
			this.name = name;
			this.description = description;
			this.decObject = dec_object;
		}
	}
}
