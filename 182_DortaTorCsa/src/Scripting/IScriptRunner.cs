/*
 * Describes an engine that runs scripts of one type and language. A script can be given as an
 * expression, a TextReader, a file URI or a script node, with an optional output writer and
 * library paths. StatusChanged reports status changes, and Abort stops a run. CanExecuteInProcess
 * and CanExecuteOutOfProcess say where the runner can execute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DortaTor.Csa.Dialogs;

namespace DortaTor.Csa.Scripting
{
    //------------------------------------------------------------------
    public interface IScriptRunner
    {
        event EventHandler<EventArgs<ScriptRunnerStatus>> StatusChanged;

        ScriptRunnerStatus Status { get; }
        string ScriptTypeId { get; }
        string ScriptLanguage { get; }
        string Arguments { get; set; }
        FilterEntry FileFilter { get; }

        bool CanExecuteOutOfProcess { get; }
        bool CanExecuteInProcess { get; }

        /// <summary>
        /// When the optional arguments are left out, there is no output writer and no library
        /// paths, and inProcess is false.
        /// </summary>
        object Execute(string expression, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false);
        object Execute(TextReader script, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false);
        object Execute(Uri filePath, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false);
        object Execute(IScriptNode scriptNode, TextWriter output = null);

        void Abort();

        void Init(string scriptTypeId, string scriptLanguage, Uri scriptEnginePath, IEnumerable<String> extensions);
    }
}
