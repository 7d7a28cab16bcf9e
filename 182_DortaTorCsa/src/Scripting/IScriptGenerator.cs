/*
 * Describes a generator that produces a script from a script node for one script type and
 * language. It has a settable target language, file path, file filters and validation message
 * provider, and Generate takes the node.
 */
using System.Collections.Generic;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Scripting {
    //------------------------------------------------------------------
    public interface IScriptGenerator {

        string ScriptTypeId { get; }
        string ScriptLanguage { get; }
        string GenerateLanguage { get; set; }
        string FilePath { get; set; }
        List<FilterEntry> FilterEntries { get; set; }

        ValidationMessageProvider ValidationMessage { get; set; }

        void Generate(IScriptNode node);
    }
}
