/*
 * Writes device tree properties over SSH, running the set-property script once for each entry with
 * arguments built by GetCommand and shell-quoted. The script's reply is read but not used, so only
 * an exception from the SSH helper stops the loop.
 */
using Hardware.IIOSupport.Linux;
using static Hardware.IIOSupport.Linux.EmbeddedPaths;
using DortaTor.Csa;
using DortaTor.Csa.UI.Converters;
using DortaTor.Csa.Transactions;
using System.Collections.Generic;
using System.Globalization;
using DortaTor.Csa.Logging;
using System;

namespace Hardware.IIOSupport.Protocol
{
    [ContextName("WriteDeviceTreePropertiesHandler")]
    public class WriteDeviceTreePropertiesHandler : IIOHandlerBase
    {
        private HexConverter converter = new HexConverter();
        [TransactionProperties]
        public IEnumerable<DeviceTreeProperty> DeviceTreeProperties { get; set; }

        protected override void DoProtocolOperation()
        {
            // SSHClient is null unless the controller is network-attached and has an SSH provider.
            this.SSHClient.AssertNotNull("SSHClient", "SSH required to Read Devicetree properties");

            this.DeviceTreeProperties.ForEach(p =>
            {
                var command = this.GetCommand(p);
                var value = LinuxHelpers.WriteRead(this.SSHClient, command);
            });
        }

        private string GetCommand(DeviceTreeProperty property)
        {
            // Boolean properties carry no value: Data equal to exactly false sends -r with only
            // the node and name, while any other Data, including False, sends the plain form.
            if (property.PropertyType == DtPropertyTypes.Boolean)
            {
                if (property.Data.EqualsOrdinal("false"))
                {
                    return $"{ScriptPaths.SetDtProperty} -r {QuoteShellArgument(property.NodeName)} {QuoteShellArgument(property.Name)}";
                }
                else
                {
                    return $"{ScriptPaths.SetDtProperty} {QuoteShellArgument(property.NodeName)} {QuoteShellArgument(property.Name)}";
                }
            }

            string value = property.Data;
            // Types other than Hex, String and Decimal fall through with type x and the raw Data.
            string type = "x";
            switch (property.PropertyType)
            {
                case DtPropertyTypes.Hex:
                    type = "x";
                    // Hex data goes through the HexConverter forward, the opposite direction from
                    // what the read handler applies to replies.
                    value = this.converter.Convert(property.Data, null, null, CultureInfo.CurrentCulture).ToString();
                    break;
                case DtPropertyTypes.String:
                    type = "s";
                    break;
                case DtPropertyTypes.Decimal:
                    type = "i"; 
                    break;
            }

            // For example, a Decimal property named reg on node /soc/a with Data 5 gives the
            // script followed by -t i '/soc/a' 'reg' '5'.
            return $"{ScriptPaths.SetDtProperty} -t {type} {QuoteShellArgument(property.NodeName)} {QuoteShellArgument(property.Name)} {QuoteShellArgument(value)}";
        }
    }
}
