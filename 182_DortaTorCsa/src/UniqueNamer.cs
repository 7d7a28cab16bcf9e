namespace DortaTor.Csa
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Provides a wrapper object for a simple naming service. Allows a names to be added, and provide a name that is
    /// unique.
    /// </summary>
    public class UniqueNamer
    {
        /// <summary>
        /// A dictionary that uses the names base as a key, and the value being the suffixes at that base.
        /// </summary>
        private readonly Dictionary<string, NameRecord> storedNames;

        /// <summary>
        /// Matches the name appended to the base, e.g "Name_123".
        /// </summary>
        private readonly Regex tailMatcher;

        /// <summary>
        /// The separator between the name base, and the name appended to the base.
        /// </summary>
        private readonly string tailSeparator;

        /// <summary>
        /// Initializes a new instance of the <see cref="UniqueNamer"/> class.
        /// </summary>
        public UniqueNamer()
            : this(StringComparer.InvariantCultureIgnoreCase, "_")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UniqueNamer"/> class.
        /// </summary>
        /// <param name="comparer">The type of string comparer to use.</param>
        /// <param name="tailSeparator">The string to use as a separator between a name's base and suffix.</param>
        public UniqueNamer(StringComparer comparer, string tailSeparator)
        {
            comparer.AssertNotNull(nameof(comparer));
            tailSeparator.AssertNotNull(nameof(tailSeparator));

            this.storedNames = new Dictionary<string, NameRecord>(comparer);
            // The greedy (.*) splits at the last separator followed by digits only at the end, so
            // "A_1_2" gives base "A_1" and count 2.
            this.tailMatcher = new Regex(@"(.*)" + Regex.Escape(tailSeparator) + @"(\d+)$");
            this.tailSeparator = tailSeparator;
        }

        /// <summary>
        /// Checks to see if a name is unique.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True is the name is unique, false otherwise.</returns>
        public bool IsUnique(string name)
        {
            name.AssertNotNullOrEmpty(nameof(name));

            lock (this.storedNames)
            {
                // A name with no numeric tail gets count -1, so the bare name is tracked as suffix
                // -1 of its base.
                var processedName = this.GetBaseNameAndCount(name);

                if (this.storedNames.TryGetValue(processedName.Item1, out var record) && record.UsedSuffixes.Contains(processedName.Item2))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Adds a name to the system. Performs no uniqueness check, just adds the name.
        /// </summary>
        /// <param name="name">The name.</param>
        public void AddUsedName(string name)
        {
            name.AssertNotNullOrEmpty(nameof(name));

            NameRecord record;
            var parts = this.GetBaseNameAndCount(name);
            var count = parts.Item2;

            lock (this.storedNames)
            {
                if (!this.storedNames.TryGetValue(parts.Item1, out record))
                {
                    record = new NameRecord();
                }

                // NextValue becomes the highest suffix seen; for example adding "N_4" to a new
                // base sets it to 4.
                if (count >= record.NextValue)
                {
                    record.NextValue = count;
                }

                record.UsedSuffixes.Add(count);
                this.storedNames[parts.Item1] = record;
            }
        }

        /// <summary>
        /// Returns a name that is guaranteed to be unique over all subsequent calls.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>A name that is unique over all subsequent calls.</returns>
        public string CheckAndRename(string name)
        {
            name.AssertNotNullOrEmpty(nameof(name));

            NameRecord record;
            var parts = this.GetBaseNameAndCount(name);
            var count = parts.Item2;

            lock (this.storedNames)
            {
                if (!this.storedNames.TryGetValue(parts.Item1, out record))
                {
                    record = new NameRecord();
                }

                // Raising NextValue to the requested count makes the later numbering start from
                // there.
                if (count > record.NextValue)
                {
                    record.NextValue = count;
                }

                // The loop hands out NextValue and then increments it. For example, with "N" (-1)
                // and "N_0" used and NextValue 0, a new "N" becomes "N_0" if that is free,
                // otherwise keeps counting up.
                while (record.UsedSuffixes.Contains(count))
                {
                    count = record.NextValue++;
                }

                // A result of -1 means the bare name was free, so it is returned without a suffix.
                if (count >= 0)
                {
                    name = $"{parts.Item1}{this.tailSeparator}{count}";
                }

                record.UsedSuffixes.Add(count);
                this.storedNames[parts.Item1] = record;
            }

            return name;
        }

        /// <summary>
        /// Removes a name from consideration.
        /// </summary>
        /// <param name="name">The name to remove.</param>
        public void RemoveName(string name)
        {
            name.AssertNotNullOrEmpty(nameof(name));

            var parts = this.GetBaseNameAndCount(name);

            lock (this.storedNames)
            {
                if (this.storedNames.TryGetValue(parts.Item1, out var record))
                {
                    record.UsedSuffixes.Remove(parts.Item2);
                    // NextValue is lowered only when the removed suffix is at or just below it, so
                    // freed suffixes in the middle are not reused by the counter.
                    if (parts.Item2 + 1 >= record.NextValue)
                    {
                        record.NextValue--;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all names from the naming service.
        /// </summary>
        public void Clear()
        {
            // This takes the same lock the other members take.
            lock (this.storedNames)
            {
                this.storedNames.Clear();
            }
        }

        /// <summary>
        /// Separates a base name from it's suffix.
        /// </summary>
        /// <param name="name">The name to parse.</param>
        /// <returns>The base portion of the name, and the count suffix.</returns>
        private Tuple<string, int> GetBaseNameAndCount(string name)
        {
            var count = -1;
            var baseName = name;

            var match = this.tailMatcher.Match(name);

            if (match.Success)
            {
                baseName = match.Groups[1].Value;
                // int.Parse throws OverflowException for a digit tail larger than int.MaxValue.
                count = int.Parse(match.Groups[2].Value);
            }

            return new Tuple<string, int>(baseName, count);
        }

        /// <summary>
        /// A small private class used to track how a base is being consumed.
        /// </summary>
        private class NameRecord
        {
            /// <summary>
            /// Gets the set that contains suffixes to the base that are already in use.
            /// </summary>
            public HashSet<int> UsedSuffixes { get; } = new HashSet<int>();

            /// <summary>
            /// Gets or sets the index to use for the name in the case that it isn't included in UsedSuffixes.
            /// </summary>
            public int NextValue { get; set; } = -1;
        }
    }
}
