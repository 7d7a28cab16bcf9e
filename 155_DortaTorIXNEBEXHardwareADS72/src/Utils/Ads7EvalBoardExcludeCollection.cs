/*
 * Provides two exclude lists that decide whether an eval board ID is excluded by matching the
 * start of the ID against listed prefixes. One list reads its prefixes from a plugin content file
 * and skips blank lines. The other holds the single fixed prefix "AD9208" and compares ignoring
 * case.
 */
using DortaTor.Csa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Utils
{
    internal class FileBasedEvalBoardExcludeCollection : IEvalBoardExcludeCollection
    {       
        private string[] excludedBoards = new string[0];
        public FileBasedEvalBoardExcludeCollection(string fileName)
        {
            string excludeFile;
            // If the plugin content is not found, excludedBoards stays empty and Contains returns
            // false for every ID.
            if(Assembly.GetExecutingAssembly().TryGetPluginContent(fileName, out excludeFile))
            {
                // Whitespace-only lines are dropped; a blank entry would otherwise be a prefix of
                // many IDs.
                excludedBoards = System.IO.File.ReadAllLines(excludeFile).Where(l => !string.IsNullOrWhiteSpace(l)).ToArray();
            }
        }
        public IEnumerable<string> ExcludeList
        {
            get
            {
                // A read-only wrapper stops callers from casting the result back to an array and
                // editing the list.
                return Array.AsReadOnly(excludedBoards);
            }
        }

        public bool Contains(string evalBoardId)
        {
            return ExcludeList.Any(t => evalBoardId.StartsWithOrdinal(t, true));
        }
    }

    internal class FixedEvalBoardExcludeCollection : IEvalBoardExcludeCollection
    {
        public IEnumerable<string> ExcludeList
        {
            get
            {
                // Each read of the property returns a new array, so callers cannot change the
                // list.
                return new string[] { "AD9208" };
            }
        }

        public bool Contains(string evalBoardId)
        {
            // For example, "ad9208-ebz" matches the "AD9208" prefix, so that board is excluded.
            return ExcludeList.Any<string>(t => evalBoardId.StartsWith(t, StringComparison.OrdinalIgnoreCase));
        }
    }
}
