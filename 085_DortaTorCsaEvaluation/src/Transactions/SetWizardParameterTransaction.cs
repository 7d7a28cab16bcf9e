/*
 * Sets a named parameter in a wizard from a script. DoInvoke gets the wizard view model from the
 * base class, then collects every entry in every step whose parameter BaseId matches ParameterId
 * ignoring case. It keeps only the entries that are visible, writable and enabled, and writes
 * Value to each. Each failure stage throws its own exception: no match, nothing writable, or a
 * value the parameter rejects. The whole invocation runs under SyncObject, the same lock the
 * property accessors use. InitializeClone copies ParameterId and Value to the clone.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Transactions
{
    /// <summary>
    /// Sets or attempts to set the value of a parameter from a wizard.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SetWizardParameter", UpdatesSoftware = false, UpdatesHardware = false, UpdatesDevice = false,
        HelpText = "Sets the value of a wizard parameter")]
    public class SetWizardParameterTransaction : WizardTransactionBase
    {
        private string parameterId;

        private string value;

        /// <summary>
        /// Gets or sets the parameter id
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The id of the parameter")]
        public string ParameterId
        {
            get
            {
                lock (SyncObject)
                {
                    return parameterId;
                }
            }

            set
            {
                lock (SyncObject)
                {
                    parameterId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the new value of the parameter as a string
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "The value of the parameter.")]
        public string Value
        {
            get
            {
                lock (SyncObject)
                {
                    // In a getter there is no implicit value parameter, so this refers to the
                    // field.
                    return value;
                }
            }

            set
            {
                lock (SyncObject)
                {
                    // The setter's implicit value parameter hides the field of the same name, so
                    // the field needs this.
                    this.value = value;
                }
            }
        }

        /// <summary>
        /// See <see cref="Transaction"/>
        /// </summary>
        protected override void DoInvoke()
        {
            lock (SyncObject)
            {
                var wiz = GetWizardViewModel();

                if (string.IsNullOrEmpty(ParameterId))
                {
                    throw new InvalidOperationException("Parameter id must be specified in order to set wizard parameters");
                }

                // The same parameter may appear in several steps, and all matches are kept. For
                // example, ParameterId "gain" matches a parameter whose BaseId is "Gain".
                var existsAndSettable = (from s in wiz.Steps
                              from p in s.Parameters
                              where p.ParameterViewModel.Parameter.BaseId().EqualsIgnoreCase(ParameterId)
                              select p).ToList();

                if (!existsAndSettable.Any())
                {
                    throw new InvalidOperationException($"Parameter \"{ParameterId}\" does not exist for wizard {WizardId}");
                }

                // Despite its name, notSettable holds the entries that can be written. If matches
                // exist but all are hidden, read-only or disabled, the readonly error below is
                // thrown.
                var notSettable = (from p in existsAndSettable
                    where !p.IsHidden && !p.ParameterViewModel.ParameterIsReadOnly && p.ParameterViewModel.ParameterIsEnabled
                    select p).ToList();

                if (!notSettable.Any())
                {
                    throw new InvalidOperationException($"Parameter \"{ParameterId}\" is readonly");
                }

                foreach (var parm in notSettable)
                {
                    // A null Value is passed as an empty string. Entries set before a failing one
                    // keep their new value when the exception is thrown.
                    var vr = parm.ParameterViewModel.TrySetParameterValue(Value ?? string.Empty);
                    if (vr.IsError)
                    {
                        throw new InvalidDataException("Error setting value: " + vr.Message);
                    }
                }
            }
        }

        /// <summary>
        /// See <see cref="Transaction"/>
        /// </summary>
        /// <param name="clone"></param>
        protected override void InitializeClone(DortaTor.Csa.Transactions.Transaction clone)
        {
            base.InitializeClone(clone);
            // The clone's property setters take the clone's lock, and the getters read this
            // transaction's values under its own lock.
            clone.RunIfType<SetWizardParameterTransaction>(
                t =>
                {
                    t.ParameterId = ParameterId;
                    t.Value = Value;
                });
        }
    }
}
