using System;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// Enumeration of possible scripting command error codes.
	/// When some <see cref="Exception"/> is called from an interface, is should <b>always</b> return one of the following <see cref="ScriptExceptionCode">Return Codes</see>.
	/// </summary>
	public sealed class ScriptExceptionCode
	{
		/// <summary>
		/// No error occurred.
		/// </summary>
		public const int None = 0;

		/// <summary>
		/// An unknown error occurred.
		/// </summary>
		public const int Unknown = 1;

		/// <summary>
		/// Command syntax format is incorrect.
		/// </summary>
		public const int Format = 2;

		/// <summary>
		/// Invalid object was specified by the script.
		/// </summary>
		public const int Object = 3;

		/// <summary>
		/// Invalid method was specified by the script.
		/// </summary>
		public const int Method = 4;

		/// <summary>
		/// Invalid number of parameters were passed in.
		/// </summary>
		public const int ParameterCount = 5;

		/// <summary>
		/// An argument not valid for the context of the method or object was passed in.
		/// </summary>
		public const int Argument = 6;

		private ScriptExceptionCode()
		{
		}
	}

	/// <summary>
	/// Enumeration of node types that a <see cref="ScriptConfig"/> may contain.
	/// </summary>
	public enum ScriptNodeType
	{
		/// <summary>
		/// A node type containing all properties and child objects and methods of an object model.
		/// </summary>
		Config,

		/// <summary>
		/// A node type containing properties and child objects and methods of an object model.
		/// </summary>
		Object,

		/// <summary>
		/// A node type containing properties and parameters and return values of a member method call.
		/// </summary>
		Method,

		/// <summary>
		/// A node type containing properties of a parameter used in a <see cref="ScriptNodeType.Method"/> type.
		/// </summary>
		Parameter,

		/// <summary>
		/// A node type containing properties of a return value used in a <see cref="ScriptNodeType.Method"/> type.
		/// </summary>
		RetVal
	};

	/// <summary>
	/// Enumeration of simple types that are passable as parameters and writeable (and readable) as a return value in a general "array" table.
	/// </summary>
	public enum ScriptParameterType
	{
		/// <summary>
		/// Explicitly defines a null (void) tpye with no value.
		/// </summary>
		Null,
		/// <summary>
		/// Explicitly defines a <see cref="ScriptParameterType"/> as being a <b>byte</b> where the value is an unsigned number from 0...255 (full 1 byte).
		/// </summary>
		Byte,
		/// <summary>
		/// Explicitly defines a <see cref="ScriptParameterType"/> as being a 2-byte integer where the value is a signed number -32768...32767.
		/// </summary>
		Int16,
		/// <summary>
		/// Explicitly defines a <see cref="ScriptParameterType"/> as being a 4-byte integer where the value is a signed number -2147483648...2147483647.
		/// </summary>
		Int32,
		/// <summary>
		/// Explicitly defines a <see cref="ScriptParameterType"/> as being a true/false value where the value is an unsigned number from 0...255 (full 1 byte).
		/// </summary>
		Boolean,
		/// <summary>
		/// Explicitly defines a <see cref="ScriptParameterType"/> as being a single-precision floating point number value.
		/// </summary>
		Single,
		/// <summary>
		/// Explicitly defines a <see cref="ScriptParameterType"/> as being a double-precision floating point number value.
		/// </summary>
		Double,
		/// <summary>
		/// Explicitly defines a <see cref="ScriptParameterType"/> as being a UTF-8 character string.
		/// </summary>
		String,
		/// <summary>
		/// Explicitly defines a <see cref="ScriptParameterType"/> as being a Hexadecimal/Hex string.
		/// </summary>
		Hex
	};

	/// <summary>
	/// This class contains code also for converting <see cref="ScriptParameterType"/> to <see cref="Type"/>.
	/// </summary>
	public sealed class ScriptTypes
	{
		/// <summary>
		/// This method converts the CLR <see cref="System.Type"/> to a <see cref="ScriptParameterType"/> enumeration.
		/// </summary>
		/// <param name="type">The CLR <see cref="System.Type"/> to assign this value to.</param>
		/// <returns>The <see cref="ScriptParameterType"/> as converted from the CLR type.</returns>
		public static ScriptParameterType GetScriptType( Type type )
		{
			if ( type.Equals( typeof( byte ) ) )
			{
				return ScriptParameterType.Byte;
			}
			if ( type.Equals( typeof( Int16 ) ) )
			{
				return ScriptParameterType.Int16;
			}
			if ( type.Equals( typeof( Int32 ) ) )
			{
				return ScriptParameterType.Int32;
			}
			if ( type.Equals( typeof( bool ) ) )
			{
				return ScriptParameterType.Boolean;
			}
			if ( type.Equals( typeof( float ) ) )
			{
				return ScriptParameterType.Single;
			}
			if ( type.Equals( typeof( double ) ) )
			{
				return ScriptParameterType.Double;
			}
			if ( type.Equals( typeof( string ) ) )
			{
				return ScriptParameterType.String;
			}
			if ( type.Equals( typeof( void ) ) )
			{
				return ScriptParameterType.Null;
			}
			throw new ArgumentException( "Script type is not neither a valid 'DortaTor.Vector.Scripting.ScriptParameterType' or CLR-based type." );
		}

		/// <summary>
		/// This method converts a <see cref="ScriptParameterType"/> back to the CLR-based <see cref="Type"/> it was converted from.
		/// </summary>
		/// <param name="type">The <see cref="ScriptParameterType"/> that was converted from.</param>
		/// <returns>The converted value in CLR format based on the parameter given.</returns>
		public static Type GetScriptType( ScriptParameterType type )
		{
			switch ( type )
			{
				case ScriptParameterType.Byte:
				case ScriptParameterType.Hex:
					return typeof( byte );
				case ScriptParameterType.Int16:
					return typeof( Int16 );
				case ScriptParameterType.Int32:
					return typeof( Int32 );
				case ScriptParameterType.Boolean:
					return typeof( bool );
				case ScriptParameterType.Single:
					return typeof( float );
				case ScriptParameterType.Double:
					return typeof( double );
				case ScriptParameterType.String:
					return typeof( string );
				case ScriptParameterType.Null:
					return typeof( void );
				default:
					throw new ArgumentException( "ScriptParameterType is not valid." );
			}
		}

		/// <summary>
		/// Takes a <see cref="ScriptParameterType"/> and maps it to its .NET runtime type name.
		/// </summary>
		/// <param name="type">The <see cref="ScriptParameterType"/> that will be translated into a .NET type.</param>
		/// <returns>A string containing the runtime type name.</returns>
		public static string GetRuntimeType( ScriptParameterType type )
		{
			switch ( type )
			{
				case ScriptParameterType.Byte:
				case ScriptParameterType.Hex:
					return "byte";

				case ScriptParameterType.Int16:
					return "System.Int16";
				case ScriptParameterType.Int32:
					return "System.Int32";

				case ScriptParameterType.Boolean:
					return "System.Byte";
				case ScriptParameterType.Single:
					return "System.Single";
				case ScriptParameterType.Double:
					return "System.Double";
				case ScriptParameterType.String:
					return "System.String";
				case ScriptParameterType.Null:
					return "void";

				default:
					throw new ArgumentException( "ScriptParameterType is not valid." );
			}
		}

		/// <summary>
		/// This method returns the string name of the script type in the enumeration.
		/// </summary>
		/// <param name="paramType">The parameter enumeration value.</param>
		/// <returns>The string value of the enumeration.</returns>
		public static string GetScriptName( ScriptParameterType paramType )
		{
			switch ( paramType )
			{
				case ScriptParameterType.Null:
					return "Null";

				case ScriptParameterType.Byte:
				case ScriptParameterType.Hex:
					return "Byte";

				case ScriptParameterType.Int16:
				case ScriptParameterType.Int32:
					return "Integer";

				case ScriptParameterType.Boolean:
					return "Boolean";

				case ScriptParameterType.Single:
				case ScriptParameterType.Double:
					return "Real";

				case ScriptParameterType.String:
					return "String";

				default:
					throw new ArgumentException( "ScriptParameterType is not valid." );
			}
		}
	}
}
