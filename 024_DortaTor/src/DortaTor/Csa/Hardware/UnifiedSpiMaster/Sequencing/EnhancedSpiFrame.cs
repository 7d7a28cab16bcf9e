/*
 * Builds a non-classic SPI frame whose command, address, dummy and data phases each carry an
 * enable flag, a byte count, an SDIO width and a DDR flag. The four private phase objects hold no
 * values of their own. The constructor binds each one to a group of the base frame's bit sections,
 * and it reads and writes through the base indexer, so changing a phase changes the frame bits
 * directly. The Setup*Phase methods check the count range, copy command or address bytes into the
 * base phase data where needed, then call SetupPhase and return the frame so calls can be chained.
 */
using System;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing
{
    public class EnhancedSpiFrame : SpiFrameBase<EnhancedSpiFrame, IEnhancedSpiFramePhase>, IEnhancedSpiFrame<EnhancedSpiFrame>
    {
        /// <summary>
        /// View over one phase's four bit sections; it keeps a reference to the frame because all
        /// of its state lives in the frame's bits.
        /// </summary>
        private class EnhancedSpiFramePhase : IEnhancedSpiFramePhase
        {
            private EnhancedSpiFrame frame;
            private BitSection enabled, length, sdioWidth, ddrMode;

            public EnhancedSpiFramePhase(EnhancedSpiFrame frame, BitSection enabled, BitSection length, BitSection sdioWidth, BitSection ddrMode)
            {
                this.frame = frame;
                this.enabled = enabled;
                this.length = length;
                this.sdioWidth = sdioWidth;
                this.ddrMode = ddrMode;
            }

            public bool IsEnabled
            {
                get { return frame[enabled] != 0; }
                set { frame[enabled] = value ? 1 : 0;}
            }

            /// <summary>
            /// The length field stores the count minus one, so a 2-bit field covers 1..4: setting 4
            /// stores 3, and a zero field reads back as 1 even when the phase is disabled.
            /// </summary>
            public int ByteCount
            {
                get { return (int) frame[length] + 1; }
                set { frame[length] = value - 1; }
            }

            public WireMode SdioWidth
            {
                get
                {
                    // Field values 0..3 map to three-wire, four-wire, quad and octal, the same
                    // encoding the setter writes, so a value written reads back unchanged.
                    switch ((int) frame[sdioWidth])
                    {
                        case 0:
                            return WireMode.ThreeWire;
                        case 1:
                            return WireMode.FourWire;
                        case 2:
                            return WireMode.QuadSDIO;
                        case 3:
                            return WireMode.OctalSDIO;
                        default: return WireMode.Undefined;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case WireMode.ThreeWire:
                            frame[sdioWidth] = 0;
                            break;
                        case WireMode.FourWire:
                            frame[sdioWidth] = 1;
                            break;
                        case WireMode.QuadSDIO:
                            frame[sdioWidth] = 2;
                            break;
                        case WireMode.OctalSDIO:
                            frame[sdioWidth] = 3;
                            break;
                        // Undefined or any other enum value has no encoding; it is rejected and
                        // the field is left as it was.
                        default:
                            throw new NotSupportedException($"The wire mode {value} is not supported!");
                    }
                }
            }

            public bool DdrMode
            {
                get { return frame[ddrMode] != 0; }
                set { frame[ddrMode] = value ? 1 : 0; }
            }
        }

        private EnhancedSpiFramePhase addressPhase, commandPhase, dummyPhase, dataPhase;

        public EnhancedSpiFrame()
        {
            // Clearing classic_mode (bit 0) marks the frame as enhanced; the phase views created
            // below share this frame's bits rather than holding copies.
            IsStandard = false;
            addressPhase = new EnhancedSpiFramePhase(this, addr_phs_en, addr_phs_length, addr_phs_sdio_width, addr_phs_DDR_mode);
            commandPhase = new EnhancedSpiFramePhase(this, cmd_phs_en, cmd_phs_length, cmd_phs_sdio_width, cmd_phs_DDR_mode);
            dummyPhase = new EnhancedSpiFramePhase(this, dummy_phs_en, dummy_phs_length, dummy_phs_sdio_width, dummy_phs_DDR_mode);
            dataPhase = new EnhancedSpiFramePhase(this, data_phs_en, data_phs_length, data_phs_sdio_width, data_phs_DDR_mode);
        }

        public override IEnhancedSpiFramePhase AddressPhase { get { return addressPhase; } }

        public override IEnhancedSpiFramePhase CommandPhase { get { return commandPhase; } }

        public override IEnhancedSpiFramePhase DummyPhase { get { return dummyPhase; } }

        public override IEnhancedSpiFramePhase DataPhase { get { return dataPhase; } }

        /// <summary>
        /// The two-argument overrides meet the base contract by defaulting to three-wire width and
        /// single data rate.
        /// </summary>
        public override EnhancedSpiFrame SetupAddressPhase(Byte[] address, int byteCount)
        {
            return SetupAddressPhase(address, byteCount, WireMode.ThreeWire, false);
        }

        public EnhancedSpiFrame SetupAddressPhase(Byte[] address, int byteCount, WireMode sdioWidth, bool ddrMode)
        {
            address.AssertNotNull(nameof(address));
            // 0 disables the phase, and 1..4 fits the 2-bit count-minus-one length field.
            byteCount.AssertInRange(0, 4, nameof(byteCount));

            // Address bytes are copied even when byteCount is 0, and at most four are taken;
            // positions a shorter array does not cover keep their earlier contents.
            this.SetAddressData(address);
            return this.SetupPhase(this.addressPhase, byteCount, sdioWidth, ddrMode);
        }

        public override EnhancedSpiFrame SetupCommandPhase(Byte[] command, int byteCount)
        {
            return SetupCommandPhase(command, byteCount, WireMode.ThreeWire, false);
        }

        public EnhancedSpiFrame SetupCommandPhase(Byte[] command, int byteCount, WireMode sdioWidth, bool ddrMode)
        {
            command.AssertNotNull(nameof(command));
            byteCount.AssertInRange(0, 4, nameof(byteCount));

            // Command bytes go into the first four phase-data bytes and are truncated the same way
            // as the address.
            this.SetCommandData(command);
            return this.SetupPhase(this.commandPhase, byteCount, sdioWidth, ddrMode);
        }

        public override EnhancedSpiFrame SetupDataPhase(int byteCount)
        {
            return SetupDataPhase(byteCount, WireMode.ThreeWire, false);
        }

        public EnhancedSpiFrame SetupDataPhase(int byteCount, WireMode sdioWidth, bool ddrMode)
        {
            // The data length field spans bits 23..48, which is 26 bits holding the count minus
            // one, so the largest count is 2^26 = 67,108,864.
            byteCount.AssertInRange(0, (int)Math.Pow(2, 26), nameof(byteCount));
            return this.SetupPhase(this.dataPhase, byteCount, sdioWidth, ddrMode);
        }

        public override EnhancedSpiFrame SetupDummyPhase(int byteCount)
        {
            return SetupDummyPhase(byteCount, WireMode.ThreeWire, false);
        }

        public EnhancedSpiFrame SetupDummyPhase(int byteCount, WireMode sdioWidth, bool ddrMode)
        {
            // dummy_phs_length is only 2 bits wide holding count minus one, so 0..4 is the range.
            byteCount.AssertInRange(0, 4, nameof(byteCount));
            return this.SetupPhase(this.dummyPhase, byteCount, sdioWidth, ddrMode);
        }

        private EnhancedSpiFrame SetupPhase(EnhancedSpiFramePhase phase, int byteCount, WireMode sdioWidth, bool ddrMode)
        {
            // A zero count only clears the enable bit and leaves the previous length in place.
            // Width and DDR are still written, so an unsupported wire mode throws even when the
            // phase is being disabled.
            if (byteCount > 0)
            {
                phase.IsEnabled = true;
                phase.ByteCount = byteCount;
                phase.SdioWidth = sdioWidth;
                phase.DdrMode = ddrMode;
            }
            else
            {
                phase.IsEnabled = false;
                phase.SdioWidth = sdioWidth;
                phase.DdrMode = ddrMode;
            }

            // Returning the frame lets calls chain, e.g.
            // SetupSpi(...).SetupCommandPhase(...).SetupDataPhase(...).
            return this;
        }
    }
}
