/*
 * Empties the VCO calibration readback CSV found under the plug-in directory, leaving only its
 * four-column header, then reloads the device's first CSV parameter from that file. DoInvoke
 * clears the file and calls SendToTableDataFromFile last, once the file is closed. That method
 * repeats the same recursive search and reads the text back.
 */
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Microsoft.VisualBasic.FileIO;

namespace Chip.ADF4371.Sequences
{
    [ContextName("ClearTable")]
    public class ClearVCOTable : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            // Takes the first CsvParameter of the device and syncs it before the file is touched.
            var table = ((IDevice)Context).Parameters.OfType<CsvParameter>().FirstOrDefault();
            table.Sync();
            // The plug-in directory is searched recursively and the first match is used. With no
            // match the path is null and there is no file to clear.
            var tableFile = new DirectoryInfo(Context.GetPluginDir()).GetFiles("VCOCalibrationBypassReadbackData.csv", System.IO.SearchOption.AllDirectories).Select(f => f.FullName).FirstOrDefault();

            if (tableFile != null)
            {
            //clear table
            FileStream clearFile = File.Open(tableFile, FileMode.Open);
            // Setting the length to zero removes every old row before the header is written again.
            clearFile.SetLength(0);
            clearFile.Close();
            // The writer opens in append mode, which on the now empty file puts the header at the
            // start. No newline follows the header.
            using (StreamWriter output = new StreamWriter(tableFile, true))
            {
                output.Write("\"VCO Frequency\",\"VCO Core\",\"VCO Band\",\"VCO Bias\"");
            }
            }
            //update table
            table.Data = SendToTableDataFromFile();

        }

        private string SendToTableDataFromFile()
        {
            var tableFile = new DirectoryInfo(Context.GetPluginDir()).GetFiles("VCOCalibrationBypassReadbackData.csv", System.IO.SearchOption.AllDirectories).Select(f => f.FullName).FirstOrDefault();
            if (tableFile != null)
            {
                using (var csvParser = new TextFieldParser(tableFile))
                {
                    csvParser.SetDelimiters(new string[] { "," });
                    csvParser.TextFieldType = FieldType.Delimited;
                    // ReadToEnd returns the rest of the file as one string, so the delimiter
                    // settings do not split it here.
                    return csvParser.ReadToEnd();
                }
            }
            return string.Empty;

        }
    }

}
