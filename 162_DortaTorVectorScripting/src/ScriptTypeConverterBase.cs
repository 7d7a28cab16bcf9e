using System;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This base class is used to convert <see cref="ScriptParameterType"/> types (including hex) to their converted values.
	/// </summary>
	public abstract class ScriptTypeConverterBase
	{
		/// <summary>
		/// This abstract method converts a string of a specific format into a specific value.
		/// </summary>
		/// <param name="s">The string to convert.</param>
		/// <param name="typeId">The type to construct.</param>
		/// <returns>The constructed object after conversion.</returns>
		public abstract Object FromString( string s, ScriptParameterType typeId );

		/// <summary>
		/// This abstract method converts a value of a specific type into a new formatted string based on an object.
		/// </summary>
		/// <param name="obj">The value to convert from.</param>
		/// <param name="typeId">The type to convert the object from.</param>
		/// <returns>A formatted string version of the value.</returns>
		public abstract string ToString( Object obj, ScriptParameterType typeId );

		/// <summary>
		/// Provides a wise and safe way to convert from one type to another (defaults to String by default conversion).
		/// </summary>
		/// <param name="s">The specific string to convert with.</param>
		/// <returns>The encoded string with a formatting correction.</returns>
		protected virtual Object FromString( string s )
		{
			return s;
		}

		/// <summary>
		/// Provides a wise and safe way to convert from one type to another (defaults to standard <see cref="Object.ToString()"/>).
		/// </summary>
		protected virtual string ToString( Object obj )
		{
			return obj.ToString();
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptTypeConverterBase"/> for use by child classes.
		/// </summary>
		protected ScriptTypeConverterBase() { }
	}
}
