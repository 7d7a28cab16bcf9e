/*
 * Runs the calibration sort table in one call. It reads four columns from the device's first CSV
 * parameter: VCOfreq, a VCO selection index, SI_BAND_SEL and SI_VCO_BIAS_CODE. For each row from
 * the index stored in CalCurrIt to the last, it writes those values into the chip parameters and
 * runs the Apply Settings sequence. After each row it waits SweepTimeDelay milliseconds and
 * advances CalCurrIt. An Apply Settings failure is rethrown by TryThrow and ends the loop at that
 * row.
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
    [ContextName("VCOCalSortWrite")]
    public class VCOCalSortDataWriteAll : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
   
           
            ADF4371Chip chip = this.Context as ADF4371Chip;


            // Get parameters
          
            WriteBitfieldTransaction WrTransaction = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>(); 
            WrTransaction.Context = chip;

            DeviceSequenceTransaction applySettingsTransaction;

            // Apply Settings must resolve before anything else, because every row reaches the chip
            // only by running it.
            if (chip.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out applySettingsTransaction) == false)
            {
                throw new InvalidOperationException("Could not resolve Apply Settings!");
            }


            IDeviceParameter<decimal> Apply_VCOfreqData = (IDeviceParameter<decimal>)chip.Parameters.FindParameter("VCOfreq", false);
            IDeviceParameter PARAM_CYCLETIME = chip.Parameters.FindParameter("SweepTimeDelay", false);
            decimal VCOfreqData = Apply_VCOfreqData.Data;
            // Used as the Thread.Sleep delay in milliseconds after each row is applied.
            int CycleTime = (int)PARAM_CYCLETIME.Data;

            IDeviceParameter<int> CalCurrIt = (IDeviceParameter<int>)chip.Parameters.FindParameter("CalCurrIt", false);
            int CalIt = CalCurrIt.Data;

            // A device with no CsvParameter makes FirstOrDefault return null, and the GetCsvTable
            // call then throws NullReferenceException.
            CsvTable Sortcsv_Parameters = (from p in chip.Parameters.OfType<CsvParameter>() select p).FirstOrDefault().GetCsvTable();

            IDeviceParameter<BigInteger> ReadbackData = (IDeviceParameter<BigInteger>)chip.Parameters.FindParameter("VCO_DATA_READBACK", false);
            IDeviceParameter<int> SI_VCO_SEL = (IDeviceParameter<int>)chip.Parameters.FindParameter("SI_VCO_SEL", false);
            IDeviceParameter<byte> SI_BAND_SEL = (IDeviceParameter<byte>)chip.Parameters.FindParameter("SI_BAND_SEL", false);
            IDeviceParameter<byte> SI_VCO_BIAS_CODE = (IDeviceParameter<byte>)chip.Parameters.FindParameter("SI_VCO_BIAS_CODE", false);


            IEnumerable<decimal> Apply_VCOfreqData_list = Sortcsv_Parameters.GetColumnDataByNumber<decimal>(0);
            IEnumerable<int> SI_VCO_SEL_list = Sortcsv_Parameters.GetColumnDataByNumber<int>(1);
            IEnumerable<int> SI_BAND_SEL_list = Sortcsv_Parameters.GetColumnDataByNumber<int>(2);
            IEnumerable<int> SI_VCO_BIAS_CODE_list = Sortcsv_Parameters.GetColumnDataByNumber<int>(3);


           


            // The columns are copied into lists so that each row can be indexed by CalIt.
            List<decimal> Apply_VCOfreqData_try_list = Apply_VCOfreqData_list.ToList();
            List<int> SI_VCO_SEL_try_list = SI_VCO_SEL_list.ToList();
            List<int> SI_BAND_SEL_try_list = SI_BAND_SEL_list.ToList();
            List<int> SI_VCO_BIAS_CODE_try_list = SI_VCO_BIAS_CODE_list.ToList();


            // The row count comes from column 0 alone, so the other columns need at least as many
            // entries, or indexing them throws ArgumentOutOfRangeException.
            int count = Apply_VCOfreqData_try_list.Count;

            // The counter is set to the start index before the loop and then increments alongside
            // CalIt, so it always holds the next row to apply; past the last row it goes back to
            // 0, so the next run (the next poll) starts again from the first row.
            CalCurrIt.Data = CalIt < count ? CalIt : 0;//VCfreqcal 1 step start current

            while (CalIt < count)
            {
                Apply_VCOfreqData.Data = Apply_VCOfreqData_try_list[CalIt];

                // Column 1 holds a VCO index that becomes a one-hot value: 0 stays 0, and n from 1
                // to 4 becomes 1 << (n - 1), so for example 3 gives 0x04. Any other index leaves
                // SI_VCO_SEL as it was, so the previous row's selection is applied again.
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


                TransactionManager.ExecuteTransaction(applySettingsTransaction);

                // TryThrow rethrows any error from Apply Settings and stops the sweep with
                // CalCurrIt still holding this row's index, because the increment below has not
                // run yet.
                applySettingsTransaction.TryThrow();

                Thread.Sleep(CycleTime);

                CalIt = CalIt + 1;

                CalCurrIt.Data = CalCurrIt.Data + 1;


            }//while 

         

        }

    }


}
