/*
 * Advances a frequency sweep by one step each time it runs; StartStopSweep makes this happen
 * repeatedly by polling it. It reads the sweep parameters, sets VCOfreq to the next frequency,
 * runs ApplySettings, and runs VCOCalRead when AutoReadback is 1. It then stores the new frequency
 * in SweepCurrFreq, so the next poll continues from there. Reaching VCOstopfreq runs
 * StartStopSweep.
 */
using System;

using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;

namespace Chip.ADF4371.Sequences
{
    [ContextName("SweepStep")]
    public class FrequencySweepStep : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {

            ADF4371Chip owner = this.Context as ADF4371Chip;
            WriteBitfieldTransaction WriteBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            WriteBitfield.Context = owner;

            var VCOfreq = (IDeviceParameter<decimal>)owner.Parameters.FindParameter("VCOfreq", true);
            var autoread = (IDeviceParameter<decimal>)owner.Parameters.FindParameter("AutoReadback", true);

            var freq = VCOfreq.Data;
            decimal autoread_d = autoread.Data;

            var start_freq_param = owner.Parameters.FindParameter("VCOstartfreq", true);
            var stop_freq_param = owner.Parameters.FindParameter("VCOstopfreq", true);
            var time_delay = owner.Parameters.FindParameter("SweepTimeDelay", true);
            var current_freq = (IDeviceParameter<decimal>)owner.Parameters.FindParameter("SweepCurrFreq", true);
            var spacing = owner.Parameters.FindParameter("SweepFreqSpacing", true);

            object start_freq = start_freq_param.Data;
            object stop_freq = stop_freq_param.Data;
            object delay = time_delay.Data;
            // This is read before SweepCurrFreq is reset to the start value below, so curr_freq
            // holds the frequency the previous step stored.
            var curr_freq = current_freq.Data;
            object freq_spacing = spacing.Data;

            decimal start_freq_d = (decimal)start_freq;
            decimal stop_freq_d = (decimal)stop_freq;
            decimal spacing_d = (decimal)freq_spacing;

            // All three sequences are resolved first, so a missing one throws before any parameter
            // is changed.
            if (!owner.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out DeviceSequenceTransaction seq))
            {
                throw new InvalidOperationException("Could not resolve Apply Settings!");
            }

            if (!owner.Sequences.TryGetSequence("VCOCalRead", out DeviceSequenceTransaction cal_seq))
            {
                throw new InvalidOperationException("Could not resolve VCOCalRead!");
            }

            if (!owner.Sequences.TryGetSequence("StartStopSweep", out DeviceSequenceTransaction ss_sweep))
            {
                throw new InvalidOperationException("Could not resolve StopSweep!");
            }
            decimal incremented = start_freq_d;
            VCOfreq.Data = incremented;
            current_freq.Data = incremented;

            // The unboxing cast requires SweepTimeDelay to hold an int, and Thread.Sleep treats it
            // as milliseconds.
            System.Threading.Thread.Sleep((int)delay);

            // This is true on the first poll after StartStopSweep has set SweepCurrFreq to the
            // start frequency, so the start frequency itself is applied before the regular step
            // below adds the first spacing.
            if (curr_freq == start_freq_d)
            {
                VCOfreq.Data = start_freq_d;


                TransactionManager.ExecuteTransaction(seq);
                seq.TryThrow();

                if (autoread_d == 1)
                {
                    System.Threading.Thread.Sleep(400);
                    TransactionManager.ExecuteTransaction(cal_seq);
                    cal_seq.TryThrow();
                }

                System.Threading.Thread.Sleep((int)delay);
                incremented = start_freq_d += spacing_d;
            }

            // Example with start 100, spacing 10 and stop 120: the first poll applies 100, then
            // 110, and stores 110. The next poll reads 110, applies 120, runs StartStopSweep and
            // stores 120. A stored 0, or a value at or above the stop, skips the step and leaves
            // both parameters at the start value.
            if (curr_freq < stop_freq_d && curr_freq != 0)
            {
                incremented = curr_freq += spacing_d;
                VCOfreq.Data = incremented;

                TransactionManager.ExecuteTransaction(seq);
                seq.TryThrow();

                if (autoread_d == 1)
                {
                    System.Threading.Thread.Sleep(400);
                    TransactionManager.ExecuteTransaction(cal_seq);
                    cal_seq.TryThrow();
                }

                // While this sequence is polling, StartStopSweep stops it. SweepCurrFreq is still
                // written afterwards with the final frequency.
                if (incremented >= stop_freq_d)
                {
                    TransactionManager.ExecuteTransaction(ss_sweep);
                    ss_sweep.TryThrow();
                }
                current_freq.Data = incremented;
                System.Threading.Thread.Sleep((int)delay);
            }

        }
    }
}
