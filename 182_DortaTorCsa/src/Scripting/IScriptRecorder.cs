/*
 * Describes a recorder for one script type and language. It has a file filter, a validation
 * message provider, StartRecording and StopRecording calls, and a settable IsRecording flag.
 */
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Scripting {
    //------------------------------------------------------------------
    public interface IScriptRecorder {

        string ScriptTypeId { get; }
        string ScriptLanguage { get; }
        FilterEntry FileFilter { get; }

        ValidationMessageProvider ValidationMessage { get; set; }
        bool IsRecording { get; set; }

        void StartRecording();
        void StopRecording();
    }
}
