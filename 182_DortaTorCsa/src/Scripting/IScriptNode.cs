/*
 * Represents one script together with the runner, script type and language it runs with, its file
 * path, text encoding and library paths. The text can be read whole, as lines, into a TextWriter
 * or through a TextReader. It can be replaced whole or line by line, written to a file URI or
 * reloaded. Events report changes to the script and to its runner, and a log observer and log
 * writer collect its output.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using System.Text;

namespace DortaTor.Csa.Scripting {
    //------------------------------------------------------------------
    public interface IScriptNode : IObjectNode, INotifyCollectionChanged {

        event EventHandler ScriptChanged;
        event EventHandler ScriptRunnerChanged;

        bool IsModified { get; }
        ILogObserver LogObserver { get; }

        IScriptRunner ScriptRunner { get; set; }
        Uri FilePath { get; }
        Encoding TextEncoding { get; }
        string[] LibraryPaths { get; set; }
        string ScriptTypeId { get; }
        string ScriptLanguage { get; }
        bool InProcess { get; set; }

        string ReadScript();
        IEnumerable<string> ReadScriptLines();
        void ReadScriptTo(TextWriter writer);

        void UpdateScript(string script);
        void UpdateScriptLines(IEnumerable<string> lines);

        void WriteScript(Uri filePath);

        void Reload();
        TextReader GetReadStream();
        TextWriter GetLogWriter();
    }
}
