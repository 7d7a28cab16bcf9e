using System.Xml.Linq;
using System.Collections.Generic;

using DortaTor.Csa;

using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
	/// <summary>
	/// Simulated device controller, which stores local copies of written register values. This allows a chip evaluation, as well as test of the register control framework.
	/// </summary>
	public class MockRegisterController : RegisterControllerBase
	{
		/// <summary>
		/// Keyed by UniqueId; holds one stored copy per register that has been written at least
		/// once.
		/// </summary>
		private readonly Dictionary<string, IRegister> dataMap = new Dictionary<string, IRegister>();

		/// <summary>
		/// Initializes a new instance of the MockRegisterController class that can read and write registers.
		/// </summary>
		public MockRegisterController()
		{
			// Indicate that we can read and write
			Access = DeviceControllerAccess.ReadWrite;
		}

		/// <inheritdoc/>
		public override BigInteger[] ReadRegisters( params IRegister[] registers)
		{
			int v = 0;
			// Unlike the hardware controllers, null input is not handled here and throws.
			var values = new BigInteger[registers.Length];

			foreach (IRegister reg in registers)
			{
				// Handle paged registers
				if (reg is IPagedRegister )
				{
					IPagedRegister pagedReg = (IPagedRegister)reg;
					values[v] = ReadPaged(pagedReg);

				}
				else if (dataMap.ContainsKey(reg.UniqueId))
				{ 
					// Non paged registers
					IRegister register = dataMap[reg.UniqueId];
					values[v] = register.Data;
				}

				else
				{
					// If we haven't previously written to the value, initialize it to the value of the register defined in the memory map.
					values[v] = reg.GetData(DeviceDataLevel.Standard);
				}

				v++;
			}

			return values;
		}

		/// <inheritdoc/>
		public override void WriteRegisters( params IRegister[] registers)
		{
            foreach (IRegister reg in registers)
			{

				// Handle paged registers
				if (reg is IPagedRegister)
				{
					IPagedRegister pagedReg = (IPagedRegister)reg;
					WritePaged(pagedReg);
					
				}
				else if (dataMap.ContainsKey(reg.UniqueId))
				{
					// Non paged registers

					// If we have a local copy of this register's value, update it
					IBitOperationTarget opTarget = dataMap[reg.UniqueId];
					// Applies the incoming register's last operation to the stored copy, so the
					// stored value follows the same bit operation as the original write.
					opTarget.SetData(reg.LastOperation, reg.Data);
				}
				else if (reg is MockRegister ) // If we don't, and it was already a mock register, store the copy locally.
				{
					// The caller's own instance is stored, so later changes to that object also
					// change what this mock reads back.
					dataMap.Add(reg.UniqueId, reg);
				}
				else // Otherwise we need to create a new mock register, initialize its value to the processed one and store it for later.
				{
					// A copy is stored so later changes to the caller's register do not alter the
					// simulated device value.
					var mockReg = MockRegister.ConstructMockCopy(reg);
					mockReg.SetData(reg.LastOperation, reg.Data);

					dataMap.Add(mockReg.UniqueId, mockReg);
				}
			}
		}

		/// <summary>
		/// Clears this mock device's register history.
		/// </summary>
		public void ClearHistory()
		{
			// After clearing, every register reads back its memory map default again.
			dataMap.Clear();
		}

        /// <summary>
        /// Serialization override
        /// </summary>
		public override XElement SerializeNode()
		{
			return base.SerializeNode();
		}

        /// <inheritdoc/>
		public override void DeSerializeNode(XElement element)
		{
            // There is nothing that we need to serialize at this time.
		}

		/// <summary>The simulated device has no bus, so it has no bus commands to encode or decode.</summary>
		protected override BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
		{
			throw new System.NotSupportedException();
		}

		/// <inheritdoc/>
		protected override byte[] GetReadCommandBytes(IRegister reg)
		{
			throw new System.NotSupportedException();
		}

		/// <inheritdoc/>
		protected override byte[] GetWriteCommandBytes(IRegister reg)
		{
			throw new System.NotSupportedException();
		}

        private BigInteger ReadPaged(IPagedRegister paged)
		{
			if (dataMap.ContainsKey(paged.UniqueId))
			{
				// If we have a local copy of this register's value, return it
				return ((IPagedRegister)dataMap[paged.UniqueId]).GetData(paged.PageGroup.ActivePageIndex,  DeviceDataLevel.Cached);
				
			}
			else
			{				
				// If we haven't previously written to the value, initialize it to the value of the register defined in the memory map.
				return paged.GetData(DeviceDataLevel.Standard);
			}
		
		}


        private void WritePaged(IPagedRegister paged)
		{
			if (dataMap.ContainsKey(paged.UniqueId))
			{
			
				// If we have a local copy of this register's value, update it
				((IPagedRegister)(dataMap[paged.UniqueId])).SetData(paged.PageGroup.ActivePageIndex, paged.Data);
				
			}
			else if (paged is MockPagedRegister ) // If we don't, and it was already a mock register, store the copy locally.
			{
				dataMap.Add(paged.UniqueId, paged);
			}
			else // Otherwise we need to create a new mock register, initialize its value to the processed one and store it for later.
			{
				var mockPaged = MockPagedRegister.ConstructMockCopy(paged);
				mockPaged.SetData(paged.PageGroup.ActivePageIndex, paged.Data);
			
				dataMap.Add(mockPaged.UniqueId, mockPaged);
			}
		}
	}
}
