/*
 * Checks that adding rows to the Servers table of the Ethernet server configuration fills in port
 * values not used yet.
 */
using System.Linq;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Settings;
using Xunit;

namespace DortaTor.Csa.Hardware.Tests
{
    public class EthernetServerConfigurationTests
    {
        [Fact]
        public void AddedServerRowsGetAPortNotYetUsed()
        {
            var config = new EthernetServerConfiguration(Enumerable.Empty<IPlatformValidatorProvider>());
            var servers = config.Settings.Items.GetSetting("Servers");
            servers.Items.Single().Items.GetSetting("Port").Value = "999";
            var view = servers.CreateViewModel();

            // Starting from a single row with port 999, the two new rows get 1000 and 1001, each
            // one above the previous row.
            view.AddRowCommand.Execute(null);
            view.AddRowCommand.Execute(null);

            var ports = servers.Items.Select(s => s.Items.GetSetting("Port").Value).ToList();
            Assert.Equal(new[] { "999", "1000", "1001" }, ports);
        }
    }
}
