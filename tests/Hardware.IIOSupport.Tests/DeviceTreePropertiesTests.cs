using System.Globalization;
using System.Reflection;
using DortaTor.Csa.UI.Converters;
using Hardware.IIOSupport.Linux;
using Hardware.IIOSupport.Protocol;
using Xunit;

namespace Hardware.IIOSupport.Tests
{
    public class DeviceTreePropertiesTests
    {
        // The handlers run their commands over SSH on the board's fixed /root/eval/bin scripts, which the loopback sshd
        // does not have; so the value is taken as the read handler stores it and the write handler's command is built
        // from it, without the SSH session.
        [Fact]
        public void HexProperty_ReadFromTheBoardAsDecimal_IsStoredAsHex_AndWrittenBackAsTheSameNumber()
        {
            var culture = CultureInfo.CurrentCulture;
            var property = new DeviceTreeProperty("/fpga-evb", "led3-duty-pct", "LED 3 ON Duty cycle");

            // As ReadDeviceTreePropertiesHandler stores the script's decimal output for a Hex property.
            property.Data = new HexConverter().ConvertBack("255", typeof(string), null, culture).ToString();
            Assert.Equal("0xFF", property.Data);

            var getCommand = typeof(WriteDeviceTreePropertiesHandler).GetMethod("GetCommand", BindingFlags.Instance | BindingFlags.NonPublic);
            var command = (string)getCommand.Invoke(new WriteDeviceTreePropertiesHandler(), new object[] { property });
            Assert.EndsWith("/set_dt_property.sh -t x '/fpga-evb' 'led3-duty-pct' '255'", command);
        }
    }
}
