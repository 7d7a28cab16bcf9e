/*
 * Builds unique names by counting each name's uses in a shared dictionary and suffixing repeats;
 * the shorter overloads pass null for omitted arguments.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    internal static class UIDHelper
    {
        internal static string GenerateUID(Dictionary<string, int> names, string name)
        {
            return GenerateUID(names, name, null, null, null);
        }

        internal static string GenerateUID(
           Dictionary<string, int> names, string origName, string swName, string uid)
        {
            return GenerateUID(names, origName, swName, uid, null);
        }

        internal static string GenerateUID(
            Dictionary<string, int> names, string origName, string swName, string uid, string prefix)
        {
            // Falls back from origName to swName to uid, skipping null or empty values; if all
            // three are null, the dictionary lookup below throws.
            string name = origName;
            if (string.IsNullOrEmpty(name))
            {
                name = swName;
            }

            if (string.IsNullOrEmpty(name))
            {
                name = uid;
            }

            if (!string.IsNullOrWhiteSpace(prefix))
            {
                name = prefix + "." + name;
            }

            int count = 0;
            // Locking on the dictionary keeps the lookup and the increment together for callers
            // sharing it through these methods.
            lock (names)
            {
                names.TryGetValue(name, out count);
                names[name] = ++count;
            }

            // Example: the first "Reg" returns "Reg", the second "Reg.2", the third "Reg.3"; no
            // name ever gets ".1".
            if (count < 2)
            {
                return name;
            }
            else
            {
                return name + "." + count.ToString();
            }
        }
    }
}
