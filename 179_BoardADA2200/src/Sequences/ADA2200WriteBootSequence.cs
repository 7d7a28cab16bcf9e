/*
 * Builds a 32-byte boot image from the ADA2200 register map and writes it over I2C to an external
 * EEPROM when the UpdateWriteBootEeprom parameter is nonzero. DoInvoke reads the mode and slave
 * address, builds the image, locks the attached controller and calls WriteEeprom. WriteEeprom sets
 * a GPIO state, rejects addresses the controller lists as its own EEPROMs, and writes four 8-byte
 * pages, polling after each one. After a successful write the mode is reset to 0, so later runs
 * skip until it is set again.
 */
namespace Board.ADA2200.Sequences
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Chips.Standard;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.Devices.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Hardware;
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Hardware.SdpSupport;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;
    using sdpApi1;
    using sdpApi1.Descriptor;
    using sdpApi1.Enum;
    using sdpApi1.Exceptions;
    using sdpApi1.Peripherals;

    /// <summary>
    /// Interface sequence to write the Chip to the specified device
    /// </summary>
    [ContextName("WriteBoot")]
    public class ADA2200WriteBootSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Register addresses 0x11 through 0x2B map to image offsets 0 through 0x1A; for example,
        /// register 0x27 lands at offset 0x16.
        /// </summary>
        private const ushort BootDataStartAddress = 0x11;

        private const ushort BootDataEndAddress = 0x2B;

        private const ushort CoeffEndAddress = 0x27;

        private const int ExpectedByteCount = 0x20;

        private const int ChecksumIndex = 0x1b;

        private const byte DefaultSlaveAddress = 0x57;

        private const int DoNotUpdateBoot = 0;

        private const int UseDefaultBootSettings = 1;

        private int bootSetting = 0;

        private byte slaveAddress = DefaultSlaveAddress;

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            IDeviceParameter<int> bootSettingsParam = this.Device.Parameters.OfType<IDeviceParameter<int>>().FirstOrDefault(para => para.UniqueId.EndsWith("UpdateWriteBootEeprom"));
            IDeviceParameter<byte> slaveAddressParam = this.Device.Parameters.OfType<IDeviceParameter<byte>>().FirstOrDefault(para => para.UniqueId.EndsWith("BootEepromAddress"));
            // Missing parameters fall back to skipping the write and to slave address 0x57.
            this.bootSetting = bootSettingsParam != null ? bootSettingsParam.Data : DoNotUpdateBoot;
            slaveAddress = slaveAddressParam != null ? slaveAddressParam.Data : DefaultSlaveAddress;

            if (this.bootSetting == DoNotUpdateBoot)
            {
                return;
            }

            byte[] bootData = this.BuildBootData();

            IEvalConnector tgtConnector;
            // The controller must be attached; the returned connector later selects I2C connector
            // A or B.
            IController adaController = this.Context.ResolveController(null, out tgtConnector);
            if (adaController == null || adaController.AttachmentState != ControllerAttachmentState.Attached)
            {
                throw new InvalidOperationException("Controller is not available!");
            }

            // The lock is held for the whole EEPROM write and released in the finally block even
            // if writing throws. The mode is reset only after WriteEeprom returns normally.
            adaController.Lock(1000);
            try
            {
                this.WriteEeprom(bootData, tgtConnector, adaController);
                bootSettingsParam.Data = DoNotUpdateBoot;
            }
            finally
            {
                adaController.Unlock();
            }
        }

        private byte[] BuildBootData()
        {
            byte[] bootData = new byte[ExpectedByteCount];

            // Single throws unless exactly one register map exists across all chips whose names
            // start with ADA2200, ignoring case.
            var map = this.Context.Children.OfType<StandardMemoryChip>().Where(chip => chip.Name.StartsWith("ADA2200", StringComparison.InvariantCultureIgnoreCase)).SelectMany(chip => chip.MemoryMap.RegisterMaps).Single();

            // Mode 1 uses current data for coefficient registers 0x11 to 0x27 and reset defaults
            // for 0x28 to 0x2B; any other mode uses current data for the whole range. Registers
            // outside the range are ignored, and each value is cut to its low byte.
            if (this.bootSetting == UseDefaultBootSettings)
            {
                // current filter coefficients, default settings
                foreach (var reg in map.Registers)
                {
                    if (reg.Address >= BootDataStartAddress && reg.Address <= CoeffEndAddress)
                    {
                        bootData[reg.Address - BootDataStartAddress] = (byte)reg.Data;
                    }
                    else if (reg.Address > CoeffEndAddress && reg.Address <= BootDataEndAddress)
                    {
                        bootData[reg.Address - BootDataStartAddress] = (byte)reg.GetData(DeviceDataLevel.Default);
                    }
                }
            }
            else
            {
                // use current values
                foreach (var reg in map.Registers)
                {
                    if (reg.Address >= BootDataStartAddress && reg.Address <= BootDataEndAddress)
                    {
                        bootData[reg.Address - BootDataStartAddress] = (byte)reg.Data;
                    }
                }
            }

            // These fixed bytes replace whatever registers 0x25 and 0x26 supplied, in every mode.
            bootData[0x14] = 0x23;
            bootData[0x15] = 0x02;

            // Create Checksum as we populate eeprom
            byte checksum = 0;

            // The byte sum wraps modulo 256 over all 32 bytes, including offset 0x1B, which is
            // still zero because no register maps there. For example, bytes summing to 0x1F3 give
            // a checksum of 0xF3.
            Array.ForEach(bootData, b => checksum += b);

            bootData[ChecksumIndex] = checksum;

            return bootData;
        }

        private void WriteEeprom(byte[] bootData, IEvalConnector tgtConnector, IController ctrl)
        {
            II2c nexus;

            // Executed once before the I2C work and again in the finally block with the same
            // toggle configuration, so the toggle is applied a second time even if the write
            // fails.
            var spiHandler = this.Context.LookupHandler(StandardHandlerId.GpioWrite, null);
            spiHandler.TryConfigure<IGpioWriteHandler>(gpio => gpio.Toggle = true, gpio => gpio.PortMask = 0x12, gpio => gpio.Data = 0x12);
            spiHandler.Command.Execute(null);

            try
            {
                // While we are configuring things, the GUI can continue to spam the register values through the SPI port (our idle loop code)
                if (!ctrl.TryGetInterface<II2c>(out nexus))
                {
                    throw new InvalidOperationException("Could not retrieve an I2C interface!");
                }

                nexus.bus = 0;
                // Any instance name other than A selects connector B.
                nexus.connector = tgtConnector.InstanceName == "A" ? SdpConnector.A : SdpConnector.B;
                nexus.slaveAddress = this.slaveAddress;
                nexus.sclFrequency = 400;
                nexus.repeatStart = false;

                this.CheckAddress(ctrl, nexus.connector);

                byte[] buffer;
                nexus.readRegAddress8(0, 1, out buffer);

                byte[] data = new byte[9];

                for (int i = 0; i < bootData.Length; i += 8)
                {
                    // Each frame is the page's start offset followed by 8 image bytes, giving
                    // offsets 0, 8, 16 and 24 for the 32-byte image.
                    Array.Copy(bootData, i, data, 1, 8);

                    // Flash Write
                    data[0] = (byte)i;
                    nexus.write(data);

                    // Retry until NAK is not present
                    bool wait = true;
                    while (wait)
                    {
                        try
                        {
                            // Polls with a one-byte read. I2C errors 120001 and 120002 count as
                            // not ready and repeat the read; any other error propagates.
                            nexus.readRegAddress8(0, 1, out buffer);
                            wait = false;
                        }
                        catch (SdpI2cErrEx ex)
                        {
                            // Wait for EEPROM to be ready
                            wait = (ex.number == 120001) || (ex.number == 120002);
                            if (!wait)
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            finally
            {
                spiHandler.Command.Execute(null);
            }
        }

        private void CheckAddress(IController ctrl, SdpConnector connector)
        {
            ISdpSystemDescriptorProvider sdpController = null;
            if (!ctrl.TryGetInterface<ISdpSystemDescriptorProvider>(out sdpController))
            {
                throw new InvalidOperationException("Could not check EEPROM Address, expected and SDP type controller");
            }

            // Throws when the chosen slave address matches any EEPROM in the controller's own
            // system descriptor. For instance, 0x51 is refused only if the controller reports an
            // EEPROM at 0x51.
            if (sdpController.Descriptor.EepromDescriptors.Any(e => e.SlaveAddress == this.slaveAddress))
            {
                throw new InvalidOperationException(string.Format("EEPROM Address {0:X2} is protected!", this.slaveAddress));
            }
        }
    }
}
