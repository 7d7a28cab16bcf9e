/*
 * Records one VCO calibration readback and logs it to a CSV file. It writes 1 to VCO_FSM_READBACK
 * and reads register 111 for the selected VCO band. It reads register 110 once after writing 1 and
 * once after writing 3, and logs the two results as separate columns. The current VCOfreq and
 * these three readbacks go as one quoted row appended to VCOCalibrationBypassReadbackData.csv
 * under the plugin directory. SendToTableDataFromFile then reads the whole file back into the
 * device's first CSV parameter, so that parameter holds every row logged so far.
 */
using System;
using System.Linq;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;

using DortaTor.Csa.Evaluation.Chips;
using System.IO;
using System.Numerics;

namespace Chip.ADF4371.Sequences
{
    [ContextName("VCOCalRead")]
    public class VCOCalReadData : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            ADF4371Chip chip = this.Context as ADF4371Chip;

            // Get parameter

            ReadRegisterTransaction RdTransaction = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            WriteBitfieldTransaction WrTransaction = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            ReadBitfieldTransaction RdBFTransaction = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();

            RdTransaction.Context = chip;
            RdBFTransaction.Context = chip;
            WrTransaction.Context = chip;

            DeviceSequenceTransaction applySettingsTransaction;

            // If the chip has no Apply Settings sequence, the run stops here with
            // InvalidOperationException, before any register is written or read.
            if (chip.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out applySettingsTransaction) == false)
            {
                throw new InvalidOperationException("Could not resolve Apply Settings!");
            }



            IDeviceParameter<BigInteger> Apply_VCOfreqDataReadback = (IDeviceParameter<BigInteger>)chip.Parameters.FindParameter("VCO_DATA_READBACK", true);
            IDeviceParameter<decimal> Apply_VCOfreq = (IDeviceParameter<decimal>)chip.Parameters.FindParameter("VCOfreq", true);

            // If the device has no CsvParameter, FirstOrDefault gives null and the Sync call below
            // throws NullReferenceException.
            CsvParameter ADF4371_VCOCalibrationBypassUpdateLog = (from p in ((IDevice)this.Context).Parameters.OfType<CsvParameter>() select p).FirstOrDefault();

            ADF4371_VCOCalibrationBypassUpdateLog.Sync();


            decimal VCOfreqdata = Apply_VCOfreq.Data;

            //control freeze adc data
            {
                // The transaction keeps this bitfield name and value, so the second block below
                // repeats the same write of 1.
                WrTransaction.BitfieldName = "VCO_FSM_READBACK";
                WrTransaction.Data = 1;
                TransactionManager.ExecuteTransaction(WrTransaction);


                RdTransaction.Address = 111;
                TransactionManager.ExecuteTransaction(RdTransaction);

            }


            // Register 111 is read as a one-hot value: 1, 2, 4 and 8 become the band strings "1"
            // to "4", and any other value, such as 0 or 3, leaves "0". For example, a readback of
            // 4 gives "3".
            decimal VCOfreqdataReadback = (decimal)RdTransaction.Result;

            string ADFVCObandreadback = "0";
            {
                if (VCOfreqdataReadback == 1)
                {
                    ADFVCObandreadback = "1";
                }
                else if (VCOfreqdataReadback == 2)
                {
                    ADFVCObandreadback = "2";
                }
                else if (VCOfreqdataReadback == 4)
                {
                    ADFVCObandreadback = "3";
                }
                else if (VCOfreqdataReadback == 8)
                {
                    ADFVCObandreadback = "4";
                }
            }


            //control freeze voltage data
            {
                // Runs the unchanged write again, still VCO_FSM_READBACK = 1, before reading
                // register 110 for the third column.
                TransactionManager.ExecuteTransaction(WrTransaction);

                RdTransaction.Address = 110;
                TransactionManager.ExecuteTransaction(RdTransaction);


            }

            BigInteger VCOVoltreadback = RdTransaction.Result;

            {

                // Writing 3 instead of 1 before reading register 110 again gives the value logged
                // in the fourth column.
                WrTransaction.BitfieldName = "VCO_FSM_READBACK";
                WrTransaction.Data = 3;
                TransactionManager.ExecuteTransaction(WrTransaction);


                RdTransaction.Address = 110;
                TransactionManager.ExecuteTransaction(RdTransaction);

            }

            
            BigInteger VCOvBiasreadback = RdTransaction.Result;

  
            string strTableFileData;

            // Searches the plugin directory and all its subdirectories and takes the first match.
            // When no file is found, no row is written, but the CSV parameter is still refreshed
            // below.
            strTableFileData = (from f in new DirectoryInfo(this.Context.GetPluginDir()).GetFiles("VCOCalibrationBypassReadbackData.csv", SearchOption.AllDirectories) select f.FullName).FirstOrDefault();


            if (strTableFileData != null)
            {
            StreamWriter sw = new StreamWriter(strTableFileData, true);

            // The newline goes before the row, so each new row starts on its own line and the file
            // never ends with a trailing newline.
            sw.Write(Environment.NewLine);

            sw.Write("\"" + VCOfreqdata.ToString() + "\"");
            sw.Write(",");

            sw.Write("\"" + ADFVCObandreadback + "\"");

            sw.Write(",");
            // Each field is wrapped in double quotes and separated by commas, and the BigInteger
            // readbacks are converted to decimal for printing.
            sw.Write("\"" + ((decimal)VCOVoltreadback).ToString() + "\"");

            sw.Write(",");
            sw.Write("\"" + ((decimal)VCOvBiasreadback).ToString() + "\"");
            sw.Close();
            }

            // Gets the full file text, or an empty string when the file is missing.
            ADF4371_VCOCalibrationBypassUpdateLog.Data = SendToTableDataFromFile();

        }
        /// <summary>
        /// Finds the CSV file by the same recursive search as DoInvoke and returns its entire text.
        /// ReadToEnd returns the rest of the stream as one string, so the delimiter settings do not
        /// split it into fields.
        /// </summary>
        private string SendToTableDataFromFile()
        {
            String fileNameSrc = (from f in new DirectoryInfo(this.Context.GetPluginDir()).GetFiles("VCOCalibrationBypassReadbackData.csv", SearchOption.AllDirectories) select f.FullName).FirstOrDefault();

            string tableFileData;

            if (fileNameSrc != null)
            {
                using (Microsoft.VisualBasic.FileIO.TextFieldParser tfp = new Microsoft.VisualBasic.FileIO.TextFieldParser(fileNameSrc))
                {
                    tfp.SetDelimiters(",");
                    tfp.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;

                    tableFileData = tfp.ReadToEnd();
                }
            }
            else
                return string.Empty;
             
            return tableFileData;            
                     

        }
    }


}
