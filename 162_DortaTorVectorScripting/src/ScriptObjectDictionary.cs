using System;
using System.Collections;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This dictionary class holds <see cref="IScriptable"/> objects keyed by their names.
	/// </summary>
    public class ScriptObjectDictionary : System.Collections.DictionaryBase
	{
		/// <summary>
		/// Add method that will add a value to the dictionary with a key of whatever object is passed in as baseName plus a number.
		/// </summary>
		/// <param name="value">The dictionary value.  This will also set <see cref="IScriptable.Name"/>.</param>
		/// <param name="baseName">A base name to add where the key will be this name plus an integer.</param>
		public void Add( IScriptable value, string baseName )
		{
			if ( baseName != null && !string.Empty.Equals( baseName, StringComparison.Ordinal ) )
			{
				for ( int i = 1; i <= Int32.MaxValue; i++ )
				{
					string newName = string.Format( "{0}{1}", baseName, i );
					if ( !Dictionary.Contains( newName ) )
					{
						value.Name = newName;
						Dictionary.Add( newName, value );
						return;
					}
				}
				throw new ArgumentException( "Key already exists in this dictionary." );
			}
			else
			{
				throw new ArgumentException( "Base name is not a valid string." );
			}
		}

		/// <summary>
		/// Renames a key in the dictionary and changes <see cref="IScriptable.Name"/> to the newName.
		/// </summary>
		/// <param name="value">The element to rename.</param>
		/// <param name="newName">This element's new name.</param>
		public void Rename( IScriptable value, string newName )
		{
			if ( Dictionary.Contains( value.Name ) )
			{
				if ( !Dictionary.Contains( newName ) )
				{
					Dictionary.Remove( value.Name );
					value.Name = newName;
					Dictionary.Add( newName, value );
				}
				else
				{
					throw new ArgumentException( "Key already exists in this dictionary." );
				}
			}
			else
			{
				throw new ArgumentException( "The original key does not exist in this dictionary." );
			}
		}

		/// <summary>
		/// This method takes in an <see cref="IScriptable"/> object and will remove it from the dictionary.
		/// </summary>
		/// <param name="value">The value to remove. <see cref="IScriptable.Name"/> will also be used as the key.</param>
		public void Remove( IScriptable value )
		{
			if ( Dictionary.Contains( value.Name ) )
			{
				Dictionary.Remove( value.Name );
			}
			else
			{
				throw new ArgumentException( "This item does not exist in this dictionary." );
			}
		}

		/// <summary>
		/// This getter method takes in a string name and will return the object with a name equal to the passed in value if it is in the dictionary.
		/// </summary>
		public IScriptable this[ string name ]
		{
			get
			{
				return Dictionary[ name ] as IScriptable;
			}
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptObjectDictionary"/>.
		/// </summary>
		public ScriptObjectDictionary()
		{
		}
	}
}
