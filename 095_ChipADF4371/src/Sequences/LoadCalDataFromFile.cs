using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.MemoryMap;

using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.IO;

namespace Chip.ADF4371.Sequences
{
    /// <summary>
    /// Reads calibration values from a .txt, .dat or .csv file named by the first string parameter
    /// whose id ends in file_path.
    /// </summary>
    [ContextName("LoadCalFile")]
    public class LoadCalDataFromFile : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            //anything that has a register map will do
            IRegisterMap regmap = (this.Context as IMemoryMapDevice).MemoryMap.RegisterMaps.First();
            //obtain the one parameter that has file_path at the end of the ending
            string path = (this.Context as IDevice).Parameters.OfType<IDeviceParameter<string>>().Where(item => item.UniqueId.EndsWith("file_path")).First().Data;

            //if it ends in txt then we can use iostream
            if (path.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase) ||
                path.EndsWith(".dat", StringComparison.InvariantCultureIgnoreCase) ||
                path.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase))
            {
                // Any other extension skips the file and returns without reading.
                using (System.IO.StreamReader stream = new StreamReader(path))
                {
                    while (!stream.EndOfStream)
                    {
                        string line = stream.ReadLine();
                        //Delimit by spaces or commas
                        //Each data point should be on a seperate new line, or the line itself should be delimited by , or space
                        //Delimiting by new line is most preferred here
                        string[] values = line.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

                        // ushort.Parse throws on a token that is not an unsigned 16-bit number,
                        // which stops the whole load; a blank line yields an empty array.
                        ushort[] data = values.Select((string str) => { return ushort.Parse(str); }).ToArray();
                    }
                }
            }

            return;
        }
    }
}
