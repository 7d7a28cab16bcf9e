/*
 * Models the chip as a memory chip whose control and DAC register maps are driven through register
 * controllers, with virtual parameters layered over them. The constructor wires both controllers
 * first. It then creates per-pin I/O mode, DAC value and GP input parameters, plus an inverted ADC
 * buffer flag. It refreshes the bindings only after every binding exists. Each pin's I/O mode
 * number is spread across seven control registers, one bit per register at the pin's position, and
 * is reassembled on the way back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace Chip.AD5592R
{
    public sealed class AD5592RChip : StandardMemoryChip
    {
        /// <summary>
        /// Inverse view of the map's ADCBufferEnable parameter; it starts true and the binding in
        /// CreateAdcBufferBindings keeps it opposite to that parameter.
        /// </summary>
        private readonly VirtualParameter<bool> disableAdcBuffer =
            new VirtualParameter<bool>("ADC Buffer Disabled", "ADCBuffDisable", true);

        private readonly IRegisterMap controlRegisters;

        public AD5592RChip()
        {
            // First throws if no map named ControlRegisters exists, so construction fails instead
            // of leaving the field null.
            this.controlRegisters = MemoryMap.RegisterMaps.First(map => map.Name == "ControlRegisters");

            var ctrlRegController = new AD5592RegisterController(5, 11);
            ctrlRegController.Parent = this;
            // Both controllers use the control register at address 7 as their read command
            // register; FirstOrDefault leaves it null if that address is absent.
            ctrlRegController.ReadCommandRegister = this.controlRegisters.Registers.FirstOrDefault(reg => reg.Address == 7);
            this.controlRegisters.InitializeRegisterController(
                new VirtualRegisterController(ctrlRegController));

            var dataRegController = new AD5592RegisterController(4, 12);
            dataRegController.Parent = this;
            dataRegController.ReadCommandRegister = this.controlRegisters.Registers.FirstOrDefault(reg => reg.Address == 7);
            MemoryMap.RegisterMaps.First(map => map.Name == "DACRegisters").InitializeRegisterController(
                new VirtualRegisterController(dataRegController));

            this.CreateIOControl();
            this.CreateDACValues();
            this.CreateGPInputValues();
            this.CreateAdcBufferBindings();

            // Runs once after every binding above has been created, so the refresh covers all of
            // them.
            this.InternalParameterBindings.RefreshBindings();
        }

        internal IRegisterMap ControlRegisters
        {
            get { return this.controlRegisters; }
        }

        private void CreateGPInputValues()
        {
            // Creates eight boolean parameters, GPInput0Value to GPInput7Value, all starting
            // false; the ReadGPIO sequence fills them from the device.
            for (int i = 0; i < 8; i++)
            {
                var parameter =
                    new VirtualParameter<bool>(
                        string.Format("GP Input{0} Value", i),
                        string.Format("GPInput{0}Value", i),
                        false);

                this.InternalParameters.Add(parameter);
            }
        }

        private void CreateIOControl()
        {
            // Each mode value is a single bit or the union of two, so bit k of a value belongs to
            // the control register at IOCtrlAddressesOrdered[k]; for example, 12 is GP Output (4)
            // plus GP Input (8).
            var validator =
                new VirtualEnumerationValidator<int>(
                    new EnumerationElement<int>("DAC", 1),
                    new EnumerationElement<int>("ADC", 2),
                    new EnumerationElement<int>("DAC & ADC", 3),
                    new EnumerationElement<int>("GP Output", 4),
                    new EnumerationElement<int>("GP Input", 8),
                    new EnumerationElement<int>("GP Input & Output", 12),
                    new EnumerationElement<int>("Open Drain Output", 16),
                    new EnumerationElement<int>("Tri-State", 32),
                    new EnumerationElement<int>("100K to Ground", 64));

            // Built only on the first pass, but it reads the shared loop variable i when
            // enumerated, and ToArray below forces that within the same pass, so each pass selects
            // slices at the current pin position.
            Func<IRegister, IEnumerable<IBitSlice>> selector = null;
            for (int i = 0; i < 8; i++)
            {
                // The default of 64 selects 100K to Ground for every pin.
                var parameter =
                    new VirtualParameter<int>(
                        "I/O Pin Control " + i,
                        "IOCtl" + i,
                        64,
                        validator,
                        Widgets.Default);

                this.InternalParameters.Add(parameter);

                var ctrlRegs =
                    this.controlRegisters.Registers.Where(reg => IOCtrlAddressesOrdered.Contains(reg.Address));
                if (selector == null)
                {
                    selector = reg => reg.Slices.Where(sl => sl.TargetBinding.LowBitPosition == i);
                }

                // For this pin, collects the device parameter behind each slice in the I/O control
                // registers whose target low bit equals the pin index.
                var targets = ctrlRegs.SelectMany(selector)
                                      .Select(sl => sl.SourceBinding.Element as IDeviceParameter)
                                      .ToArray();
                this.InternalParameterBindings.CreateBinding(
                    targets,
                    parameter,
                    new ActionConverter(
                        // Tied back in parameter->register direction.
                        (provider, consumer) =>
                        {
                            // Enforce 1:1 relationship between virtual DP and register address/subaddress to prevent collision
                            int subAddress = int.Parse(provider.DeviceParameters.Select(
                                dp => dp.UniqueId.Replace("virtual-parameter-IOCtl", string.Empty)).First());

                            var value = provider.GetFirst<int>();
                            // For pin 3 with value 12, the loop passes value >> j to SetBit at
                            // position 3 of the register at IOCtrlAddressesOrdered[j]; the shifted
                            // value is odd only at j = 2 and j = 3, which are the registers at 0x8
                            // and 0xA.
                            for (int j = 0; j < IOCtrlAddressesOrdered.Length; j++)
                            {
                                var ctrlReg =
                                    this.controlRegisters.Registers.First(
                                        reg => reg.Address == IOCtrlAddressesOrdered[j]);
                                
                                ctrlReg.Data = ctrlReg.Data.SetBit(subAddress, value >> j);
                            }
                        },
                        (provider, consumer) =>
                        {
                            // Reverse direction: for each j, takes the bound bit field lying in
                            // the register at IOCtrlAddressesOrdered[j] and ORs its Data in at bit
                            // j, so set bits in 0x8 and 0xA give 4 | 8 = 12.
                            var boolVals = provider.DeviceParameters.OfType<IBitField>();
                            var number = 0;
                            for (int j = 0; j < IOCtrlAddressesOrdered.Length; j++)
                            {
                                number |= (int)boolVals.First(bf => bf.GetRegistersWithinElement(true).Any(
                                    reg => reg.Address == IOCtrlAddressesOrdered[j])).Data << j;
                            }

                            consumer.SetFirst(number);
                        }));
            }
        }

        private void CreateAdcBufferBindings()
        {
            this.InternalParameters.Add(this.disableAdcBuffer);

            IDeviceParameter sourceAdcBuffer;
            this.MemoryMap.Parameters.TryGetParameter("ADCBufferEnable", out sourceAdcBuffer);

            this.InternalParameterBindings.CreateBinding(
                sourceAdcBuffer,
                this.disableAdcBuffer,
                new ActionConverter(
                    // Tied back in parameter->register direction.
                    (provider, consumer) =>
                    {
                        // Both directions negate, so ADCBufferEnable true appears as ADC Buffer
                        // Disabled false, and the reverse.
                        consumer.SetFirst(!provider.GetFirst<bool>());
                    },
                    (provider, consumer) =>
                    {
                        consumer.SetFirst(!provider.GetFirst<bool>());
                    }));
        }

        private void CreateDACValues()
        {
            // Eight integer DAC value parameters, each starting at 0 and limited by the validator
            // to 0 through 4095.
            for (int i = 0; i < 8; i++)
            {
                var parameter =
                    new VirtualParameter<int>(
                        string.Format("DAC{0} Value", i),
                        string.Format("DAC{0}Value", i),
                        0,
                        new VirtualRangeValidator<int>(0, 4095));

                this.InternalParameters.Add(parameter);
            }
        }

        /// <summary>
        /// The index in this array is the bit number inside an I/O mode value, so the order follows
        /// mode bits, not addresses.
        /// </summary>
        private static readonly int[] IOCtrlAddressesOrdered = new[] { 0x5, 0x4, 0x8, 0xA, 0xC, 0xD, 0x6 };
    }
}
