/*
 * Checks that the sub-device sequence navigator shows only items whose visibility parameter is
 * true, in the order the block gives. SequenceChip adds two bool virtual parameters, both false.
 * The block ties ADC and DAC to those parameters, while CLK has no parameter and is shown from the
 * start. Turning the DAC parameter on while ADC stays off puts DAC back ahead of CLK, and the
 * navigator's next text then names DAC.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Evaluation.UI.Device.ViewModels;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    public class SubDeviceSequenceNavigatorViewModelTests
    {
        /// <summary>
        /// A chip with the bool parameters "show-adc" and "show-dac", both false at first.
        /// </summary>
        private sealed class SequenceChip : ChipBase
        {
            /// <summary>
            /// The parameters are added to InternalParameters here; the test finds them through
            /// chip.Parameters under their keys with "virtual-parameter-" in front.
            /// </summary>
            public SequenceChip()
            {
                this.InternalParameters.Add(new VirtualParameter<bool>("Show ADC", "show-adc", false));
                this.InternalParameters.Add(new VirtualParameter<bool>("Show DAC", "show-dac", false));
            }

            /// <summary>
            /// The chip needs no other parameters, wizards or default restore, so these overrides
            /// do nothing.
            /// </summary>
            protected override void InitializeParameters()
            {
            }

            protected override void GenerateWizards()
            {
            }

            protected override void DoRestoreParameterDefaults(Func<IDeviceParameter, bool> filter)
            {
            }
        }

        [Fact]
        public void AnItemShownAgainTakesItsPlaceInTheSequence()
        {
            var chip = new SequenceChip();
            var block = new DiagramDeviceBlock
            {
                SubDeviceSequence = new[]
                {
                    new SubDeviceSequenceItem("ADC", "virtual-parameter-show-adc"),
                    new SubDeviceSequenceItem("DAC", "virtual-parameter-show-dac"),
                    new SubDeviceSequenceItem("CLK", null)
                }
            };
            var navigator = new SubDeviceSequenceNavigatorViewModel(block, chip);
            // With both flags false, the sequence holds only CLK, the item with no parameter.
            Assert.Equal(new[] { "CLK" }, navigator.Sequence.Select(s => s.Label));

            // ADC, before DAC, stays hidden.
            chip.Parameters.FindParameter<bool>("virtual-parameter-show-dac").Data = true;

            Assert.Equal(new[] { "DAC", "CLK" }, navigator.Sequence.Select(s => s.Label));
            // NextText names DAC, the first item of the sequence after the change.
            Assert.Equal("DAC", navigator.NextText);
        }
    }
}
