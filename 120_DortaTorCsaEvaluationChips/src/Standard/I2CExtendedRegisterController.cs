using System;
using System.Linq;
using System.Numerics;

using DortaTor.Csa;
using DortaTor.Csa.Exceptions;

using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware.Protocol;

using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
	/// <summary>
	/// A standard register controller of some dynamically defined address and register width that executes a simple I2C read/write transaction to communicate with register devices.
	/// Also support extended read/write mode to communicate with register devices using direct block burst transfer if supported by the device.
	/// </summary>
	public class I2CExtendedRegisterController : DynamicI2CRegisterController, IExtendedRegisterController
	{
		/// <summary>
		/// Stored and reported through MaxBlockByteCount only; the transfers in this class do not
		/// split blocks by it.
		/// </summary>
		private readonly int maxBlockByteCount; // Maximum byte count per block transfer (0 = no limit)
		/// <summary>
		/// Every register in a block transfer is treated as this width, regardless of each
		/// register's own Width.
		/// </summary>
		private readonly int registerWidth = 8; // Default 8 bit register width

		/// <summary>
		/// Initializes a new instance of the I2CExtendedRegisterController class.
		/// </summary>
		public I2CExtendedRegisterController(bool isWriteOnly, int addressWidth, int registerWidth, int maxBlockByteCount, bool msbFirst) : base(isWriteOnly, addressWidth, msbFirst)
		{
			// Block buffers are sliced in whole bytes per register, so partial-byte widths are
			// rejected.
			if (registerWidth % 8 != 0)
			{
				throw new ArgumentException("The register width must be a multiple of 8.", nameof(registerWidth));
			}

			this.registerWidth = registerWidth;

			this.maxBlockByteCount = maxBlockByteCount;
		}

		
		/// <summary>
		/// Initializes a new instance of the I2CExtendedRegisterController class.
		/// </summary>
		public I2CExtendedRegisterController(int addressWidth, int registerWidth, int maxBlockByteCount, bool msbFirst) : this(false, addressWidth, registerWidth, maxBlockByteCount, msbFirst) { }

		/// <summary>
		/// Determines whether read extended is support (always true).
		/// </summary>
		public bool CanReadExtended
		{
			get
			{
				// Always supported.
				return true;
			}
		}

		/// <summary>
		/// Determines whether write extended is supported (always true).
		/// </summary>
		public bool CanWriteExtended
		{
			get
			{
				// Always supported.
				return true;
			}
		}

		/// <summary>
		/// Provides the device's maximum block transfer capability in bytes.
		/// </summary>
		public int MaxBlockByteCount
		{
			get
			{
				// The value specified at initialization time of this register controller.
				return maxBlockByteCount;
			}
		}

        /// <inheritdoc/>
        public BigInteger[] ReadExtended( params IRegister[] registers)
		{
			byte[] addressBytes;
			byte[] wordBytes = null;
			BigInteger[] values = null;

			if (!CanReadExtended)
			{
				throw new InvalidOperationException("Extended read mode is not supported!");
			}

			if ((registers == null) || (registers.Length == 0))
			{
				return new BigInteger[0];
			}

			CheckHandler();

			// Only the first register's address is sent; the device is expected to auto-increment,
			// so the registers must be consecutive and in address order.
			addressBytes = this.GetReadCommandBytes(registers[0]);

				// Set the transaction parameters before doing the transaction in one common code block
				this.I2CWriteReader.TryConfigure<II2CWriteReadHandler>(s =>
				{
					s.WriteBytes = addressBytes; // Read Subaddress start.
					// Total bytes for the whole block, e.g. 4 registers of 16 bits read 8 bytes.
					s.ReadCount  = registers.Length * (int)Math.Ceiling(this.registerWidth / 8.0); // Read Register length in bytes.
					s.WriteCount = AddressWidth / 8; // Read Subaddress length in bytes.
				});

				// Execute transaction
				TransactionManager.ExecuteTransaction(I2CWriteReader);

				// Throw any exceptions on transaction error
				I2CWriteReader.TryThrow();

				if (!I2CWriteReader.TryGetResult<byte[]>(out wordBytes))
				{
					throw new Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.ReadDataMissingOrInvalid), "Register Read failed, result not available");
				}

				// Create an array of values of the correct size.
				values = new BigInteger[registers.Length];
				int registerSizeBytes = (int)Math.Ceiling(this.registerWidth / 8.0);
				// One buffer is shared across iterations; the values still come out independent
				// because BigInteger copies the bytes.
				byte[] byteSlice = new byte[registerSizeBytes];

				// For each register in the result, create a register value
				for (int i = 0; i < registers.Length; i++)
				{
					// Extract the bytes for the current register, append to the current register value only.
					Array.Copy(wordBytes, i*registerSizeBytes, byteSlice, 0, registerSizeBytes);
					// ProcessRawReadData reverses and resizes its own copy of the reference, so
					// byteSlice stays registerSizeBytes long for the next Array.Copy.
					values[i] = ProcessRawReadData(registers[i], byteSlice);
				}

			return values;
		}

        /// <inheritdoc/>
        public void WriteExtended(params IRegister[] registers)
		{
			byte[] writeData;

			if ((registers == null) || (registers.Length == 0))
			{
				return;
			}

			CheckHandler();

			// Buffer layout is one address followed by each register's data, e.g. a 16 bit address
			// and 3 registers of 8 bits give 2 + 3 = 5 bytes.
			byte[] buffer = new byte[AddressWidth / 8 + registers.Length * (this.registerWidth / 8)];

			// Pre-append the address of the first register to read object data directly.
			Array.Copy(GetWriteCommandBytes(registers[0]), buffer, AddressWidth / 8);
			int cursor = AddressWidth / 8;

			// For each register.
			int numRegisterBytes = this.registerWidth/8;
			foreach (var reg in registers)
			{
					writeData = reg.Data.ToByteArray();
					// Trims the sign byte or pads with zeros so each register takes exactly
					// numRegisterBytes.
					Array.Resize(ref writeData, numRegisterBytes);

					// Set the MSB or LSB first as required
					if (this.MsbFirst)
					{
						Array.Reverse(writeData, 0, numRegisterBytes);
					}
					// Append register data to the buffer
					Array.Copy(writeData, 0, buffer, cursor, numRegisterBytes);
					cursor += numRegisterBytes;

			}

			// Set the transaction parameters before doing the transaction
			this.I2CWriteReader.TryConfigure<II2CWriteReadHandler>(i2c =>
			{
				// The whole block goes out as a single write with one start/stop pair.
				i2c.RepeatStart = false;
                i2c.WriteBytes = buffer;
                i2c.WriteCount = buffer.Length;
                i2c.ReadCount = 0;
            });

            // Execute transaction
            TransactionManager.ExecuteTransaction(this.I2CWriteReader);

            // Throw any exceptions on transaction error
            this.I2CWriteReader.TryThrow();
		}
	}
}
