/*
 * Reading and writing GPIO state are exposed here as two scriptable transactions, and both walk
 * the same ports the same way. Each transaction checks that the context provides GPIO ports. It
 * then visits every mapped source port root and, for each one, runs a direction handler followed
 * by a read or write handler through the transaction manager. After the loop it syncs every port's
 * pins. The read merges the sampled input bits into the port's data. The write drives only the
 * bits that Direction marks as outputs, and it syncs pins in the opposite order from the read.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Boards
{
    /// <summary>
    /// Transaction that performs a standard GPIO read back. 
    /// </summary>
    [TransactionAttribute(IsScriptable = true, UpdatesSoftware = true, ScriptedName = "@ReadGpios", HelpText = "Read back GPIO state for board or chip level")]
    [ContextNameAttribute("ReadGpios")]
    public class StandardReadGpiosSequence : DeviceSequenceTransaction
    {
        #region Constructors

        /// <summary>
        /// Build a new instance of the <see cref="StandardReadGpiosSequence"/> class.
        /// </summary>
        public StandardReadGpiosSequence() : base(true)
        {
        }

        #endregion

        #region Protected Transaction Methods

        /// <summary>
        /// Transaction implementation method. 
        /// </summary>
        protected override void DoInvoke()
        {
            BigInteger mask = BigInteger.Zero;
            BigInteger output = BigInteger.Zero;
            IEvalConnector connector = null;

            // A context that exposes no GPIO ports makes this transaction a silent no-op, with no
            // handler lookup and no hardware access.
            if (!(Context is IGpioPortProvider portProvider))
                return;

            Context.ResolveController(null, out connector);
            var configHandler = Context.LookupHandler(StandardHandlerId.GpioDirection);
            var readHandler = Context.LookupHandler(StandardHandlerId.GpioRead);

            // Only the mapped source port roots of the ports are configured and read. A port with
            // no roots adds nothing to this loop but is still synced afterwards.
            foreach (var port in portProvider.Ports.SelectMany(p => p.MappedSourcePortRoots))
            {
                // The mask is Direction with its bits inverted over the port's width, so it
                // selects the input bits. For example, a width of 4 and a Direction of 1100 give a
                // mask of 0011.
                mask = port.Direction.InvertBits(port.Width - 1, 0);

                configHandler.TryConfigure<IGpioDirectionHandler>(gp => gp.Port = port.Index,
                                gp => gp.AsOutput = false,
                                gp => gp.PortMask = mask);
                TransactionManager.ExecuteTransaction(configHandler);
                // A failed direction change throws here, so no read is attempted on that port.
                configHandler.TryThrow();

                readHandler.TryConfigure<IGpioReadHandler>(gp => gp.Port = port.Index,
                                gp => gp.PortMask = mask);
                TransactionManager.ExecuteTransaction(readHandler);

                // The output bits of the current data are kept, and the read value is ORed in.
                // Because & binds tighter than |, Data 1110 with Direction 1100 and a read of 0001
                // gives 1100 | 0001 = 1101. A missing result throws through the handler instead.
                if (readHandler.TryGetResult(out output))
                    port.Data = port.Data & port.Direction | output;
                else
                    readHandler.TryThrow();
            }

            // Ports with mapped sources push their output pins, and the others push their input
            // pins. The write sequence uses the opposite choice.
            portProvider.Ports.ForEach(p => p.Sync(p.MappedSourcePorts.Any() ? p.OutputPins : p.InputPins));
        }

        #endregion
    }

    /// <summary>
    /// Transaction that performs a standard GPIO write. 
    /// </summary>
    [TransactionAttribute(IsScriptable = true, UpdatesHardware = true, ScriptedName = "@WriteGpios", HelpText = "Write GPIOs at board or chip level")]
    [ContextNameAttribute("WriteGpios")]
    public class StandardWriteGpiosSequence : DeviceSequenceTransaction
    {
        #region Constructors

        /// <summary>
        /// Build a new instance of the <see cref="StandardWriteGpiosSequence"/> class.
        /// </summary>
        public StandardWriteGpiosSequence() : base(true)
        {
        }

        #endregion

        #region Protected Transaction Methods

        /// <summary>
        /// Transaction implementation method. 
        /// </summary>
        protected override void DoInvoke()
        {
            IEvalConnector connector = null;

            if (!(Context is IGpioPortProvider portProvider))
                return;

            Context.ResolveController(null, out connector);
            var configHandler = Context.LookupHandler(StandardHandlerId.GpioDirection);
            var writeHandler = Context.LookupHandler(StandardHandlerId.GpioWrite);

            foreach (var port in portProvider.Ports.SelectMany(p => p.MappedSourcePortRoots))
            {
                // The direction mask and the write mask are both Direction itself, so only output
                // bits are switched to output and written from Data.
                configHandler.TryConfigure<IGpioDirectionHandler>(gp => gp.Port = port.Index,
                                gp => gp.AsOutput = true,
                                gp => gp.PortMask = port.Direction);
                TransactionManager.ExecuteTransaction(configHandler);
                configHandler.TryThrow();

                writeHandler.TryConfigure<IGpioWriteHandler>(gp => gp.Port = port.Index,
                                gp => gp.Data = port.Data,
                                gp => gp.PortMask = port.Direction);
                TransactionManager.ExecuteTransaction(writeHandler);
                // A failed write throws and stops the loop, which leaves the remaining ports
                // unwritten and all ports unsynced.
                writeHandler.TryThrow();
            }

            // Here ports with mapped sources sync their input pins and the others sync their
            // output pins, which reverses the choice made after a read.
            portProvider.Ports.ForEach(p => p.Sync(p.MappedSourcePorts.Any() ? p.InputPins : p.OutputPins));
        }

        #endregion
    }
}
