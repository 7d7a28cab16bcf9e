using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    /// Generate and provide a list of the options availbe
    /// </summary>
    public class ClientAutoCompleteListProvider : IAutoCompleteListProvider
    {
        private IEnumerable<string> options;
        /// <summary>
        /// Number of characters of the current word already typed; it is not reset when HasOptions
        /// returns false.
        /// </summary>
        private int lengthEntered;


        /// <summary>
        /// The name...not used...maybe we use it for diagnostics
        /// </summary>
        public string Name
        {
            get { return "Client Options Provider"; }
        }

        /// <summary>
        /// The unique id that we use to instantiate this like all other extensions
        /// </summary>
        public string UniqueId
        {
            get { return "ClientOptionProvider"; }
        }

        /// <summary>
        /// The length entered determines what we filter on
        /// </summary>
        public int LengthEntered
        {
            get { return lengthEntered; }
        }

        /// <summary>
        /// Not used...maybe if we want to highlight somethign
        /// </summary>
        public int HighlightStart { get { return 0; } }

        /// <summary>
        /// Not Used...
        /// </summary>
        public int HighlightEnd { get { return 0;} }

        /// <summary>
        /// Not used...options are not shown as a tool tip
        /// </summary>
        public bool ShowAsToolTip { get {return false;}}

        /// <summary>
        /// Returns the options we provided in the expression
        /// </summary>
        public IEnumerable<string> Options
        {
            get { return options; }
        }

        
        /// <summary>
        /// The full candidate list; suggestions are filtered from it by prefix.
        /// </summary>
        private IEnumerable<string> allOptions = new Collection<string>() {"client"};
        /// <summary>
        /// We have a different method but at a basic level this is all we use
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="position"></param>
        /// <param name="scriptLanguage"></param>
        /// <returns></returns>
        public bool HasOptions(string expression, int position, string scriptLanguage)
        {
            try
            {
                // Only Python scripts are completed; a position beyond the text gives no options.
                // A negative position throws and is logged by the catch below.
                if (expression.Length < position || !scriptLanguage.Equals("Python"))
                {
                    return false;
                }

                var substring = expression.Substring(0, position);

                substring = substring.Trim();
                
                // With nothing typed before the cursor, all options are offered and LengthEntered
                // is zero.
                if (substring.Length == 0)
                {
                    this.options = allOptions;
                    this.lengthEntered = 0;
                    return true;
                }
                
                // Only the text after the last space, tab or line break is matched; trailing
                // whitespace is already removed by Trim.
                var lastSplit = substring.Split(new[] { ' ', '\t', '\r', '\n' }).LastOrDefault();
                
                if (string.IsNullOrEmpty(lastSplit))
                {
                    return false;
                }
                
                // An exact match is excluded so a finished word is not offered again. The query is
                // lazy and is re-evaluated whenever Options is read.
                this.options = this.allOptions.Where(o=> o.StartsWithOrdinal(lastSplit) && !o.EqualsOrdinal(lastSplit));
                this.lengthEntered = lastSplit.Length;
                if (this.options.Any())
                {
                    return true;
                }

                return false;
            }
            catch(Exception ex)
            {
                // Any failure is logged and reported as no options.
                TraceLogger.WriteLine(string.Format("Error in the Auto Complete Provider List. \n {0}", ex));
            }
            return false;
        }
    }
}
