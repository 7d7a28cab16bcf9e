/*
 * Checks how the AD5592R's per-pin mode selector spreads over the config registers, the inverted
 * ADC-buffer flag, a GPIO read over a simulated SPI device, and the 12-bit range of a DAC value.
 * The GPIO test builds its own host whose controller is an SpiController over GpioSpiDevice, so
 * the frames the chip sends can be inspected.
 */
using System.Numerics;
using Xunit;

namespace Chips.Tests
{
    public class AD5592RTests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD5592R", "AD5592R");

        [Fact]
        public void PinModeSpreadsItsBitsOverTheConfigRegistersOfThePin()
        {
            // "GP Input & Output" (12) on pin 3: the GPIO write (0x8) and read (0xA) configs get bit 3.
            this.host.Parameter<int>("virtual-parameter-IOCtl3").Data = 12;

            // Mode 12 sets bit 3 in both the GPIO write and GPIO read configs and leaves
            // ADC_CONFIG at zero.
            Assert.Equal(new BigInteger(0x08), this.host.Read("GPIO_W_CONFIG"));
            Assert.Equal(new BigInteger(0x08), this.host.Read("GPIO_R_CONFIG"));
            Assert.Equal(BigInteger.Zero, this.host.Read("ADC_CONFIG"));
            Assert.True(this.host.Parameter<bool>("GPIO_R_CONFIG_PIN3").Data);

            // Clearing only pin 3's read bit turns the selector back to mode 4.
            this.host.Parameter<bool>("GPIO_R_CONFIG_PIN3").Data = false;
            Assert.Equal(4, this.host.Parameter<int>("virtual-parameter-IOCtl3").Data);
        }

        [Fact]
        public void AdcBufferDisabledIsTheInverseOfItsEnableBit()
        {
            this.host.Parameter<bool>("virtual-parameter-ADCBuffDisable").Data = false;

            // Disable false sets the enable bit, bit 8, so GEN_CTRL reads 0x100.
            Assert.Equal(new BigInteger(0x100), this.host.Read("GEN_CTRL"));
            this.host.Parameter<bool>("ADCBufferEnable").Data = false;
            Assert.True(this.host.Parameter<bool>("virtual-parameter-ADCBuffDisable").Data);
        }

        [Fact]
        public void ReadGpioTakesTheInputPinsFromTheReadbackOverSpi()
        {
            var host = ChipHost.Load("Chip.AD5592R", "AD5592R", (controller, chips) => new ChipHost.ControllerNode(new SpiController(typeof(GpioSpiDevice))));
            // GpioSpiDevice keeps its input pins and written frames in static state, so the test
            // sets the pins and empties the list before running; 0x05 puts pins 0 and 2 high and
            // pin 1 low.
            GpioSpiDevice.InputPins = 0x05;
            GpioSpiDevice.Written.Clear();

            host.Run("@ReadGPIO");

            Assert.True(host.Parameter<bool>("virtual-parameter-GPInput0Value").Data);
            Assert.False(host.Parameter<bool>("virtual-parameter-GPInput1Value").Data);
            Assert.True(host.Parameter<bool>("virtual-parameter-GPInput2Value").Data);
            // The GPIO read config register (0xA) is written with bit 10 set, address above its 11 data bits.
            Assert.Equal(new byte[] { 0x00, 0x54, 0, 0 }, GpioSpiDevice.Written[GpioSpiDevice.Written.Count - 1]);
        }

        [Fact]
        public void DacValueIsRefusedAboveTwelveBits()
        {
            var dac = this.host.Parameter<int>("virtual-parameter-DAC2Value");

            // 4095 = 2^12 − 1 is accepted, while 4096 is refused and the value stays at 4095.
            Assert.True(dac.TrySetData(4095, out _));
            Assert.False(dac.TrySetData(4096, out var result));
            Assert.True(result.IsError);
            Assert.Equal(4095, dac.Data);
        }
    }
}
