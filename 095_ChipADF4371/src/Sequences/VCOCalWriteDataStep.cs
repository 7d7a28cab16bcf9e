/*
 * Applies one row of the calibration sort table per call, using CalCurrIt as a cursor that the
 * full-sweep sequence also reads and writes. It reads the row at the stored index and writes its
 * VCOfreq, VCO selection, band and bias code into the chip parameters. It then moves CalCurrIt to
 * the next row and runs Apply Settings. Calling it repeatedly steps through the table and wraps to
 * the first row after the last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;

using System.IO;

using Microsoft.VisualBasic.FileIO;
using System.Threading;
using System.Numerics;

using DortaTor.Csa.Evaluation.Chips;


namespace Chip.ADF4371.Sequences
{
    [ContextName("VCOCalWriteStep")]
    public class VCOCalWriteDataStep : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
    
            ADF4371Chip chip = this.Context as ADF4371Chip;


            // Get parameters

            WriteBitfieldTransaction WrTransaction = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>(); 
            WrTransaction.Context = chip;

            DeviceSequenceTransaction applySettingsTransaction;

            // A missing Apply Settings sequence stops the step with InvalidOperationException
            // before CalCurrIt is changed.
            if (chip.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out applySettingsTransaction) == false)
            {
                throw new InvalidOperationException("Could not resolve Apply Settings!");
            }

            IDeviceParameter<decimal> Apply_VCOfreqData = (IDeviceParameter<decimal>)chip.Parameters.FindParameter("VCOfreq", false);
            decimal VCOfreqData = Apply_VCOfreqData.Data;



            IDeviceParameter<int> CalCurrIt = (IDeviceParameter<int>)chip.Parameters.FindParameter("CalCurrIt", false);
            int CalIt = CalCurrIt.Data;


            IDeviceParameter<BigInteger> ReadbackData = (IDeviceParameter<BigInteger>)chip.Parameters.FindParameter("VCO_DATA_READBACK", false);
            IDeviceParameter<int> SI_VCO_SEL = (IDeviceParameter<int>)chip.Parameters.FindParameter("SI_VCO_SEL", false);
            IDeviceParameter<byte> SI_BAND_SEL = (IDeviceParameter<byte>)chip.Parameters.FindParameter("SI_BAND_SEL", false);
            IDeviceParameter<byte> SI_VCO_BIAS_CODE = (IDeviceParameter<byte>)chip.Parameters.FindParameter("SI_VCO_BIAS_CODE", false);



                      
            // Reads the same first CsvParameter table and the same four columns as the full sweep.
            // The row count again comes from column 0 only.
            CsvTable Sortcsv_Parameters = (from p in chip.Parameters.OfType<CsvParameter>() select p).FirstOrDefault().GetCsvTable();


            IEnumerable<decimal> Apply_VCOfreqData_list = Sortcsv_Parameters.GetColumnDataByNumber<decimal>(0);
            IEnumerable<int> SI_VCO_SEL_list = Sortcsv_Parameters.GetColumnDataByNumber<int>(1);
            IEnumerable<int> SI_BAND_SEL_list = Sortcsv_Parameters.GetColumnDataByNumber<int>(2);
            IEnumerable<int> SI_VCO_BIAS_CODE_list = Sortcsv_Parameters.GetColumnDataByNumber<int>(3);


           


            List<decimal> Apply_VCOfreqData_try_list = Apply_VCOfreqData_list.ToList();
            List<int> SI_VCO_SEL_try_list = SI_VCO_SEL_list.ToList();
            List<int> SI_BAND_SEL_try_list = SI_BAND_SEL_list.ToList();
            List<int> SI_VCO_BIAS_CODE_try_list = SI_VCO_BIAS_CODE_list.ToList();

            // The cursor is reset before the range check, so an index at or past the end leaves it
            // at 0 and applies nothing. For example, with 3 rows, index 2 applies row 2 and stores
            // 3; the next call stores 0 and applies nothing; the call after that applies row 0.
            CalCurrIt.Data = 0;

            int count = Apply_VCOfreqData_try_list.Count; 
            if (CalIt < count)
            {
                Apply_VCOfreqData.Data = Apply_VCOfreqData_try_list[CalIt];

                // Uses the same index-to-one-hot mapping as the full sweep: 1 to 4 become 0x01,
                // 0x02, 0x04 and 0x08, 0 stays 0, and other values keep the previous selection.
                if (SI_VCO_SEL_try_list[CalIt] == 0)
                {
                    SI_VCO_SEL.Data = 0;
                }
                else if (SI_VCO_SEL_try_list[CalIt] == 1)
                {
                    SI_VCO_SEL.Data = 0x01;
                }
                else if (SI_VCO_SEL_try_list[CalIt] == 2)
                {
                    SI_VCO_SEL.Data = 0x02;
                }
                else if (SI_VCO_SEL_try_list[CalIt] == 3)
                {
                    SI_VCO_SEL.Data = 0x04;
                }
                else if (SI_VCO_SEL_try_list[CalIt] == 4)
                {
                    SI_VCO_SEL.Data = 0x08;
                }

                SI_BAND_SEL.Data = (byte)SI_BAND_SEL_try_list[CalIt];
                SI_VCO_BIAS_CODE.Data = (byte)SI_VCO_BIAS_CODE_try_list[CalIt];


                // The cursor moves on before Apply Settings runs, so if TryThrow raises an error,
                // the next call goes to the following row instead of retrying this one.
                CalCurrIt.Data = CalIt + 1;

                Thread.Sleep(1);


                TransactionManager.ExecuteTransaction(applySettingsTransaction);

                applySettingsTransaction.TryThrow();
                }      
            


        }



    }


}
