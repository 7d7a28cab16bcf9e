/*
 * Selects a chip by name within a chip selection group on a board. The group is an integer
 * parameter whose enumeration validator lists the chips. DoInvoke finds the parameter named by
 * SelectionGroup, looks up the element whose display name matches ChipName, and writes that
 * element's value to the parameter, either through a child set-parameter transaction or directly.
 * A missing board, group or chip raises a transaction exception whose message names what was not
 * found.
 */
using System;
using System.Linq;

using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// This transaction will select a chip in a chip selection drop down
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SelectChip", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Selects a chip in a chip selection group")]
    public class SelectChipTransaction : Transaction, IContextAware
    {
        private string selectionGroup;
        private string chipName;

        /// <summary>
        /// Held weakly so the transaction does not keep the board alive. Unlike the memory-map
        /// bases, nothing stands in when the target is gone.
        /// </summary>
        private WeakReference context = new WeakReference(null);

        /// <summary>
        /// Instantiates a new instance of the <see cref="SelectChipTransaction" /> class.
        /// </summary>
        public SelectChipTransaction()
            : base(true)
        {
        }

        /// <inheritdoc />
        public IObjectNode Context
        {
            get
            {
                lock (LockObject)
                {
                    return this.context.Target as IObjectNode;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.context.Target = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selection group that the chip is found in
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The selection group that contains the chip.")]
        public string SelectionGroup
        {
            get
            {
                lock (LockObject)
                {
                    return this.selectionGroup;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.selectionGroup = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the chip
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The name of the chip.")]
        public string ChipName
        {
            get
            {
                lock (LockObject)
                {
                    return this.chipName;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.chipName = value;
                }
            }
        }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // The context must be a device. A null or collected context fails the same way as a
            // node of another type.
            var board = this.Context as IDevice;
            if (board == null)
            {
                throw new Exception<TransactionExceptionArgs>(new TransactionExceptionArgs(), "Context must be a Board");
            }

            var parameter = board.Parameters.FindParameter<int>(this.SelectionGroup, true);
            if (parameter == null)
            {
                throw new Exception<TransactionExceptionArgs>(new TransactionExceptionArgs(), "Chip Selection Group " + this.SelectionGroup + " not found");
            }

            // The parameter's validator is cast to EnumerationValidator<int>, so a group parameter
            // with another validator type throws an InvalidCastException rather than the not-found
            // exception. The first matching element wins, so duplicate display names resolve to
            // the earliest one.
            var element = ((EnumerationValidator<int>)parameter.Validator).Elements.FirstOrDefault(e => e.DisplayName.EqualsOrdinal(this.ChipName, true));
            if (element == null)
            {
                throw new Exception<TransactionExceptionArgs>(new TransactionExceptionArgs(), "Chip with name " + this.ChipName + " not found Selection Group " + this.SelectionGroup);
            }

            // With Expand set, the value goes through a SetIntParameterTransaction run by the
            // transaction manager with the same context. Otherwise it is written straight to the
            // parameter's Data without a child transaction.
            if (Expand)
            {
                var setTransaction = TransactionManager.TransactionBroker.Create<SetIntParameterTransaction>();
                setTransaction.Context = this.Context;
                setTransaction.Parameter = parameter;
                setTransaction.Data = element.Value;
                TransactionManager.ExecuteTransaction(setTransaction);
            }
            else
            {
                parameter.Data = element.Value;
            }
        }

        /// <inheritdoc />
        protected override void InitializeClone(Transaction clone)
        {
            (clone as SelectChipTransaction).context = new WeakReference(this.context.Target);
        }
    }
}
