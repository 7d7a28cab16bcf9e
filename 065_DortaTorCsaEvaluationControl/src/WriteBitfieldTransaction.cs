/*
 * Writes a raw BigInteger value into one memory-map bitfield and then pushes that bitfield's
 * registers to hardware. The target is chosen by its unique id, either through BitfieldName or by
 * assigning BitfieldToWrite, which also sets the name. DoInvoke finds the bitfield, its registers
 * and the register map holding them, optionally validates the value, and then sets the data and
 * writes the registers under read-write access. For a paged bitfield aimed at a page other than
 * the active one, a reused SelectPage sub-transaction switches to that page around the write and
 * then switches back. The public properties lock LockObject, but DoInvoke reads the backing fields
 * directly.
 */
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Control
{
	[Transaction(
		IsScriptable = true,
		ScriptedName = "WriteBitfield",
		UpdatesHardware = true,
		UpdatesDevice = true,
		UpdatesSoftware = true,
		HelpText = "Updates the specified ACE.Software value to the bitfield, updates the ACE.Device value, and writes the specified " +
		"register(s) value(s) to hardware. [BitfieldName][Data][PageIndex].")]
	public class WriteBitfieldTransaction : MemoryMapTransactionBase
	{
		public WriteBitfieldTransaction()
			: base()
		{
			// Data starts at -1 until a caller or script sets it.
			this.Data = BigInteger.MinusOne;
		}

		public IBitField BitfieldToWrite
		{
			// Returns null if the bitfield has been collected, or if a later change to
			// BitfieldName or PageIndex cleared the cached target.
			get { lock (LockObject) return this.bitfieldToWrite.Target as IBitField; }
			set
			{
				lock (LockObject)
				{
					if (this.bitfieldToWrite.Target != value)
					{
						this.bitfieldToWrite.Target = value;
						// Keeps the name in step with the bitfield, since DoInvoke looks the
						// bitfield up by unique id rather than using this reference.
						this.bitfieldName = value?.UniqueId ?? String.Empty;
					}
				}
			}
		}
		/// <summary>
		/// A weak reference, so holding the transaction does not keep the bitfield alive; DoInvoke
		/// never reads it and relies only on bitfieldName.
		/// </summary>
		private WeakReference bitfieldToWrite = new WeakReference(null);

		[TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false,
			HelpText = "The BitfieldName of the bitfield to read.")]
		public string BitfieldName
		{
			get { lock (LockObject) return this.bitfieldName; }
			set
			{
				lock (LockObject)
				{
					if (this.bitfieldName != value)
					{
						this.bitfieldName = value;
						// Drops the cached object so BitfieldToWrite cannot report a bitfield that
						// no longer matches the new name.
						this.bitfieldToWrite.Target = null;
					}
				}
			}
		}
		private string bitfieldName = String.Empty;

		[TransactionProperties(IsScriptable = true, ScriptOrder = 3, ScriptBase16 = false, DefaultValue = "-1",
			HelpText = "The PageIndex of the bitfield to read.")]
		public int PageIndex
		{
			get { lock (LockObject) return this.pageIndex; }
			set
			{
				lock (LockObject)
				{
					if (this.pageIndex != value)
					{
						this.pageIndex = value;
						// The cached bitfield is cleared here as well, so a page change also
						// forces callers to reassign or re-resolve it.
						this.bitfieldToWrite.Target = null;
					}
				}
			}
		}
		/// <summary>
		/// -1 means "whatever page is active when DoInvoke runs".
		/// </summary>
		private int pageIndex = -1;

		[TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true,
			HelpText = "The value to write.")]
		public BigInteger Data
		{
			get { lock (LockObject) return this.data; }
			set { lock (LockObject) this.data = value; }
		}
		private BigInteger data;

		[TransactionProperties(IsScriptable = true, ScriptOrder = 4, DefaultValue = "false",
			HelpText = "Whether to validate the data value.")]
		public bool Validate
		{
			get { lock (LockObject) return this.validate; }
			set { lock (LockObject) this.validate = value; }
		}
		private bool validate;

		/// <summary>
		/// The sub-transaction is created on first use through the broker and bound to MemoryMap as
		/// it is at that moment. A later MemoryMap change is not copied onto an existing instance.
		/// The same instance serves both the page switch and the restore.
		/// </summary>
		private SelectPageTransaction SelectPageSubTransaction
		{
			get
			{
				if (this.pageSelect is null)
				{
					this.pageSelect = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
					this.pageSelect.MemoryMap = this.MemoryMap;
				}
				return this.pageSelect;
			}
			set { this.pageSelect = value; }
		}
		private SelectPageTransaction pageSelect;

		protected override void DoInvoke()
		{
			// Every lookup below goes through MemoryMap, so it must be set before invoking.
			ExceptionHelpers.AssertParameterNotNull(this.MemoryMap, nameof(this.MemoryMap));

			// Get the bitfield
			IBitField bitfield = this.MemoryMap.BitFields.FirstOrDefault(
				bf => bf.UniqueId == this.bitfieldName);
			if (bitfield is null)
				throw new ArgumentException(
					$"Cannot find bitfield \"{this.bitfieldName}\".  Use GetBitfields to see what bitfields are available.");

			// Get the register(s) associated with the bitfield, in order
			var registers = bitfield.GetRegistersWithinElement(true);
			if (!registers.Any())
				throw new ArgumentException(
					$"Cannot find any registers associated with bitfield \"{this.bitfieldName}\", check the YODA/SP1/SPACE file is valid.");

			// Find the register map that the bitfield (and thus the registers) belongs to
			var map = this.MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Contains(registers.ElementAt(0)));
			// Only the first register is used to pick the map, and that map's controller then
			// writes the whole register list.
			if (map is null)
				throw new ArgumentException($"Could not find a register map containing registers associated with bitfield \"{this.bitfieldName}\"");

			if (this.validate)
			{
				// Validation runs before any access is taken, so a rejected value leaves software
				// and hardware untouched.
				// The raw value is validated by a bitfield whose validator takes raw (BigInteger) data.
				var bitFieldValidation = (bitfield.Validator as IValidator<BigInteger>)?.Validate(this.data);
				// If the validator is null or is not an IValidator<BigInteger>, bitFieldValidation
				// is null and the value passes unchecked.
				if (bitFieldValidation?.IsError == true)
				{
					throw new ArgumentException(bitFieldValidation.Message);
				}
			}

			// Write the data
			using (this.MemoryMap.AccessControl.GetAccess(ThreadSafe.AccessLevel.ReadWrite))
			{
				if (bitfield is IPagedBitField pBitfield)
				{
					// Example: with active page 2, PageIndex -1 or 2 writes directly; PageIndex 3
					// selects page 3, writes, then selects page 2 again.
					if (this.pageIndex == -1 || this.pageIndex == pBitfield.PageGroup.ActivePageIndex)
					{
						// Resolves the page for this run only, so a -1 keeps following the
						// active page on later runs.
						int activePageIndex = pBitfield.PageGroup.ActivePageIndex;
						pBitfield.SetData(activePageIndex, this.data);
						map.MapController.WriteRegisters(registers);
					}
					else
					{
						// Captured before the switch so the finally block can return to it.
						int oldPageIndex = pBitfield.PageGroup.ActivePageIndex;
						SelectPageSubTransaction.PageGroupName = pBitfield.PageGroup.Name;
						SelectPageSubTransaction.ForceSelect = false;
						SelectPageSubTransaction.PageIndex = this.pageIndex;
						TransactionManager.ExecuteTransaction(SelectPageSubTransaction);
						// Checked before the try, so if the switch reports a failure, no data is
						// set and no restore is attempted.
						SelectPageSubTransaction.TryThrow();
						try
						{
							pBitfield.SetData(this.pageIndex, this.data);
							map.MapController.WriteRegisters(registers);
						}
						finally
						{
							// Restores the original page, also when the write throws.
							SelectPageSubTransaction.PageIndex = oldPageIndex;
							TransactionManager.ExecuteTransaction(SelectPageSubTransaction);
							SelectPageSubTransaction.TryThrow();
						}
					}
				}
				else
				{
					// A non-paged bitfield has a single value, so PageIndex is ignored here.
					bitfield.Data = this.data;
					map.MapController.WriteRegisters(registers);
				}
			}
		}

		/// <summary>
		/// Each clone gets its own weak reference to the same bitfield. Its pageSelect is cleared,
		/// so the clone lazily builds its own sub-transaction instead of sharing this one's.
		/// </summary>
		protected override void InitializeClone(Transaction clone)
		{
			base.InitializeClone(clone);
			(clone as WriteBitfieldTransaction).bitfieldToWrite = new WeakReference(this.bitfieldToWrite.Target);
			(clone as WriteBitfieldTransaction).pageSelect = null;
		}
	}
}
