/*
 * Variant of the macro recorder that keeps only raw register read and write transactions,
 * flattening each to level 0 and appending it in arrival order, so the script lists register
 * accesses without nesting.
 */
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// Ace Macro recorder for scripting
    /// </summary>
    public class AceRegisterScriptRecorder : AceMacroScriptRecorder
    {
        public AceRegisterScriptRecorder(MacroManager macroManager, TransactionManager transactionManager) : base(macroManager, transactionManager)
        {
            this.ScriptTypeId = "Register Read/Write Transactions";
        }
        protected override void DoAddRecordedCommand(MacroCommand toRecord)
        {
            toRecord.Level = 0;
            if (toRecord.Transaction is RawReadRegisterTransaction || toRecord.Transaction is RawWriteRegisterTransaction)
            {
                RecordToMacro.MacroCommands.Add(toRecord);
            }
        }
    }
}
