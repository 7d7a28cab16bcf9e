using System;
using System.Globalization;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This class takes all values and converts them into ASCII formatted strings.
	/// </summary>
	/// <remarks>For writing and reading, all types of numbers are base 10 (including hex which is base 16: 0x1F is 31).</remarks>
	public class ASCIITypeConverter : ScriptTypeConverterBase
	{
		/// <summary>
		/// Converts a specific string value into the value to use.
		/// </summary>
		/// <param name="s">The string value to convert into.</param>
		/// <returns>A <b>null</b> reference if no value in the conversion, or the value in a .NET runtime version of "string".</returns>
		/// <remarks>No conversion is even done in this class, since the value returned is the EXACT same value that was input.</remarks>
		protected override object FromString( string s )
		{
			if ( s != null )
			{
				return s;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Converts an object into a string value.
		/// </summary>
		/// <param name="obj">The object to convert into a string value.</param>
		/// <returns>A string value containing the converted value, or a blank means no conversion.</returns>
		/// <remarks>No conversion is even done in this class, since the value returned is the EXACT same value that was input.</remarks>
		protected override string ToString( object obj )
		{
			if ( obj != null )
			{
				return obj.ToString();
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Converts a specific string into a type specified by the <see cref="ScriptParameterType"/> conversion type.
		/// </summary>
		/// <param name="s">The string to convert into another type.</param>
		/// <param name="typeId">The <see cref="ScriptParameterType"/> to convert into another type.</param>
		/// <returns>The type passed in as an <see cref="Object"/> reference.</returns>
		/// <remarks>Strings are converted into all types using <see cref="NumberStyles.Integer">type C</see> base 10 (including Hex which is base 16: 0x1F is 31).</remarks>
		public override Object FromString( string s, ScriptParameterType typeId )
		{
			if ( s != null )
			{
				switch ( typeId )
				{
					case ScriptParameterType.String:
						return s;
					case ScriptParameterType.Null:
						return null;
					case ScriptParameterType.Hex:
					case ScriptParameterType.Byte:
						return Byte.Parse( s, NumberStyles.Integer, CultureInfo.InstalledUICulture );
					case ScriptParameterType.Boolean:
						return Boolean.Parse( s );
					case ScriptParameterType.Int16:
						return Int16.Parse( s, NumberStyles.Integer, CultureInfo.InstalledUICulture );
					case ScriptParameterType.Int32:
						return Int32.Parse( s, NumberStyles.Integer, CultureInfo.InstalledUICulture );
					case ScriptParameterType.Single:
						return Single.Parse( s, CultureInfo.InvariantCulture );
					case ScriptParameterType.Double:
						return Double.Parse( s, CultureInfo.InvariantCulture );
					default:
						throw new ArgumentException( "ScriptParameterType is not valid." );
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Converts a specific string into a number based on the script type and number format passed in.
		/// </summary>
		/// <param name="s">The string to convert into a number.</param>
		/// <param name="typeId">A <see cref="ScriptParameterType"/> that defines the output type of the string.</param>
		/// <param name="numStyle">A <see cref="NumberStyles"/> that defines the type of conversion from string to output type (<see cref="NumberStyles.HexNumber"/> or <see cref="NumberStyles.Integer"/>)</param>
		/// <returns>Converted value as an <see cref="Object"/>.</returns>
		public Object FromString( string s, ScriptParameterType typeId, NumberStyles numStyle )
		{
			if ( s != null )
			{
				switch ( typeId )
				{
					case ScriptParameterType.String:
						return s;
					case ScriptParameterType.Hex:
					case ScriptParameterType.Byte:
						return Byte.Parse( s, numStyle, CultureInfo.InstalledUICulture );
					case ScriptParameterType.Boolean:
						return Boolean.Parse( s );
					case ScriptParameterType.Int16:
						return Int16.Parse( s, numStyle, CultureInfo.InstalledUICulture );
					case ScriptParameterType.Int32:
						return Int32.Parse( s, numStyle, CultureInfo.InstalledUICulture );
					case ScriptParameterType.Single:
						return ( numStyle & NumberStyles.AllowHexSpecifier ) != 0 ? (Single)Int64.Parse( s, numStyle, CultureInfo.InstalledUICulture ) : Single.Parse( s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InstalledUICulture );
					case ScriptParameterType.Double:
						return ( numStyle & NumberStyles.AllowHexSpecifier ) != 0 ? (Double)Int64.Parse( s, numStyle, CultureInfo.InstalledUICulture ) : Double.Parse( s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InstalledUICulture );
					default:
						throw new ArgumentException( "ScriptParameterType is not valid." );
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Converts an object into a string value based on the type passed into the method.
		/// </summary>
		/// <param name="obj">The object to convert into a string value.</param>
		/// <param name="typeId">A <see cref="ScriptParameterType"/> to use in the conversion of the output string.</param>
		/// <returns>A string value containing the converted value, or a blank means no conversion.</returns>
		/// <remarks>Numbers are converted into all types using <see cref="NumberStyles.Integer">type C</see> base 10 (including Hex which is base 16: 0x1F is 31).</remarks>
		public override string ToString( Object obj, ScriptParameterType typeId )
		{
			if ( obj != null )
			{
				switch ( typeId )
				{
					case ScriptParameterType.String:
						return obj.ToString();
					case ScriptParameterType.Null:
						return string.Empty;
					case ScriptParameterType.Hex:
					case ScriptParameterType.Byte:
						return Byte.Parse( obj.ToString(), NumberStyles.Integer, CultureInfo.InstalledUICulture ).ToString( CultureInfo.InstalledUICulture );
					case ScriptParameterType.Boolean:
						return Boolean.Parse( obj.ToString() ).ToString( CultureInfo.InstalledUICulture );
					case ScriptParameterType.Int16:
						return Int16.Parse( obj.ToString(), NumberStyles.Integer, CultureInfo.InstalledUICulture ).ToString( CultureInfo.InstalledUICulture );
					case ScriptParameterType.Int32:
						return Int32.Parse( obj.ToString(), NumberStyles.Integer, CultureInfo.InstalledUICulture ).ToString( CultureInfo.InstalledUICulture );
					case ScriptParameterType.Single:
						return Single.Parse( obj.ToString(), CultureInfo.InstalledUICulture ).ToString( CultureInfo.InstalledUICulture );
					case ScriptParameterType.Double:
						return Double.Parse( obj.ToString(), CultureInfo.InstalledUICulture ).ToString( CultureInfo.InstalledUICulture );
					default:
						throw new ArgumentException( "ScriptParameterType is not valid." );
				}
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Converts an object into a string value based on the type passed into the method.
		/// </summary>
		/// <param name="obj">The object to convert into a string value.</param>
		/// <param name="typeId">A <see cref="ScriptParameterType"/> to use in the conversion of the output string.</param>
		/// <param name="numStyle">A <see cref="NumberStyles"/> that defines the type of conversion from object to string type (<see cref="NumberStyles.HexNumber"/> or <see cref="NumberStyles.Integer"/>)</param>
		/// <returns>A string value containing the converted value, or a blank means no conversion.</returns>
		public string ToString( Object obj, ScriptParameterType typeId, NumberStyles numStyle )
		{
			if ( obj != null )
			{
				switch ( typeId )
				{
					case ScriptParameterType.String:
						return obj.ToString();
					case ScriptParameterType.Null:
						return string.Empty;
					case ScriptParameterType.Hex:
					case ScriptParameterType.Byte:
						return Byte.Parse( obj.ToString(), obj is string ? numStyle : NumberStyles.Integer, CultureInfo.InstalledUICulture ).ToString( "X2", CultureInfo.InstalledUICulture );
					case ScriptParameterType.Boolean:
						return Boolean.Parse( obj.ToString() ).ToString( CultureInfo.InstalledUICulture );
					case ScriptParameterType.Int16:
						return Int16.Parse( obj.ToString(), NumberStyles.Integer, CultureInfo.InstalledUICulture ).ToString( ( numStyle & NumberStyles.AllowHexSpecifier ) != 0 ? "X" : "G", CultureInfo.InstalledUICulture );
					case ScriptParameterType.Int32:
						return Int32.Parse( obj.ToString(), NumberStyles.Integer, CultureInfo.InstalledUICulture ).ToString( ( numStyle & NumberStyles.AllowHexSpecifier ) != 0 ? "X" : "G", CultureInfo.InstalledUICulture );
					case ScriptParameterType.Single:
						return Single.Parse( obj.ToString(), CultureInfo.InstalledUICulture ).ToString( CultureInfo.InstalledUICulture );
					case ScriptParameterType.Double:
						return Double.Parse( obj.ToString(), CultureInfo.InstalledUICulture ).ToString( CultureInfo.InstalledUICulture );
					default:
						throw new ArgumentException( "ScriptParameterType is not valid." );
				}
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
