using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Transactions;
using System;
using System.Collections.Generic;

namespace Support.ScriptRunner.Transactions
{
    /// <summary>
    /// A tranaction that creates a new script
    /// </summary>
    public class CreateNewScriptBase : DeviceSequenceTransaction
    {
        /// <summary>
        /// Gets or sets the unique ID of the required IScriptRunner
        /// </summary>
        [TransactionProperties(DefaultValue = "", IsScriptable = true, ScriptOrder = 0,
            HelpText = "The unique script type ID for the default script runner")]
        public String ScriptTypeId { get; set; }

        /// <summary>
        /// Gets the IScriptManager in use by this instance
        /// </summary>
        public IScriptManager ScriptManager { get; }

        /// <summary>
        /// Initializes a new instance of the CreateNewScriptBase class.
        /// </summary>
        /// <param name="scriptManager">The IScriptManager that manages IScriptRunner instances in
        /// the application</param>
        public CreateNewScriptBase(IScriptManager scriptManager)
        {
            // The manager is stored but not used when the script is created; the script is opened
            // through the transaction broker instead.
            this.ScriptManager = scriptManager;
        }

        /// <summary>
        /// Executes the transaction
        /// </summary>
        protected override void DoInvoke()
        {
            // Create a new scratch script
            OpenScriptTransaction openScript = TransactionManager.TransactionBroker.Create<OpenScriptTransaction>();
            // AsNew asks for a blank scratch script rather than opening an existing file. The
            // script type ID picks the runner that will own the new script.
            openScript.AsNew = true;
            openScript.ScriptTypeId = this.ScriptTypeId;
            openScript.Encoding = "Default";
            TransactionManager.ExecuteTransaction(openScript);
            // Throw before navigating, because the navigation below needs the Result of a script
            // that actually opened.
            openScript.TryThrow();

            // Show the ScriptNode
            NavigateToPathTransaction navigateToScript = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
            // The Result of the open transaction is the path of the new script node, which is why
            // the open must have run first.
            navigateToScript.Path = openScript.Result;
            // The template lines go in before the navigation runs. If the context is not a
            // ScriptNode, the script is shown empty.
            if(navigateToScript.Context is ScriptNode scriptNode)
            {
                // Initialise the script with content
                scriptNode.UpdateScriptLines(this.GetTemplateLines());
            }
            TransactionManager.ExecuteTransaction(navigateToScript);
            navigateToScript.TryThrow();
        }

        /// <summary>
        /// Gets the template lines for the new script
        /// </summary>
        protected virtual IEnumerable<String> GetTemplateLines()
        {
            // The default template is empty, so the new script starts with no lines unless a
            // derived class overrides this.
            return new List<String>();
        }
    }
}
