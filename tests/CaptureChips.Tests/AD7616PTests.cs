using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips.Data;
using Xunit;

namespace CaptureChips.Tests
{
    public class AD7616PTests
    {
        // With the sequencer on and no auto sequence, ConfigureChannels reads the sequencer stack set by hand into
        // the capture's channel sequence. (PeriodicityCheck warns through the WPF dispatcher: not run here.)
        [Fact]
        public void ConfigureChannelsTakesTheSequencerStackSetByHand()
        {
            var host = CaptureHost.Load("Chip.AD7616P", "AD7616P");
            var chip = (StandardCaptureChip)host.Chip;
            host.Parameter<int>("SSREN0").Data = 1;
            host.Parameter<int>("ASEL0").Data = 1;
            host.Parameter<int>("BSEL0").Data = 3;
            host.Parameter<bool>("SEQEN").Data = true;

            host.Run("@ConfigureChannels");

            Assert.Equal(new[] { "VA1", "VB3" }, chip.ChannelConfiguration.ChannelSequence.Select(c => c.Name));
            Assert.Equal(0x131, (int)host.Read("SEQUENCER_STACK_0"));
        }

        // A channel that the stack takes three times (not a power of two) would give no FFT: refused.
        [Fact]
        public void StackThatTakesAChannelThreeTimesIsRefused()
        {
            var host = CaptureHost.Load("Chip.AD7616P", "AD7616P");
            for (var step = 0; step < 3; step++)
            {
                host.Parameter<int>("ASEL" + step).Data = 1;
                host.Parameter<int>("BSEL" + step).Data = 3;
            }

            host.Parameter<int>("SSREN2").Data = 1;
            host.Parameter<bool>("SEQEN").Data = true;

            var error = Assert.ThrowsAny<Exception>(() => host.Run("@ConfigureChannels"));
            Assert.Contains("power of 2", error.InnerException.Message);
        }
    }
}
