/*
 * Opens a script file into the script manager and first creates a session if none is active. The
 * file is either attached as a script tied to its path or copied into a new unsaved script. A file
 * already open under the same full path is reread and moved up the recent list instead of being
 * added twice. The script's object path becomes the string result, and Encoding selects the text
 * encoding from a fixed table of names.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Scripting.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "OpenScript", UpdatesDevice = false, UpdatesHardware = false, UpdatesSoftware = false, HelpText = "Open a script from a file")]
    public class OpenScriptTransaction : ScriptTransactionBase, ITransactionResult<string>, ISerializableResultTransaction
    {
        private ScriptManager scriptManager;
        private ISessionManager sessionManager;
        private IFileStreamProvider fileStreamProvider;
        /// <summary>
        /// Object path of the opened script. It is accessed through Result under LockObject and
        /// cleared on clones.
        /// </summary>
        private string result;

        /// <summary>
        /// Maps encoding names to encodings, and the empty key makes the default "" mean the OS
        /// default. SaveScriptTransaction uses the same table.
        /// </summary>
        internal readonly static StringKeyDictionary<System.Text.Encoding> EncodingLookup = new StringKeyDictionary<System.Text.Encoding>
        {
            { string.Empty, System.Text.Encoding.Default },
            { "Default", System.Text.Encoding.Default },
            { "UTF8", System.Text.Encoding.UTF8 },
            { "ASCII", System.Text.Encoding.ASCII },
            { "Unicode", System.Text.Encoding.Unicode },
        };

        public OpenScriptTransaction(ScriptManager scriptManager, ISessionManager sessionManager, IFileStreamProvider fileStreamProvider)
        {
            this.scriptManager = scriptManager;
            this.sessionManager = sessionManager;
            this.fileStreamProvider = fileStreamProvider;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "", HelpText = "The path to the script file")]
        public string FilePath { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "", HelpText = "The unique script type ID for the default script runner")]
        public string ScriptTypeId { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, DefaultValue = "", HelpText = "The language of the script")]
        public string ScriptLanguage { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, DefaultValue = "", HelpText = "Choose between OS Default (empty string), UTF8, Unicode and ASCII, contact mailto:script.support@vendor.example if you need more options.")]
        public string Encoding { get; set; }

		[TransactionProperties(IsScriptable = true, ScriptOrder = 4, DefaultValue = "false", HelpText = "Copy the file contents to initialize a new unsaved script")]
		public bool AsNew { get; set; }

        public string Result
        {
            get
            {
                lock (LockObject)
                {
                    return result;
                }
            }

            private set
            {
                lock (LockObject)
                {
                    this.result = value;
                }
            }
        }

        public IResponseItem GetResult()
        {
            lock (LockObject)
            {
                return new SingleValueResultItem(Result);
            }
        }

        protected override void DoInvoke()
        {
            // A script needs a session to live in, so one is created first by executing a
            // CreateNewSessionTransaction.
            if (sessionManager.ActiveSession == null)
            {
                var newSessionTransaction = TransactionManager.TransactionBroker.Create<CreateNewSessionTransaction>();
                TransactionManager.ExecuteTransaction(newSessionTransaction);
                newSessionTransaction.TryThrow();
            }

            System.Text.Encoding encoding;
            // An unknown name fails before any file is touched. For example, "UTF-16" is not in
            // the table.
            if (!EncodingLookup.TryGetValue(Encoding, out encoding))
            {
                throw new InvalidOperationException($"Unrecognized encoding '{Encoding}', choose between Default, UTF8, Unicode or ASCII.");
            }

            // AsNew reads the whole file with the chosen encoding and adds its text as a new
            // script named "New". With an empty FilePath the new script starts empty.
            if (AsNew)
            {
                string scriptText = string.Empty;
                if (!string.IsNullOrEmpty(FilePath))
                {
                    using (var fileStream = fileStreamProvider.CreateStream(Path.GetFullPath(FilePath), FileStreamParameters.DefaultRead))
                    using (var reader = new StreamReader(fileStream, encoding))
                    {
                        scriptText = reader.ReadToEnd();
                    }
                }

                var script = scriptManager.AddScript("New", scriptText, ScriptTypeId, ScriptLanguage);
                // Result stays null when AddScript returns null.
                Result = script?.GetPath();
            }
            else
            {
                // A script already open under the same local path is reread rather than added
                // again. The comparison uses the full path of FilePath.
                var fullPath = Path.GetFullPath(FilePath);
                // Scripts without a file path are skipped by the null check. The match is an exact
                // string comparison, so paths that differ only in letter case count as different.
                var script = scriptManager.Scripts.FirstOrDefault(s => s.FilePath?.LocalPath == fullPath);
                if (script != null)
                {
                    // The open script's text is reloaded with ReadScript before its path is
                    // returned.
                    script.ReadScript();
                    Result = script.GetPath();

                    // A script that has a path and is not in the recent list is added to it. Every
                    // other case moves the script to the top of that list.
                    if (!string.IsNullOrEmpty(Result) && !scriptManager.RecentScripts.Contains(script))
                    {
                        scriptManager.AddRecentScript(script);
                    }
                    else
                    {
                        scriptManager.MoveRecentScriptToTop(script);
                    }
                    return;
                }

                // A file that is not yet open is added by its absolute Uri with the chosen
                // encoding and then read. If AddScript returns null, Result keeps its previous
                // value.
                script = scriptManager.AddScript(new Uri(Path.GetFullPath(FilePath)), ScriptTypeId, ScriptLanguage, encoding);
                if (script != null)
                {
                    script.ReadScript();
                    Result = script.GetPath();
                }
            }
        }

        /// <summary>
        /// Clones start with no result, so a rerun does not report the previous script's path.
        /// </summary>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            ((OpenScriptTransaction)clone).result = null;
        }
    }
}
