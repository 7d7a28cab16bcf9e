/*
 * Reports the eval board on a device's FMC connector as strings of the form
 * device\UnitN\connector\partNumber, such as "ADS9-V2\Unit0\P1\" followed by the part number.
 * Ads9SeriesDevice builds it for its unit control plugin. Any exception while reading board infos
 * is swallowed, and the result holds only the strings built before it.
 */
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DortaTor.IXNEBEX.Hardware.ADS9
{
    // There can be only one instance of attached eval board on the FMC connector so we just
    // ask for the info on that connector.
    public class FmcAttachedEvalBoardFinder : IAttachedEvalBoardFinder
    {
        /// <summary>
        /// The device is read only when AttachedEvalBoards is queried.
        /// </summary>
        private IControllerDevice device;
        
        public FmcAttachedEvalBoardFinder(IControllerDevice device)
        {
            this.device = device;
        }

        public string[] AttachedEvalBoards
        {
            get
            {
                var eval_board_connections = new List<string>();

                // A failure inside the loop keeps the strings already added.
                try
                {
                    foreach (var item in device.EvalBoardInfos)
                    {
                        eval_board_connections.Add(
                            AssembleConnectionString(device.FriendlyName, device.DeviceIndex, item.Key, item.Value.PartNumber));
                    }
                }
                catch { }

                return eval_board_connections.ToArray();
            }
        }

        /// <summary>
        /// Parts are joined with single backslashes, e.g. ("ADS9-V1", 2, "P1", part) gives
        /// "ADS9-V1\Unit2\P1\" plus the part.
        /// </summary>
        private string AssembleConnectionString(string device, int unit, string connector, string productName)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(device).Append("\\")
                .Append("Unit" + unit.ToString()).Append("\\")
                .Append(connector).Append("\\")
                .Append(productName);

            return sb.ToString();
        }
    }
}
