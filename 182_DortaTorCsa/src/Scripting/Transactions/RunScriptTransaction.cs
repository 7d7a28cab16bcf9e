/*
 * Runs the script node set as context through that node's own script runner and waits for the run.
 * It first applies optional library paths, publishes the folders of all plugin assemblies in a
 * process environment variable so engines started afterwards inherit them, and records the
 * in-process flag on the node.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Scripting.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "RunScript", UpdatesDevice = false, UpdatesHardware = false, UpdatesSoftware = false, HelpText = "Run a script that has been loaded in ACE from a scripting context, e.g. Root::Scripts.MyScriptName")]
    public class RunScriptTransaction : ScriptTransactionBase
    {
        private readonly ScriptManager scriptManager;
        private readonly PluginRepository pluginRepository;

        public RunScriptTransaction(ScriptManager scriptManager, PluginRepository pluginRepository)
        {
            scriptManager.AssertNotNull(nameof(scriptManager));
            pluginRepository.AssertNotNull(nameof(pluginRepository));
            this.scriptManager = scriptManager;
            this.pluginRepository = pluginRepository;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "false", HelpText = "The path to the script file")]
        public bool InProcess { get; set; }

        
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "", HelpText = "A list of file paths to include for library searches, separated by ';'.")]
        public string LibraryPaths { get; set; }

        protected override void DoInvoke()
        {
            var context = Context as IScriptNode;
            if (context == null)
            {
                throw new InvalidOperationException("The context must be an IScriptNode");
            }

            // Splits on ';' and drops empty entries, so "a;;b" gives {a, b}. A null LibraryPaths
            // keeps the node's existing paths, while an empty string gives an empty array and
            // clears them.
            var libPaths = LibraryPaths?.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            if (libPaths != null)
            {
                context.LibraryPaths = libPaths;
            }

            // Collects the folder of each assembly of each plugin and removes case-insensitive
            // duplicates, so two assemblies in C:\p give one C:\p.
            var pluginPaths = pluginRepository.FindPlugins(p => true)
                .SelectMany(p => p.AssemblyPaths)
                .Select(Path.GetDirectoryName)
                .Distinct(StringComparer.OrdinalIgnoreCase);

            Environment.SetEnvironmentVariable("ACEPLUGINLIBPATHS", string.Join(";", pluginPaths));
            // A StandardScriptRunner throws NotSupportedException for a node with InProcess set.
            context.InProcess = InProcess;

            context.ScriptRunner.Execute(context);
        }
    }
}
