/*
 * Turns a dotted version string of up to four integer parts into a fixed array and orders two
 * versions part by part, major first, through the comparison operators.
 */
using System;

namespace EvalBoardINIbuilder
{
    //*********************************************************************************
    //
    //  A four part version number (major.minor.build.revision) as it appears in an
    //  update file name; missing parts count as 0.  Used to keep the newest update
    //  of each evaluation board.
    //
    //*********************************************************************************
    class QuadVersion
    {
        int[] parts = new int[4];

        public QuadVersion(String version)
        {
            String[] fields = version.Split('.');
            if (fields.Length > 4)
                throw new FormatException("Not a version: " + version);

            for (int i = 0; i < fields.Length; i++)
            {
                // int.Parse throws FormatException on an empty or non-numeric field, such as the
                // middle one of "1..2".
                parts[i] = int.Parse(fields[i]);
            }
        }

        public int CompareTo(Object obj)
        {
            QuadVersion other = (QuadVersion)obj;
            for (int i = 0; i < 4; i++)
            {
                if (parts[i] != other.parts[i])
                    return parts[i].CompareTo(other.parts[i]);
            }
            return 0;
        }

        public static bool operator >(QuadVersion a, QuadVersion b) { return a.CompareTo(b) > 0; }
        public static bool operator <(QuadVersion a, QuadVersion b) { return a.CompareTo(b) < 0; }
        public static bool operator >=(QuadVersion a, QuadVersion b) { return a.CompareTo(b) >= 0; }
        public static bool operator <=(QuadVersion a, QuadVersion b) { return a.CompareTo(b) <= 0; }
    }
}
