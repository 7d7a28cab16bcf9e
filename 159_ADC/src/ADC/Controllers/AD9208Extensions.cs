using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;

using System;
using System.Numerics;

namespace ADC.Controllers;

/// <summary>
/// Extension methods for the AD9208, allowing direct access to the register map in chip control builds.
/// </summary>
internal static class AD9208Extensions
{
    /// <summary>
    /// Whether the transactions that directly access the register map have been initialized.
    /// </summary>
    private static bool initDone;
    /// <summary>
    /// Transactions to write to the register map of the chip.
    /// </summary>
    private static WriteRegisterTransaction? writer;
    /// <summary>
    /// Transactions to read from the register map of the chip.
    /// </summary>
    private static ReadRegisterTransaction? reader;
    /// <summary>
    /// Initialize the register map transactions if there already hadn't been.
    /// </summary>
    private static void Init()
    {
        // no-op if done already
        if (initDone)
        {
            return;
        }

        // create the transactions
        writer = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
        // Both transactions are shared by every chip and every call, so their Context and Address
        // are set again on each use. Init has no lock, so concurrent first calls may create them
        // twice.
        reader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();

        // mark as done
        initDone = true;
    }
    /// <summary>
    /// Write a register in the register map of the chip.
    /// </summary>
    /// <param name="chip">The chip whose register map is affected.</param>
    /// <param name="address">The address of the register to write.</param>
    /// <param name="data">The data to write.</param>
    /// <exception cref="Exception">A transaction error occurred.</exception>
    public static void writeRegister(this StandardCaptureChip chip, ushort address, ulong data)
    {
        // warm up
        Init();
        
        // setup the actual transaction
        writer!.Context = chip;
        writer.Address = address;
        // The widening to BigInteger keeps every bit of the ulong, so any 64-bit value reaches the
        // transaction unchanged.
        writer.Data = (BigInteger)data;

        // execute
        TransactionManager.ExecuteTransaction(writer);
        // ExecuteTransaction does not raise on its own here; without TryThrow a failed write would
        // pass silently.
        writer.TryThrow();
    }
    /// <summary>
    /// Read a register from the register map of the chip.
    /// </summary>
    /// <param name="chip">The chip whose register map is affected.</param>
    /// <param name="address">The address of the register to read.</param>
    /// <returns>The data in the register.</returns>
    /// <exception cref="Exception">A transaction error occurred.</exception>
    public static BigInteger readRegister(this StandardCaptureChip chip, ushort address)
    {
        // warm up
        Init();

        // setup the actual transaction
        reader!.Context = chip;
        // Address is reset each call because the shared reader still holds the previous chip's
        // address.
        reader.Address = address;

        // execute
        TransactionManager.ExecuteTransaction(reader);
        reader.TryThrow();
        // Result is read only after TryThrow, so a failed read raises an exception instead of
        // handing back a stale or unset value.
        return reader.Result;
    }
}
