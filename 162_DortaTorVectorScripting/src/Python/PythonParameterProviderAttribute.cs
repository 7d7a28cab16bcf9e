/*
 * Attribute that parses a comma-separated list of name:type pairs into parallel Names and Types
 * arrays.
 */
using System;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Attribute for classes that supply parameters to python scripts
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true )]
    public class PythonParameterProviderAttribute : Attribute
    {
        public PythonParameterProviderAttribute(string namesAndTypes)
        {
            string[] pairs = namesAndTypes.Split(new char[] { ',' });
            Names = new string[pairs.Length];
            Types = new string[pairs.Length];
            for(int i=0;i<pairs.Length;i++)
            {
                // For example, "gain : double, mode:int" gives Names {gain, mode} and Types
                // {double, int}. A pair with no colon throws IndexOutOfRangeException at s[1].
                string[] s = pairs[i].Split(new char[]{':'});
                Names[i] = s[0].Trim();
                Types[i] = s[1].Trim();
            }
        }

        public string[] Names { get; }
        public string[] Types { get; }

    }
}
