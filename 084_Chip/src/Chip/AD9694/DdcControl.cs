/*
 * Exposes one DDC channel's device parameters as typed properties, and the constructor wires
 * change handlers that keep dependent values in step. Changes to decimation, IF mode or C2R make
 * the owner recompute frequencies, and an IF mode change can also rewrite the NCO frequency. Every
 * NCO frequency change is re-encoded into two register words, and I/Q input changes set the mixer
 * select flag. UpdateFrequency derives bandwidth from the owner's sample rate, and ApplyRegisters
 * maps each parameter onto the register block chosen by Id.
 */
using System;

using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace Chip.AD9694
{
    public class DdcControl : ControlBase
    {
        /// <summary>
        /// The Data of these parameters backs every property below, so a property set fires the
        /// same DataChanged handlers as a direct parameter edit.
        /// </summary>
        public DdcParameters Parameters;
        public event Action IOnlyChanged;
        public ControlBase Parent { get; private set; }
        /// <summary>
        /// Picks this DDC's register block in ApplyRegisters and decides whether the constructor
        /// adds the wizard separator.
        /// </summary>
        public int Id { get; private set; }
        
        public bool Powerdown {
            get
            {
                return Parameters.Powerdown.Data;
            }
            set
            {
                SetPowerdown(value);
            }
        }
        
        public bool MixerSelect
        {
            get
            {
                return Parameters.MixerSelect.Data;
            }
            set
            {
                Parameters.MixerSelect.Data = value;
            }
        }

        public Channel QInput
        {
            get
            {
                return (Channel)Parameters.QInput.Data;
            }
            set
            {
                Parameters.QInput.Data = (int)value;
                IOnlyChanged.Invoke();
            }
        }

        public Channel IInput
        {
            get
            {
                return (Channel)Parameters.IInput.Data;
            }
            set
            {
                Parameters.IInput.Data = (int)value;
                IOnlyChanged.Invoke();
            }
        }

        public IFMode IFMode
        {
            get
            {
                return (IFMode)Parameters.IfMode.Data;
            }
            set
            {
                Parameters.IfMode.Data = (int)value;
            }
        }

        public decimal NcoFreq
        {
            get
            {
                return Parameters.NcoFreq.Data;
            }
            set
            {
                Parameters.NcoFreq.Data = value;
            }
        }

        public bool C2R
        {
            get
            {
                return Parameters.C2rEnable.Data;
            }
            set
            {
                Parameters.C2rEnable.Data = value;
            }
        }

        public bool Gain
        {
            get
            {
                return Parameters.GainEnable.Data;
            }
            set
            {
                Parameters.GainEnable.Data = value;
            }
        }

        public bool OutputComplex
        {
            get
            {
                return Parameters.C2rEnable.Data;
            }
            set
            {
                Parameters.C2rEnable.Data = value;
            }
        }

        public int Decimation
        {
            get
            {
                // The chip enum is turned into a ratio, which is halved when C2R is on. For
                // example, an enum that maps to 8 reads back as 4 with C2R enabled.
                return ChipProperties.Ddc_Enum2Decimation(Parameters.Decimation.Data) / (Parameters.C2rEnable.Data ? 2 : 1);
            }
            set
            {
                Parameters.Decimation.Data = ChipProperties.Ddc_Decimation2Enum(value);
            }
        }

        public decimal Bandwidth
        {
            get
            {
                return Parameters.Bandwidth.Data;
            }
        }

        #region Constructor
        public DdcControl(IChipControl parent, int id) : base(parent)
        {
            Id = id;
            Parameters = new DdcParameters(parent, id);

            // Only the DDC with Id 1 creates the separator parameter.
            if (Id == 1)
            {
                parent.CreateParam<string>("wizard_separator", "---------------------------------------");
            }

            Parameters.Decimation.DataChanged += (obj, evt) =>
            {
                Owner.UpdateFrequencies();
            };

            Parameters.IfMode.DataChanged += (obj, evt) =>
            {
                // ZeroHz forces the NCO to 0 and Fs4 copies the owner's Fs4 value. Variable and
                // Test keep whatever the user entered, and frequencies are recomputed in every
                // case.
                switch (IFMode)
                {
                    case IFMode.ZeroHz:
                        Parameters.NcoFreq.Data = 0;
                        break;

                    case IFMode.Fs4:
                        Parameters.NcoFreq.Data = Owner.Fs4;
                        break;

                    case IFMode.Variable:
                        break;

                    case IFMode.Test:
                        // User can change the NCO value
                        break;
                }

                Owner.UpdateFrequencies();
            };

            Parameters.C2rEnable.DataChanged += (obj, evt) =>
            {
                Owner.UpdateFrequencies();
            };

            Parameters.Decimation.DataChanged += (obj, evt) =>
            {
                Owner.UpdateFrequencies();
            };

            Parameters.NcoFreq.DataChanged += (obj, evt) =>
            {
                // The tuning word is NcoFreq scaled by 2^48 over Fs. For NcoFreq equal to Fs/4
                // this gives 2^46; the low 40 bits (0) go to NcoFreqReg and the bits above (2^46
                // >> 40 = 64) go to NcoFreqReg_MSB.
                decimal val = NcoFreq * (decimal)Math.Pow(2, 48) / Owner.Fs;
                Parameters.NcoFreqReg.Data = ((long)val) - (((long)val >> 40) << 40);
                Parameters.NcoFreqReg_MSB.Data = (long)val >> 40;
            };

            Parameters.IInput.DataChanged += (obj, evt) =>
            {
                MixerSelect = !(IInput == QInput);
            };

            Parameters.QInput.DataChanged += (obj, evt) =>
            {
                MixerSelect = !(IInput == QInput);
            };
        }
        #endregion

        public void ShowDetails()
        {
            // Details are shown only when the DDC is powered up and the owner's ShowDdcDetails is
            // set.
            Parameters.ShowDetails.Data = !Powerdown && Owner.ShowDdcDetails;
        }

        public void UpdateFrequency()
        {
            int dec = Decimation;
            // Decimation already includes the C2R halving. With Fs 1000 and an enum decimation of
            // 4, C2R off gives 1000/4*0.8 = 200, and C2R on gives 1000/2*0.4 = 200.
            Parameters.Bandwidth.Data = Owner.Fs / dec * (C2R ? 0.4m : 0.8m);
        }

        public void Reset()
        {

        }

        public void ApplyRegisters(Support.PluginExtensions.DeviceRegisterController regControl)
        {
            // Each DDC owns a 0x20-wide block from 0x310, so Id 1 starts at 0x330. The first
            // address packs mixer, gain, IF mode, C2R and decimation fields, each given as a
            // position and width.
            int baseAddr = 0x310 + (0x20 * Id);
            regControl.Add(baseAddr, Parameters.MixerSelect, 7, 1);
            regControl.Add(baseAddr, Parameters.GainEnable, 6, 1);
            regControl.Add(baseAddr, Parameters.IfMode, 4, 2);
            regControl.Add(baseAddr, Parameters.C2rEnable, 3, 1);
            regControl.Add(baseAddr, Parameters.Decimation, 0, 2);

            regControl.Add(baseAddr + 0x1, Parameters.QInput, 2, 1);
            regControl.Add(baseAddr + 0x1, Parameters.IInput, 0, 1);

            // The 5 here lines up with the 40-bit low part produced in the NcoFreq handler, and
            // the upper bits are written separately at offset 0xa.
            regControl.Add(baseAddr + 0x4, 5, Parameters.NcoFreqReg);

            regControl.Add(baseAddr + 0xa, 2, Parameters.NcoFreqReg_MSB);
        }

        private void SetPowerdown(bool enabled)
        {
            Parameters.Powerdown.Data = enabled;
        }

        /// <summary>
        /// Translation of Decimation bit setting to an actual decimation.
        /// </summary>
        static int[] DecimationLookup = new int[] { 3, 0, 1, 2 };
    }
}
