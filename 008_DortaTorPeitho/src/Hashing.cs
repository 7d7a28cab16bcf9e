namespace DortaTor.Peitho
{
    using System;
    using System.Reflection;

    public static class Hashing
    {
        /// <summary>
        /// Add a hash to the base hash
        /// </summary>
        /// <param name="hash1">Base hash</param>
        /// <param name="hash2">second hash</param>
        private static int Hash(int hash1, int hash2)
        {
            // Multiplies by the FNV prime before mixing, so the order of items changes the result.
            return (hash1 * 16777619) ^ hash2;
        }

        /// <summary>
        /// Calculate the hash value of an object.
        /// </summary>
        /// <param name="obj">An object</param>
        /// <returns>the hash value of this object.</returns>
        public static int Hash(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            Type type = obj.GetType();
            // Value types and strings use their own hash codes; other classes are hashed by their
            // contents.
            if (!type.IsClass || type.Equals(typeof(System.String)))
            {
                return obj.GetHashCode();
            }
            // Starting value is the FNV offset basis as a signed int.
            int hash = -2128831035;
            if (type.IsArray)
            {
                Array arrayObj = obj as Array;
                // Walks the indices like an odometer, last dimension fastest; indices start at
                // zero, so lower bounds are ignored.
                int[] indices = new int[arrayObj.Rank];
                var done = false;

                while (!done)
                {
                    // For an empty array no element is read, and the loop ends once the index
                    // passes the end.
                    if (0 < arrayObj.Length)
                    {
                        hash = Hash(hash, Hash(arrayObj.GetValue(indices)));
                    }

                    // increment the last index and handle overflow
                    ++indices[indices.Length - 1];
                    for (var i = indices.Length - 1; i >= 0; --i)
                    {
                        var dimSize = arrayObj.GetLength(i);
                        
                        if (indices[i] >= dimSize)
                        {
                            // if we've rolled over the end of the last dimension, we're done
                            if (i <= 0)
                            {
                                done = true;
                            }
                            // otherwise, reset the index and increment the next higher dimension
                            else
                            {
                                indices[i] = 0;
                                ++indices[i - 1];
                            }
                        }
                    }                    
                }
                return hash;
            }
            // Only public fields, then public properties; cyclic references recurse without end,
            // and indexed properties are skipped.
            FieldInfo[] myFields = obj.GetType().GetFields();
            foreach (FieldInfo fi in myFields)
            {
                hash = Hash(hash, Hash(fi.GetValue(obj)));
            }
            PropertyInfo[] myProperties = obj.GetType().GetProperties();
            foreach (PropertyInfo pi in myProperties)
            {
                if (pi.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                hash = Hash(hash, Hash(pi.GetValue(obj)));
            }
            return hash;
        }
    }
}
