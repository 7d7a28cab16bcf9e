/*
 * Supplies auto-completion for a script editor. HasOptions checks an expression at a cursor
 * position in a given script language, and properties expose the options, the length entered and a
 * highlight span.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Scripting {
    public interface IAutoCompleteListProvider {
        string Name { get; }
        string UniqueId { get; }
        int LengthEntered { get; }
        int HighlightStart { get; }
        int HighlightEnd { get; }
        bool ShowAsToolTip { get; }
        IEnumerable<string> Options { get; }

        bool HasOptions(string expression, int position, string scriptLanguage);
    }
}
