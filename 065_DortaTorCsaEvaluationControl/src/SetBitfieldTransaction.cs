using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Transaction to set the software value of a specified bitfield.
    /// </summary>
    [Transaction(
        IsScriptable = true, 
        ScriptedName = "SetBitfield", 
        UpdatesHardware = false, 
        UpdatesDevice = false, 
        UpdatesSoftware = true, 
        HelpText = "Sets the specified bitfield with the hex formatted ACE.Software value. [BitfieldName][Data][PageIndex].")]
    public class SetBitfieldTransaction :
        MemoryMapTransactionBase
    {
        #region Fields
        /// <summary>
        /// Held weakly and cleared when the name or page changes. DoInvoke always resolves the
        /// bitfield by name.
        /// </summary>
        private WeakReference bitfieldToWrite = new WeakReference(null);
        private string bitfieldName = string.Empty;
        private int pageIndex = -1;

        private BigInteger data;
        private bool validate;
        #endregion

        #region Properties
        /// <summary>
        /// Gets and sets the name of the bit field to write.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1,  ScriptBase16 = false, 
            HelpText = "The BitfieldName of the bitfield to read.")]
        public string BitfieldName
        {
            get
            {
                lock (LockObject)
                {
                    return bitfieldName;
                }
            }
            set
            {
                lock (LockObject)
                {
                    if (bitfieldName != value)
                    {
                        bitfieldName = value;
                        bitfieldToWrite.Target = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets the page index to write.
        /// <value>-1 = Use Active Page, 0..x = Specific pages.</value>
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, AllowVerilogFormat = true, ScriptBase16 = false, 
            DefaultValue = "-1", HelpText = "The PageIndex of the bitfield to set.")]
        public int PageIndex
        {
            get
            {
                lock (LockObject)
                {
                    return pageIndex;
                }
            }
            set
            {
                lock (LockObject)
                {
                    if (pageIndex != value)
                    {
                        pageIndex = value;
                        bitfieldToWrite.Target = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets the data to write to the registers of this bit field.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, AllowVerilogFormat = true, ScriptBase16 = true, 
            HelpText = "The value to write.")]
        public BigInteger Data
        {
            get
            {
                lock (LockObject)
                {
                    return data;
                }
            }
            set
            {
                lock (LockObject)
                {
                    data = value;
                }
            }
        }

        /// <summary>
        /// Gets and sets the boolean value to indicate if the data value should be validated first.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 4, DefaultValue = "false", 
            HelpText = "Whether to validate the data value.")]
        public bool Validate
        {
            get
            {
                lock (LockObject)
                {
                    return validate;
                }
            }

            set
            {
                lock (LockObject)
                {
                    validate = value;
                }
            }
        }
        #endregion

        #region Transaction Method Overrides

        /// <summary>
        /// Defines the core operation of this <see cref="Transaction"/>.
        /// </summary>
        protected override void DoInvoke()
        {
            ExceptionHelpers.AssertParameterNotNull(MemoryMap, "MemoryMap");

            IBitField bitfield = MemoryMap.BitFields.FirstOrDefault(
                (bf) => bf.UniqueId == bitfieldName);
            if (bitfield == null)
            {
                throw new ArgumentException($"Cannot find bitfield \"{bitfieldName}\"." +
                    $"  Use GetBitfields to see what bitfields are available.");
            }

            // Validation happens before the access lock is taken; a failing value throws
            // ValidationException and nothing is written.
            if (validate)
            {
                // The cast assumes the bitfield's Validator is an IBitConverter; any other type
                // throws InvalidCastException.
                ValidationResult result = ((IBitConverter)bitfield.Validator).Validate(data);
                if (result.IsError)
                {
                    throw new ValidationException(result);
                }
            }

            using (MemoryMap.AccessControl.GetAccess(ThreadSafe.AccessLevel.ReadWrite))
            {
                if (bitfield is IPagedBitField field)
                {
                    // A -1 page index is replaced by the active page for this run only, so later
                    // runs of this instance use the page that is active then.
                    int index = pageIndex;
                    if (index == -1)
                    {
                        index = field.PageGroup.ActivePageIndex;
                    }
                    // Only the software value is set here; no registers are written to the
                    // hardware.
                    field.SetData(index, data);
                }
                else
                {
                    // A non-paged bitfield ignores PageIndex.
                    bitfield.Data = data;
                }
            }
        }

        /// <summary>
        /// Initializes the clone instance of this transaction.
        /// </summary>
        /// <param name="clone">The transaction being cloned.</param>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);

            (clone as SetBitfieldTransaction).bitfieldToWrite = new WeakReference(bitfieldToWrite.Target);
        }

        #endregion Transaction Method Overrides
    }
}
