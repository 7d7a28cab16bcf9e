using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// This is a model for recorded sequence transaction that plays the recorded sequence as a background macro
    /// through the macro manager on the transaction context.
    /// </summary>
    public class RealRecordedSequenceTransaction : RecordedSequenceTransaction, IDisposable
    {
        /// <summary>
        /// The macro manager instance passed into this instance
        /// </summary>
        private readonly MacroManager macroManager;
        /// <summary>
        /// The sequence script to execute on the context
        /// </summary>
        private Macro script;

        /// <summary>
        /// Hardware ids of the connected controllers at the previous invocation, compared without
        /// regard to case.
        /// </summary>
        private HashSet<string> lastControllers = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Create a new instance of the <see cref="RealRecordedSequenceTransaction"/>
        /// </summary>
        /// <param name="macroManager">An instance of the <see cref="MacroManager"/> controlling execution of the macro</param>
        public RealRecordedSequenceTransaction(MacroManager macroManager)
        {

            this.macroManager = macroManager;
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Remove the macro from the macro manager
        /// </summary>
        /// <param name="disposing">Dispose managed objects</param>
        protected virtual void Dispose(bool disposing)
        {

            // Nothing to remove if the macro was never opened.
            if (disposing && script != null)
            {

                macroManager.RemoveMacro(script);
            }
        }

        protected override void DoInvoke()
        {
            // Only controllers whose attachment state is Connected count, keyed by hardware id
            // without regard to case.
            HashSet<string> currentControllers = this.Context.ResolveControllers(null)
                .Where(kv => kv.Key.AttachmentState == ControllerAttachmentState.Attached)
                .Select(kv => kv.Key.HardwareId)
                .ToHashSet(StringComparer.InvariantCultureIgnoreCase);

            try
            {
                if (script == null)
                {
                    script = macroManager.OpenBackgroundMacro(MacroPath, Context);
                }
                else if (!currentControllers.SetEquals(lastControllers))
                {
                    // The old macro is removed before reopening so the manager does not keep a
                    // stale macro bound to the previous controllers.
                    macroManager.RemoveMacro(script);
                    script = null;
                    script = macroManager.OpenBackgroundMacro(MacroPath, Context);
                }

                macroManager.PlayMacroBackground(Context, script, IsSilent);
            }
            finally
            {

                // Recorded in a finally block so the next call compares against the controllers
                // seen this time, even when opening or playing the macro throws.
                lastControllers = currentControllers;
            }
        }

        /// <summary>
        /// Initialize variables on the clone object from the current instance
        /// </summary>
        /// <param name="clone">The clone instance</param>
        protected override void InitializeClone(Transaction clone)
        {

            base.InitializeClone(clone);
            var rrst = (RealRecordedSequenceTransaction)clone;
            // The clone must open its own macro; sharing the reference would let one instance's
            // Dispose or reopen remove the other's macro.
            rrst.script = null;
        }
    }
}
