using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// SetRegisterTransaction is a scriptable <see cref="Transaction"/> that can set a register from a Hex value.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "SetRegister",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "Sets the specified register with the hex formatted ACE.Software value. [Address][Data][PageIndex].")]
    public class SetRegisterTransaction : MemoryMapTransactionBase
    {
        #region Fields
        /// <summary>
        /// Held weakly so a queued or cloned transaction does not keep a register alive; DoInvoke
        /// finds the register again by address.
        /// </summary>
        private WeakReference registerToWrite = new WeakReference(null);
        private int address = -1;
        private BigInteger data;
        /// <summary>
        /// -1 means "use the active page at invoke time"; the resolved page is stored back into
        /// this field.
        /// </summary>
        private int pageIndex = -1;
        #endregion

        #region Public properties - not scriptable
        /// <summary>
        /// Gets or sets the IRegister reference to set.
        /// </summary>
        public IRegister RegisterToWrite
        {
            get
            {
                lock (LockObject)
                {
                    return this.registerToWrite.Target as IRegister;
                }
            }

            set
            {
                lock (LockObject)
                {
                    if (!ReferenceEquals(this.registerToWrite.Target, value))
                    {
                        this.registerToWrite.Target = value;
                        // Seeding Data from the register makes a later invoke rewrite its current
                        // value unless Data is set afterwards; a null value keeps both.
                        if (value != null)
                        {
                            this.address = value.Address;
                            this.data = value.Data;
                        }
                    }
                }
            }
        }
        #endregion

        #region Public properties - scriptable
        /// <summary>
        /// Gets or sets the address of the register to set.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 1,
            ScriptBase16 = true,
            AllowVerilogFormat = true,
            HelpText = "The address of the register to set.")]
        public int Address
        {
            get
            {
                lock (LockObject)
                {
                    return this.address;
                }
            }

            set
            {
                lock (LockObject)
                {
                    if (this.address != value)
                    {
                        this.address = value;
                        // A new address means the cached register no longer matches, so the weak
                        // target is dropped.
                        this.registerToWrite.Target = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the page index to write the data to.
        /// </summary>
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 3,
            ScriptBase16 = false,
            HelpText = "The PageIndex of the register to set.")]
        public int PageIndex
        {
            get
            {
                lock (LockObject)
                {
                    return this.pageIndex;
                }
            }

            set
            {
                lock (LockObject)
                {
                    if (this.pageIndex != value)
                    {
                        this.pageIndex = value;
                        this.registerToWrite.Target = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value to write the register.
        /// </summary>
        [TransactionProperties(
           IsScriptable = true,
           ScriptOrder = 2,
           ScriptBase16 = true,
           HelpText = "The value to write.")]
        public BigInteger Data
        {
            get
            {
                lock (LockObject)
                {
                    return this.data;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.data = value;
                }
            }
        }
        #endregion

        #region DoInvoke()
        /// <summary>
        /// Sets from the ACE.Software value.
        /// </summary>
        protected override void DoInvoke()
        {
            ExceptionHelpers.AssertParameterNotNull(MemoryMap, nameof(this.MemoryMap));

            // Lookup is by address only; the first match across all maps is used, and no match
            // makes the invoke do nothing.
            IRegister reg = this.MemoryMap.RegisterMaps
                .SelectMany(m => m.Registers)
                .FirstOrDefault(r => r.Address == this.address);

            if (reg != null)
            {
                using (MemoryMap.AccessControl.GetAccess(AccessLevel.Write))
                {
                    this.DoSetRegister(reg);
                }
            }
        }

        /// <summary>
        /// Initializes the clone's write register instance value.
        /// </summary>
        /// <param name="clone">The created clone.</param>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            (clone as SetRegisterTransaction).registerToWrite = new WeakReference(this.registerToWrite.Target);
        }
        #endregion

        #region Private methods
        private void DoSetRegister(IRegister reg)
        {
            if (reg is IPagedRegister pagedReg)
            {
                // A -1 page index is resolved for this invoke only, so later invokes of this
                // same instance use the page that is active then.
                int index = this.pageIndex;
                if (index == -1)
                {
                    index = pagedReg.PageGroup.ActivePageIndex;
                }

                if (index != -1)
                {
                    // The whole value is written to one page; other pages of the group are
                    // untouched.
                    pagedReg.SetData(index, this.data);
                }
            }
            else
            {
                reg.SetData(BitOperation.None, this.data);
            }
        }
        #endregion
    }
}
