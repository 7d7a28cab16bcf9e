/*
 * Polls the AD9694 board state once per invocation and keeps its progress in instance fields
 * between calls. The first call runs the connection check and loads the FPGA image through board
 * handlers. Later calls first confirm the FPGA memory map, then read JESD and FIFO status from the
 * FPGA chip once. While the check-status flag is set, subsequent calls read PLL lock and clock
 * detect bits for both channel pairs from the AD9694 chip. Each bit is copied into a boolean chip
 * parameter, and failed checks throw an exception that carries an unknown hardware state.
 */
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Services;
using System;
using System.Numerics;

namespace Board.AD9694.Sequences
{
    /// <summary>
    /// Defines the sequence that checks the state of the AD9694 chip.
    /// </summary>
    [ContextName("CheckState")]
    public class AD9694CheckStateSequence : DeviceSequenceTransaction
    {
        readonly AssertExceptionArgs<HardwareState> unknownState = new AssertExceptionArgs<HardwareState>(HardwareState.Unknown);

        /// <summary>
        /// Stays true until the image-load transaction has run, so any throw before that point
        /// repeats the connection check and image load on the next call.
        /// </summary>
        private bool isFirstTime = true;
        private bool checkFpgaStatus = true;
        /// <summary>
        /// Set only by CheckImage. While it is false, a call does nothing except recheck the image.
        /// </summary>
        private bool imageValid;
        /// <summary>
        /// Counts consecutive PLL reads in which at least one pair was not locked. It is reset on
        /// success and when the retry limit is reached.
        /// </summary>
        private int pllStatusFail;

        AD9694Board board;
        StandardCaptureChip chip;

        /// <summary>
        /// Created on the first FPGA status read and reused afterwards. The PLL branch depends on
        /// that read having already run, which is guaranteed because checkFpgaStatus starts true.
        /// </summary>
        RawWriteRegisterTransaction writer;
        RawReadRegisterTransaction reader;

        /// <summary>
        /// Performs the sequence.
        /// </summary>
        protected override void DoInvoke()
        {
            var wasLoaded = false;
            var forceReload = false;
            board = Context as AD9694Board;
            chip = board?.AD9694Chip;

            if (board == null)
            {
                throw new InvalidOperationException("Could not resolve the board!");
            }

            if (isFirstTime)
            {
                // The handler's return value is ignored. Only the reported result decides whether
                // the load goes ahead.
                board.TryExecuteHandler<bool>(StandardHandlerId.ConnectionCheck, out wasLoaded);

                if (!wasLoaded)
                {
                    throw new Exception<AssertExceptionArgs<HardwareState>>(unknownState);
                }
                if (board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out var handler))
                {
                    var loader = (IFpgaImageLoadHandler)handler;
                    // forceReload is still false here, so the handler always receives
                    // "ForceReload=False". Whatever the handler reports is then handed to the
                    // loader as its ForceReload setting.
                    if (!board.TryExecuteHandler<bool>(StandardHandlerId.FpgaMemoryMapReload, "ForceReload=" + forceReload, null, out forceReload))
                    {
                        throw new InvalidOperationException(">> Could not reset controller and load firmware!");
                    }
                    loader.ForceReload = forceReload;
                    using (new WaitCursor())
                    {
                        TransactionManager.ExecuteTransaction(handler);
                    }

                    isFirstTime = false;
                }
                else
                {
                    throw new InvalidOperationException("Could not resolve FPGA handler to load FPGA image!");
                }
            }

            // The image check takes a whole call by itself, because the method returns right after
            // it. Status reads therefore begin on the following invocation.
            if (!imageValid)
            {
                CheckImage();
                return;
            }

            IDeviceParameter<bool> param = board.AD9694Chip.Parameters.FindParameter<bool>("check-status");

            if (checkFpgaStatus)
            {
                checkFpgaStatus = false;
                if (reader == null)
                {
                    writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
                    reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
                }

                reader.Context = board.FpgaChip;
                // Each of bits 0 to 4 drives one error flag. For example, a value of 0x05 sets
                // jesdClkErr and jesdResetErr and clears the other three flags.
                reader.Address = 0x14E;
                TransactionManager.ExecuteTransaction(reader);
                if (!reader.HasException)
                {
                    int value = (int)reader.Result;
                    SetState("jesdClkErr", value, 0);
                    SetState("jesdRecClkErr", value, 1);
                    SetState("jesdResetErr", value, 2);
                    SetState("jesdCgsErr", value, 3);
                    SetState("jesdIlasErr", value, 4);
                    // Register 0x14A is read only if the 0x14E read succeeded. A failed read
                    // leaves the flags unchanged until the FPGA read is re-armed.
                    reader.Address = 0x14A;
                    TransactionManager.ExecuteTransaction(reader);
                    if (!reader.HasException)
                    {
                        int value1 = (int)reader.Result;
                        SetState("fifoReadReady", value1, 3);
                    }
                }
            }
            else
            {
                if (param.Data)
                {
                    reader.Context = chip;
                    // The current value of register 0x9 is saved before the pair selection is
                    // overwritten, so it can be restored after the reads or when a read fails.
                    reader.Address = 0x9;
                    TransactionManager.ExecuteTransaction(reader);
                    if (!reader.HasException)
                    {
                        int initBuses = (int)reader.Result;
                        writer.Context = chip;
                        writer.Address = 0x9;
                        writer.Data = 1;
                        TransactionManager.ExecuteTransaction(writer);
                        reader.Address = 0x577;
                        TransactionManager.ExecuteTransaction(reader);
                        if (ReadFailed(initBuses)) return;
                        int aData = (int)reader.Result;
                        reader.Address = 0x11B;
                        TransactionManager.ExecuteTransaction(reader);
                        if (ReadFailed(initBuses)) return;

                        int aClk = (int)reader.Result;
                        SetState("AB-PLL_lock", aData, 7);
                        SetState("AB-clock_detect", aClk, 0);

                        writer.Data = 2;
                        TransactionManager.ExecuteTransaction(writer);
                        reader.Address = 0x577;
                        TransactionManager.ExecuteTransaction(reader);
                        if (ReadFailed(initBuses)) return;
                        int bData = (int)reader.Result;
                        reader.Address = 0x11B;
                        TransactionManager.ExecuteTransaction(reader);
                        if (ReadFailed(initBuses)) return;

                        int bClk = (int)reader.Result;
                        SetState("CD-PLL_lock", bData, 7);
                        SetState("CD-clock_detect", bClk, 0);

                        // The select register is left at 2 after the CD reads, so a restore write
                        // is needed only when the saved value was something else.
                        if (initBuses != 2)
                        {
                            writer.Data = initBuses;
                            TransactionManager.ExecuteTransaction(writer);
                        }

                        // A shift result is nonzero only when bit 7 or a higher bit is set. For
                        // example, 0x80 passes and 0x7F fails. Both pairs must pass before the
                        // request flag is cleared.
                        if (((aData >> 7) != 0) && ((bData >> 7) != 0))
                        {
                            if (param.AccessControl.CheckAccess(AccessLevel.ReadWrite))
                            {
                                param.Data = false;
                            }
                            pllStatusFail = 0;
                        }
                        else
                        {
                            pllStatusFail++;
                            // On the sixth consecutive failure the counter exceeds 5, and the flag
                            // is cleared anyway. If write access is not granted, the flag stays
                            // set and polling continues.
                            if (pllStatusFail > 5)
                            {
                                if (param.AccessControl.CheckAccess(AccessLevel.ReadWrite))
                                {
                                    param.Data = false;
                                }
                                pllStatusFail = 0;
                            }
                        }
                    }
                }
                else
                {
                    // With no PLL check pending, the image is verified again, and the FPGA status
                    // read is re-armed for the next call.
                    CheckImage();
                    checkFpgaStatus = true;
                }
            }
        }

        private void SetState(string name, int val, int bit)
        {
            var status = chip.Parameters.FindParameter<bool>(name);
            // Example: with val 0x81, bit 7 gives true, bit 1 gives false and bit 0 gives true.
            status.Data = (val & (1 << bit)) != 0;
        }

        /// <summary>
        /// Called after each read on the PLL path. A true result makes the caller abandon the
        /// remaining reads for this call.
        /// </summary>
        private bool ReadFailed(int initBuses)
        {
            // On a failed read the channel pair selection is put back and no further flags are set.
            if (!reader.HasException)
            {
                return false;
            }
            writer.Data = initBuses;
            TransactionManager.ExecuteTransaction(writer);
            return true;
        }

        private void CheckImage()
        {
            // A false result leaves imageValid false and throws, so the next call runs this check
            // again.
            board.TryExecuteHandler<bool>(StandardHandlerId.FpgaMemoryMapCheck, out var loaded);
            imageValid = loaded;

            if (!loaded)
            {
                throw new Exception<AssertExceptionArgs<HardwareState>>(unknownState);
            }
        }
    }
}
