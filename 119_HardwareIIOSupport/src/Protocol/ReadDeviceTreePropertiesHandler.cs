/*
 * Reads device tree properties over SSH by running the get-property script once for each entry,
 * with the node and property names shell-quoted. Each reply is converted by the entry's property
 * type and written into that entry's Data. The list is updated in place, so the caller reads the
 * results from the same objects it passed in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DortaTor.Csa;
using DortaTor.Csa.UI.Converters;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Logging;
using Hardware.IIOSupport.Linux;
using static Hardware.IIOSupport.Linux.EmbeddedPaths;

namespace Hardware.IIOSupport.Protocol
{
    [ContextName("ReadDeviceTreePropertiesHandler")]
    public class ReadDeviceTreePropertiesHandler : IIOHandlerBase
    {
        private HexConverter converter = new HexConverter();

        [TransactionProperties]
        public List<DeviceTreeProperty> DeviceTreeProperties { get; set; }

        protected override void DoProtocolOperation()
        {
            // SSHClient is null unless the controller is network-attached and has an SSH provider.
            this.SSHClient.AssertNotNull("SSHClient", "SSH required to Read Devicetree properties");

            this.DeviceTreeProperties.ForEach(p =>
            {
                string command = $"{ScriptPaths.GetDtProperty}  {QuoteShellArgument(p.NodeName)} {QuoteShellArgument(p.Name)}";
                string value = LinuxHelpers.WriteRead(this.SSHClient, command);
                switch (p.PropertyType)
                {
                    case DtPropertyTypes.String:
                        p.Data = value; 
                        break;
                    case DtPropertyTypes.Decimal:
                        // Decimal and Boolean replies must parse as int; for example, 42 stays 42,
                        // and 1 becomes true while any other number becomes false. Non-numeric
                        // text throws and stops the remaining entries.
                        p.Data = int.Parse(value).ToString();
                        break;
                    case DtPropertyTypes.Hex:
                        // Hex replies go through the HexConverter in reverse, and the converted
                        // object is stored as text.
                        p.Data = converter.ConvertBack(value, typeof(string), null, CultureInfo.CurrentCulture).ToString();
                        break;
                    case DtPropertyTypes.Boolean:
                        p.Data = int.Parse(value) == 1 ? "true" : "false";
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
