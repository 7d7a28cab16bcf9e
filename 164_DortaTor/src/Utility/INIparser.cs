using System;
using System.Collections;

namespace DortaTor.Utility
{
    /// <summary>
    /// Tool used to parse entries in an INI file.
    /// </summary>
    public class INIparser
    {
        private INIsections sections;

        /// <summary>
        /// Creates an INIparser object to handle access to the text of an INI file
        /// </summary>
        /// <param name="file_text">Text of the INI file to parse</param>
        public INIparser(string file_text)
        {
            sections = new INIsections();
            // Parsing runs once here; the text is not kept, so a changed file needs a new parser.
            sections.ParseText(file_text);
        }

        /// <summary>
        /// Gets the sections of the parsed INI file
        /// </summary>
        public INIsections Section
        {
            get
            {
                return sections;
            }
        }

        /// <summary>
        /// Section handler
        /// </summary>
        public class INIsections
        {
            private Hashtable sections = new Hashtable();

            /// <summary>
            /// Gets a section by name
            /// </summary>
            /// <param name="section">Section of entries in the INI file</param>
            /// <returns>Parser for an individual section of the INI file</returns>
            public INIsection this[string section]
            {
                get
                {
                    // Returns null for a section name that was not in the text, and the lookup is
                    // case sensitive.
                    return (INIsection)sections[section];
                }
            }

            /// <summary>
            /// Parses the text into sections, using the section names as labels
            /// </summary>
            /// <param name="text">Text of the INI file</param>
            internal void ParseText(string text)
            {
                sections.Clear();
                // The empty-named section holds any key=value lines that come before the first
                // header.
                sections.Add("", new INIsection());

                // Both CR and LF split lines and empty lines are dropped, so CRLF, LF and blank
                // lines all give the same entries.
                string[] lines = text.Split(new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
                string current_section = "";

                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i] = lines[i].Trim();
                    if (lines[i].StartsWith("["))
                    {
                        // A header line with no ']' gives a negative length and throws here.
                        string new_section = lines[i].Substring(lines[i].IndexOf('[') + 1, lines[i].IndexOf(']') - lines[i].IndexOf('[') - 1);
                        // A section name that appears twice makes Hashtable.Add throw, so the
                        // parse stops at the repeated header.
                        sections.Add(new_section, new INIsection());
                        current_section = new_section;
                    }
                    else
                    {
                        // Everything after the first ';' is dropped as a comment, so a value
                        // cannot hold a semicolon.
                        if (lines[i].Contains(";"))
                        {
                            ((INIsection)sections[current_section]).AddKeyValue(lines[i].Substring(0, lines[i].IndexOf(';')));
                        }
                        else
                        {
                            ((INIsection)sections[current_section]).AddKeyValue(lines[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parser for an individual section of the INI file
        /// </summary>
        public class INIsection
        {
            private INIvalues vals = new INIvalues();

            /// <summary>
            /// Gets collection of possible of keys in this section
            /// which can be used to look up constants linked with that key.
            /// </summary>
            public INIvalues Values
            {
                get
                {
                    return vals;
                }
            }
            
            /// <summary>
            /// Parses key=value pairs into the current section's Value Hashtable
            /// </summary>
            /// <param name="text">Text to be parsed</param>
            internal void AddKeyValue(string text)
            {
                // Everything after the first '=' is the value; "a=b=c" stores "b=c" for key "a". Spaces
                // around the '=' are dropped, so "a = b" stores key "a" and value "b".
                string[] keyvalpair = text.Split(new char[] { '=' }, 2);
                if (keyvalpair.Length < 2)
                {
                    // Lines without '=' (including comment-only lines) add nothing.
                    return;
                }
                // A key repeated within one section makes Hashtable.Add throw.
                vals.values.Add(keyvalpair[0].TrimEnd(), keyvalpair[1].TrimStart());
            }
        }

        /// <summary>
        /// Collection of key=value entries in the current section
        /// </summary>
        public class INIvalues
        {
            /// <summary>
            /// Gets value corresponding to the key provided in the key=value entries
            /// of the INI file.
            /// </summary>
            /// <param name="key">Key to search the values for (key=value)</param>
            /// <returns>Value paired with the provided key, in key=value</returns>
            public string this[string key]
            {
                get
                {
                    // Returns null when the key is missing.
                    return (string)values[key];
                }
            }

            internal Hashtable values = new Hashtable();
        }
    }
}
