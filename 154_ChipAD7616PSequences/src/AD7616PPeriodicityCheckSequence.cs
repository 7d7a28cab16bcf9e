/*
 * Reads the chip's sequencer slots and warns the user when a channel recurs at irregular intervals
 * in the A-side or B-side selection pattern. DoInvoke collects the ASEL, BSEL and SSREN values
 * slot by slot until a slot whose SSREN is 1, then derives the allowed gaps from the pattern
 * length with calculateSpacing. findSeqErr scans each pattern forward and then reversed, appending
 * offending channel numbers to one growing array per side and skipping channels already listed.
 * Any hits are labelled VA or VB and shown in a message box on the UI dispatcher thread.
 */
using System;
using System.Linq;
using System.Windows;
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;

namespace Chip.AD7616P.Sequences
{
    /// <summary>
    /// Checks for non-periodic maps in the sequence pattern.
    /// </summary>
    [ContextName("PeriodicityCheck")]
    public class AD7616PPeriodicityCheckSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Shows the warning; the constructor rejects a null service.
        /// </summary>
        private readonly IMessageBoxService messageService;

        /// <summary>
        /// Creates the sequence
        /// </summary>
        public AD7616PPeriodicityCheckSequence(IMessageBoxService messageService) : base(true)
        {
            messageService.AssertNotNull(nameof(messageService));

            this.messageService = messageService;
        }

        /// <summary>
        /// Checks the sequencer registers for channels that are not spaced periodically
        /// </summary>
        protected override void DoInvoke()
        {
            var capture = Context as AD7616PChip;
            var memoryMapDevice = Context as IMemoryMapDevice;

            ExceptionHelpers.AssertParameterNotNull(capture, "captureDevice");
            ExceptionHelpers.AssertParameterNotNull(memoryMapDevice, "memoryMapDevice");
            using (memoryMapDevice.MemoryMap.AccessControl.GetAccess(AccessLevel.Write))
            {
                // h counts the slots read. Slot 0 is read unconditionally, so even a sequence that
                // ends at slot 0 has one entry.
                int h = 0;
                // Arrays hold all 32 sequencer slots.
                int[] A = new int[32];
                int[] B = new int[32];
                int[] SSREN = new int[32];

                IDeviceParameter<int> ASelCheck = (IDeviceParameter<int>)(capture.Parameters["ASEL0"]);
                A[0] = ASelCheck.Data;

                IDeviceParameter<int> BSelCheck = (IDeviceParameter<int>)(capture.Parameters["BSEL0"]);
                B[0] = BSelCheck.Data;

                IDeviceParameter<int> SSRENCheck = (IDeviceParameter<int>)(capture.Parameters["SSREN0"]);
                SSREN[0] = SSRENCheck.Data;

                h++;

                // Reading stops after the first slot whose SSREN is 1, or after 32 slots; e.g.
                // SSREN2 = 1 reads slots 0 to 2 and leaves h = 3.
                while (h < SSREN.Length && SSREN[h - 1] != 1)
                {
                    string parameter_A = "ASEL" + h;
                    ASelCheck = (IDeviceParameter<int>)(capture.Parameters[parameter_A]);
                    A[h] = ASelCheck.Data;

                    string parameter_B = "BSEL" + h;
                    BSelCheck = (IDeviceParameter<int>)(capture.Parameters[parameter_B]);
                    B[h] = BSelCheck.Data;

                    string parameter_SSREN = "SSREN" + h;
                    SSRENCheck = (IDeviceParameter<int>)(capture.Parameters[parameter_SSREN]);
                    SSREN[h] = SSRENCheck.Data;
                    h++;
                }

                // Only the slots read are kept, so the length used for the spacing rules is the
                // number of slots up to the end marker.
                Array.Resize(ref A, h);
                Array.Resize(ref B, h);

                int[] SEQ_ERR = new int[0];
                int[] SEQ_ERR_TEMP = new int[0];
                string[] SEQ_ERR_INPUT = new string[16];

                int[] SPACING = calculateSpacing(A.Length);
                SEQ_ERR = findSeqErr(SEQ_ERR, A, SPACING);

                //This catches any errors found in opposite pattern direction
                Array.Reverse(A);
                SEQ_ERR = findSeqErr(SEQ_ERR, A, SPACING);

                // Each A-side hit becomes "VA" plus the channel number, and B-side hits are placed
                // after them in the same array.
                for (h = 0; h < SEQ_ERR.Length; h++)
                {
                    SEQ_ERR_INPUT[h] = "VA" + SEQ_ERR[h];
                }

                // The B side starts from its own empty list, so a channel flagged on the A side is
                // still checked on the B side.
                SEQ_ERR_TEMP = findSeqErr(SEQ_ERR_TEMP, B, SPACING);

                Array.Reverse(B);
                SEQ_ERR_TEMP = findSeqErr(SEQ_ERR_TEMP, B, SPACING);

                for (h = 0; h < SEQ_ERR_TEMP.Length; h++)
                {
                    SEQ_ERR_INPUT[h + SEQ_ERR.Length] = "VB" + SEQ_ERR_TEMP[h];
                }
                // Trimming to the hit count leaves an empty array, and so shows no message, when
                // both sides are periodic.
                Array.Resize(ref SEQ_ERR_INPUT, SEQ_ERR.Length + SEQ_ERR_TEMP.Length);

                if (SEQ_ERR_INPUT.Length > 0)
                {
                    Action ErrMessageBox =
                    () => { messageService.Show("\t\t\tWarning:\r\n\r\nThe sequence you have entered contains non-periodic channel(s). This may cause an invalid FFT to be generated, therefore the FFT for those channels has been disabled." + "If this is not intentional, then you may want to:\r\n\t(a) Ensure channels are spaced periodically within the sequence, particularly when looped\r\n" + "\t(b) Check for a missing occurrence of a channel:\r\n\r\n{0}".FormatCurrent(string.Join(",", SEQ_ERR_INPUT))); };

                    // Dispatcher.Invoke runs the message box on the UI thread and returns only
                    // after the delegate has finished.
                    Application.Current.Dispatcher.Invoke(ErrMessageBox);
                }
            }
        }

        /// <summary>
        /// Allowed gaps are divisor minus one for each divisor from 1 to 16 of the length, i.e. how
        /// many other slots may sit between two repeats. A length of 6 has divisors 1, 2, 3 and 6,
        /// giving spacing [0, 1, 2, 5].
        /// </summary>
        private int[] calculateSpacing(int length)
        {
            int[] temp_SPACING = new int[16];
            int temp_SPACING_index = 0;

            for (int index = 0; index < 16; index++)
            {
                if ((length % (index + 1)) == 0)
                {
                    temp_SPACING[temp_SPACING_index] = index;
                    temp_SPACING_index++;
                }
            }

            Array.Resize(ref temp_SPACING, temp_SPACING_index);
            return temp_SPACING;
        }

        /// <summary>
        /// Appends to SEQ_ERR each channel in SEQ_SEL whose repeats are unevenly spaced, then
        /// returns the grown array. From each start position except the last, skipping channels
        /// already listed, it hops between occurrences. The first gap must be in SEQ_SPACING, and
        /// later gaps must equal it. For [0,1,0,1] with spacing [0,1,3], channel 0 has gap 1, and
        /// at slot 2 it has no further repeat, with 2 + 1 &gt;= 3, so it passes.
        /// </summary>
        private int[] findSeqErr(int[] SEQ_ERR, int[] SEQ_SEL, int[] SEQ_SPACING)
        {

            int A_index = 0;
            int B_AppendIndex = SEQ_ERR.Length;
            int stride = -1;

            for (; A_index < (SEQ_SEL.Length - 1); A_index++)
            {
                int samePattern = SEQ_SEL[A_index];

                if (Array.IndexOf(SEQ_ERR, samePattern) == -1)
                {
                    for (int A2_index = A_index; A2_index < (SEQ_SEL.Length - 1); A2_index++)
                    {
                        int nextPatternFound = Array.IndexOf(SEQ_SEL, samePattern, A2_index + 1);

                        if (nextPatternFound == -1) // Case where the comparisons have reached the end or if no comparisons made
                        {
                            // A channel seen only once keeps stride -1 and is never listed.
                            // Otherwise a channel whose repeats stop while another stride still
                            // fits before the last slot is listed: for [0,0,1,2], channel 0 has
                            // gap 0 and stops at slot 1, and 1 + 0 < 3.
                            if (stride == -1 || A2_index + stride >= SEQ_SEL.Length - 1)
                            {
                                break;
                            }
                            else
                            {
                                Array.Resize(ref SEQ_ERR, B_AppendIndex + 1);
                                SEQ_ERR[B_AppendIndex] = SEQ_SEL[A_index];
                                B_AppendIndex++;
                                break;
                            }
                        }

                        else if (stride != -1)
                        {
                            // Every later gap must match the first one found; stride holds that
                            // gap's value from SEQ_SPACING.
                            if (stride != nextPatternFound - A2_index - 1)
                            {
                                Array.Resize(ref SEQ_ERR, B_AppendIndex + 1);
                                SEQ_ERR[B_AppendIndex] = SEQ_SEL[nextPatternFound];
                                B_AppendIndex++;
                                break;
                            }
                        }
                        else if (Array.IndexOf(SEQ_SPACING, nextPatternFound - A2_index - 1) == -1)
                        {
                            Array.Resize(ref SEQ_ERR, B_AppendIndex + 1);
                            SEQ_ERR[B_AppendIndex] = SEQ_SEL[nextPatternFound];
                            B_AppendIndex++;
                            break;
                        }

                        // The lookup returns the gap itself, so stride holds the first accepted
                        // gap. Setting A2_index to just before the repeat makes the next pass
                        // search from that occurrence.
                        stride = SEQ_SPACING[(Array.IndexOf(SEQ_SPACING, nextPatternFound - A2_index - 1))];
                        A2_index = nextPatternFound - 1;
                    }
                }
                // stride is reset so each start position measures its own first gap.
                stride = -1;
            }
            return SEQ_ERR;
        }
    }
}
