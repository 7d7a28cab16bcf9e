using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System.Linq;

namespace ADC.Helpers;

public static class FpgaMethods
{
    /// <summary>
    /// Finds the GenFpga from from the ad9695 device
    /// </summary>
    /// <param name="device">instance of AD9695 ChipBase</param>
    /// <param name="sequenceId"></param>
    public static void RunFpgaSequence(this ChipBase device, DeviceSequenceId sequenceId)
    {
        // When the subsystem, board, FPGA or sequence is missing, this returns without doing
        // anything or signalling.
        var evalSub = device.FirstParentOfType<EvalSubsystem>();
        if (evalSub != null)
        {
            var controllerBoard =
                evalSub.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            if (controllerBoard != null)
            {
                // The FPGA is taken to be the first chip on the controller board that is not the
                // device itself. This depends on the order of the board's children.
                var fpga = controllerBoard.Children.OfType<ChipBase>()
                    .FirstOrDefault(f => f != device); // GenFpga
                if (fpga != null)
                {
                    fpga.Sequences.TryGetSequence(sequenceId, out var seq);
                    if (seq != null)
                    {
                        TransactionManager.ExecuteTransaction(seq);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the GenFpga from from the ad9695 device
    /// </summary>
    /// <param name="device">instance of AD9695 ChipBase</param>
    /// <param name="bitField">Fpga register bitfield to update</param>
    /// <param name="value">Value to write to register</param>
    public static void SetFpgaValue<T>(this ChipBase device, string bitField, T value)
    {
        var evalSub = device.FirstParentOfType<EvalSubsystem>();
        if (evalSub != null)
        {
            var controllerBoard =
                evalSub.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            if (controllerBoard != null)
            {
                var fpga = controllerBoard.Children.OfType<ChipBase>()
                    .FirstOrDefault(f => f != device); // GenFpga
                if (fpga != null)
                {
                    // A type mismatch leaves param null; the write is then skipped, as with the
                    // other lookups here.
                    var param = fpga.Parameters[bitField] as IDeviceParameter<T>;
                    if (param != null)
                    {
                        param.Data = value;
                    }
                }
            }
        }
    }
}
