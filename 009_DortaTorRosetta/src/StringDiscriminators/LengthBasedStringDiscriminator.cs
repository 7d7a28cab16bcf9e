/*
 * Classifies an object as a string only when it is a byte array whose length lies within
 * configured bounds.
 */
using System;
using DortaTor.Rosetta.Core;

namespace DortaTor.Rosetta.StringDiscriminators
{
	public class LengthBasedStringDiscriminator : IStringDiscriminator
	{
		public int MinLengthToQualifyAsString { get; }
		public int MaxLengthToQualifyAsString { get; }

		public LengthBasedStringDiscriminator(int minLengthToQualifyAsString = 0, int maxLengthToQualifyAsString = int.MaxValue)
		{
			MinLengthToQualifyAsString = minLengthToQualifyAsString;
			MaxLengthToQualifyAsString = maxLengthToQualifyAsString;
		}

		public bool ObjectIsString(object obj)
		{
			if (null == obj) { return false; }
			var type = obj.GetType();
			// Anything that is not an array, including null, is rejected.
			if (type.IsArray)
			{
				var elementType = type.GetElementType();
				// Byte and byte are the same type, so this accepts byte arrays only.
				if (elementType == typeof(Byte) || elementType == typeof(byte))
				{
					// Both bounds are inclusive; with the defaults of 0 and int.MaxValue, every
					// byte array qualifies, empty ones included.
					if ((obj as byte[]).Length >= MinLengthToQualifyAsString && (obj as byte[]).Length <= MaxLengthToQualifyAsString)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
