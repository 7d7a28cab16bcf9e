using System;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Hardware;

using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware.Protocol;

using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
	/// <summary>
	/// A standard register controller that executes a simple I2C read/write transaction to communicate with register devices.
	/// </summary>
	public class DynamicI2CRegisterController : RegisterControllerBase
	{
		/// <summary>
		/// Used when DeSerializeNode is not called; DeSerializeNode itself falls back to 8 when the
		/// attribute is absent, so a loaded controller and a constructed one can differ.
		/// </summary>
		private int addressWidth = 16; // Default 16 bit address width.
		private bool msbFirst = true; // MSB first by default.

        /// <summary>
        /// Initializes a new instance of the DynamicI2CRegisterController class
        /// </summary>
		public DynamicI2CRegisterController(bool isWriteOnly, int addressWidth, bool msbFirst) : base(isWriteOnly)
		{
			// Addresses are sent as whole bytes (AddressWidth / 8), so a width of 12 would
			// silently drop four bits; rejecting it here keeps every byte count exact.
			if (addressWidth % 8 != 0)
			{
				throw new ArgumentException("The register address width must be a multiple of 8.", nameof(addressWidth));
			}

			this.addressWidth = addressWidth;
			this.msbFirst = msbFirst;
		}


        /// <summary>
        /// Initializes a new instance of the DynamicI2CRegisterController class. Not Write-Only
        /// </summary>
		public DynamicI2CRegisterController(int addressWidth, bool msbFirst) : this(false, addressWidth, msbFirst) { }

        /// <summary>
        /// Provides the currently active/selected I2C Write / Read handler
        /// </summary>
		protected ProtocolHandler I2CWriteReader { get; private set;}
        /// <summary>
        /// Access the current Address Width
        /// </summary>
		protected int AddressWidth { get { return addressWidth; } }
        /// <summary>
        /// Indicates whether to send the MSB first (instead of the LSB)
        /// </summary>
		protected bool MsbFirst { get { return msbFirst; } }

        /// <inheritdoc/>
		public override void DeSerializeNode(XElement element)
		{
            // Missing attributes fall back to an 8 bit address and MSB first, not to the 16 bit
            // constructor default.
            int addrWidth = element.AttributeValue("addressWidth", 8);
            bool msbFrst = element.AttributeValue("MsbFirst", true);

			// Same whole-byte rule as the constructor, checked before either field changes so a
			// bad node leaves the old settings intact.
			if (addrWidth % 8 != 0)
			{
				throw new ArgumentException("The register address width must be a multiple of 8.", nameof(addressWidth));
			}

			addressWidth = addrWidth;
			msbFirst = msbFrst;
		}

        /// <inheritdoc/>
		public override BigInteger[] ReadRegisters( params IRegister[] registers)
		{
            int i = 0;
            byte[] addressBytes;
            byte[] wordBytes = null;


			// Null or empty input returns an empty array before any handler lookup, so no bus
			// traffic happens.
			if ((registers == null) || (registers.Length == 0))
			{
				return new BigInteger[0];
			}

			CheckHandler();

			var values = new BigInteger[registers.Length];

				// Repeat start keeps the address write and the data read in one transaction, so
				// the device still holds the subaddress when the read begins.
				this.I2CWriteReader.TryConfigure<II2CWriteReadHandler>(i2c => { i2c.RepeatStart = true; });

				foreach (var reg in registers)
				{
					addressBytes = this.GetReadCommandBytes(reg);

					// Set the transaction parameters before doing the transaction
					this.I2CWriteReader.TryConfigure<II2CWriteReadHandler>(i2c =>
					{
                        i2c.WriteBytes = addressBytes; // Read Subaddress start.
                        i2c.WriteCount = AddressWidth / 8; // Read Subaddress length in bytes.
                        // Rounds up partial bytes, e.g. a 12 bit register reads 2 bytes and a 1
                        // bit register reads 1.
                        i2c.ReadCount = (int)Math.Ceiling(reg.Width / 8.0); // Read Register length in bytes.
					});

					// Execute transaction
					TransactionManager.ExecuteTransaction(I2CWriteReader);

					// Throw any exceptions on transaction error
					I2CWriteReader.TryThrow();

					if (!I2CWriteReader.TryGetResult(out wordBytes))
					{
						throw new DortaTor.Csa.Exceptions.Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.ReadDataMissingOrInvalid), "Register Read failed, result not available");
					}

					// Values are filled in the same order as the registers passed in.
					values[i++] = ProcessRawReadData(reg, wordBytes);
				}


			return values;
		}

		/// <inheritdoc/>
		public override void WriteRegisters( params IRegister[] registers)
		{
			byte[] writeData;

			if ((registers == null) || (registers.Length == 0))
			{
				return;
			}

			CheckHandler();
                
                // Configure 1 start/stop pair per write
				this.I2CWriteReader.TryConfigure<II2CWriteReadHandler>(i2c => { i2c.RepeatStart = false; });

                foreach(var reg in registers)
                {
                    writeData = this.GetWriteCommandBytes(reg);

					// Set the transaction parameters before doing the transaction
					this.I2CWriteReader.TryConfigure<II2CWriteReadHandler>(i2c =>
					{
                        i2c.WriteBytes = writeData;
                        i2c.WriteCount = writeData.Length;
                        i2c.ReadCount = 0;
					});

					// Execute transaction
					TransactionManager.ExecuteTransaction(this.I2CWriteReader);

					// Throw any exceptions on transaction error
					this.I2CWriteReader.TryThrow();
                }
		}

		/// <summary>
		/// Looks up the handler on first use only and always sets Access to Write afterwards; if
		/// the lookup throws, the finally block sets Access to None.
		/// </summary>
		protected void CheckHandler()
		{
			DeviceControllerAccess access = DeviceControllerAccess.None;

			try
			{
				if (this.I2CWriteReader == null)
				{
					this.I2CWriteReader = Parent.LookupHandler(StandardHandlerId.I2CWriteRead);
					this.I2CWriteReader.TryConfigure<II2CWriteReadHandler>(s => { s.ReadCount = 0; }); // Disable reads
					// Initial defaults are a write-only transaction of one byte, so a transaction
					// run before any per-register setup does not fail for an empty write.
					this.I2CWriteReader.TryConfigure<II2CWriteReadHandler>(s => { s.WriteCount = 1; }); // Need to write at least 1 byte or transaction will fail
				}

				access = DeviceControllerAccess.WriteOnly;
			}
			finally
			{
				Access = access;
            }
		}

        /// <summary>
        /// Gets the register data from the raw bytes returned over the I2C data bus after some register operation.
        /// </summary>
		protected override System.Numerics.BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
		{
			// Reverse the byte order of the bytes received through I2C
			if (MsbFirst)
			{
				// Reverses in place, so the caller's array is changed; afterwards the bytes are
				// little-endian as BigInteger expects.
				Array.Reverse(wordBytes);
			}

            // Resize so that the BigInteger does not intepret the msb byte as a sign bit
            Array.Resize(ref wordBytes, wordBytes.Length + 1);
            
			// Create a new BigInteger based on the raw bytes received from the devie
			return new BigInteger(wordBytes);
		}

		/// <summary>
		/// Takes the low AddressWidth / 8 bytes of the little-endian address, e.g. address 0x1234
		/// at 16 bits gives {0x12, 0x34} when MSB first.
		/// </summary>
		protected override byte[] GetReadCommandBytes(IRegister reg)
		{
			byte[] addressBytes = BitConverter.GetBytes(reg.Address);

			// Discard the upper bytes that don't apply as needed
			Array.Resize(ref addressBytes, this.addressWidth / 8);

			// Set the MSB or LSB first as required
			if (this.MsbFirst)
			{
				Array.Reverse(addressBytes);
			}

			return addressBytes;
		}

        /// <summary>
        /// Gets the raw bytes to write to the device.
        /// </summary>
        /// <param name="reg">The register object that specifies the address of the location in to which to write the data.</param>
		protected override byte[] GetWriteCommandBytes(IRegister reg)
		{
			// ToByteArray is little-endian and may include an extra sign byte; the resize below
			// trims to the register width.
			byte[] dataBytes = reg.Data.ToByteArray();

			// Calculate raw register address bytes
			byte[] addressBytes = BitConverter.GetBytes(this.AddressWidth >= 32 ? reg.Address : reg.Address & ((1 << this.AddressWidth) - 1)); // Mask out bits higher than the addressing capability.

			// Discard unneeded data and address bytes (Since we're using a little-endian ordering, the desired bytes are at the front of each array)
			Array.Resize(ref addressBytes, this.addressWidth / 8);
			// Trimming or zero-padding to the register's byte width, e.g. a 16 bit register with
			// data 0x80 becomes {0x80, 0x00} before any reversal.
			Array.Resize(ref dataBytes, (int)Math.Ceiling(reg.Width / 8.0));

			// Reverse the byte order of the bytes sent via I2C (Depends whether MSB or LSB is desired first)
			if (this.MsbFirst)
			{
				Array.Reverse(addressBytes);
				Array.Reverse(dataBytes);
			}

			// Combine address and data bytes into a single byte[]
			return addressBytes.Concat(dataBytes).ToArray();
		}
	}
}
