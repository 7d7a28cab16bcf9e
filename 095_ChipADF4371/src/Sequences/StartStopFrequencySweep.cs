/*
 * Starts or stops polling of the SweepStep sequence, acting as a toggle. Before toggling, it
 * resets SweepCurrFreq and VCOfreq to VCOstartfreq, so a newly started sweep enters SweepStep's
 * start-frequency branch on its first poll.
 */
using System;

using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;

using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Control;

namespace Chip.ADF4371.Sequences
{
    [ContextName("StartStopSweep")]
    public class StartStopFrequencySweep : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            ChipBase owner = this.Context as ADF4371Chip;

            var VCOfreq = (IDeviceParameter<decimal>)owner.Parameters.FindParameter("VCOfreq", true);
            var current_freq = (IDeviceParameter<decimal>)owner.Parameters.FindParameter("SweepCurrFreq", true);
            var start_freq_param = owner.Parameters.FindParameter("VCOstartfreq", true);

            var freq = VCOfreq.Data;
            var curr_freq = current_freq.Data;
            object start_freq = start_freq_param.Data;
            decimal freq_d = (decimal)start_freq;

            // The reset also runs when stopping, so after a stop both parameters read the start
            // frequency rather than the last swept one.
            current_freq.Data = freq_d;
            VCOfreq.Data = freq_d;

            if (!owner.Sequences.TryGetSequence("SweepStep", out DeviceSequenceTransaction ss_step))
            {
                throw new InvalidOperationException("Could not resolve Sweep Step!");
            }

            // If SweepStep is already polling, this call only stops it and returns; otherwise
            // polling starts.
            if (PollableTransactionExtensions.IsPolling(ss_step))
            {
                PollableTransactionExtensions.StopPolling(ss_step);
                return;
            }

            PollableTransactionExtensions.StartPolling(ss_step);
            
        }
    }
}
