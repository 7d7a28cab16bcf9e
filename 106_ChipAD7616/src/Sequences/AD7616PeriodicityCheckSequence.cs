/*
 * Checks whether each channel selected in the AD7616 sequencer slots recurs at even spacing and
 * warns the user about those that do not. Under a write-read lock on the memory map, DoInvoke
 * reads the ASEL, BSEL and SSREN parameters slot by slot up to the end flag, and calculateSpacing
 * lists the gaps allowed for that sequence length. findSeqErr scans the A and B slot lists forward
 * and then reversed, adding irregular channels to one error list per side, and any flagged
 * channels are named in a message shown on the UI thread.
 */
using System;
using System.Numerics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Transactions;
using DortaTor.Csa.Evaluation.UI;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa;
namespace Chip.AD7616.Sequences
{
    [ContextName("PeriodicityCheck")]
    public class AD7616PeriodicityCheckSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Set once in the constructor, which asserts it is not null.
        /// </summary>
        private IMessageBoxService messageService;

        public AD7616PeriodicityCheckSequence(IMessageBoxService messageService)
            : base(true)
        {
            messageService.AssertNotNull("messageService");
            this.messageService = messageService;
        }

        protected override void DoInvoke()
        {
            var captureDevice = Context as AD7616Chip;
            var memoryMapDevice = Context as IMemoryMapDevice;

            DortaTor.Csa.Exceptions.ExceptionHelpers.AssertParameterNotNull(captureDevice, "captureDevice");
            DortaTor.Csa.Exceptions.ExceptionHelpers.AssertParameterNotNull(memoryMapDevice, "memoryMapDevice");

            using (memoryMapDevice.MemoryMap.AccessControl.GetAccess(DortaTor.Csa.ThreadSafe.AccessLevel.WriteRead, 1000))
            {  
                // Slots are read in order until the first slot whose SSREN is 1. That slot is
                // included, and the arrays hold all 32 slots.
                int len = 0;
                // Each array has room for 32 slots; A and B are trimmed to the slots read, while C
                // stays at 32 and only drives the stop condition.
                int[] A = new int[32];
                int[] B = new int[32];
                int[] C = new int[32];
                IDeviceParameter<int> varAParameter = (IDeviceParameter<int>)captureDevice.Parameters["ASEL0"];
                A[0] = varAParameter.Data;
                IDeviceParameter<int> varBParameter = (IDeviceParameter<int>)captureDevice.Parameters["BSEL0"];
                B[0] = varBParameter.Data;
                IDeviceParameter<int> varCParameter = (IDeviceParameter<int>)captureDevice.Parameters["SSREN0"];
                C[0] = varCParameter.Data;
                len++;

                // Example: SSREN0 = 0, SSREN1 = 0, SSREN2 = 1 stops the loop with len 3, so A and
                // B keep slots 0 to 2.
                while (len < C.Length && C[len - 1] != 1)
                {
                    string varAname = "ASEL" + len;
                    varAParameter = (IDeviceParameter<int>)captureDevice.Parameters[varAname];
                    A[len] = varAParameter.Data;
                    string varBname = "BSEL" + len;
                    varBParameter = (IDeviceParameter<int>)captureDevice.Parameters[varBname];
                    B[len] = varBParameter.Data;
                    string varCname = "SSREN" + len;
                    varCParameter = (IDeviceParameter<int>)captureDevice.Parameters[varCname];
                    C[len] = varCParameter.Data;
                    len++;
                }
                Array.Resize(ref A, len);
                Array.Resize(ref B, len);

                int i;
                int[] SEQ_SPACING;
                int[] SEQ_ERRA = new int[0];
                int[] SEQ_ERRB = new int[0];
                // Holds the A and B error names together, up to 16, and is trimmed to the real
                // count after both passes.
                string[] SeqErr = new string[16];

                // Extract the spacing
                SEQ_SPACING = calculateSpacing(A.Length);

                // 1) Loop through one direction
                SEQ_ERRA = findSeqErr(SEQ_ERRA, A, SEQ_SPACING);

                // 2) Loop through the reverse direction
                Array.Reverse(A);
                // The reverse pass receives the forward pass's errors, so a channel already
                // flagged is skipped rather than added twice.
                SEQ_ERRA = findSeqErr(SEQ_ERRA, A, SEQ_SPACING);

                // Compose error messages
                for (i = 0; i < SEQ_ERRA.Length; i++)
                {
                    // Each name is the side letter plus the channel value, such as VA3.
                    SeqErr[i] = "VA" + SEQ_ERRA[i];
                }

                // Repeat for B in a loop
                SEQ_ERRB = findSeqErr(SEQ_ERRB, B, SEQ_SPACING);

                // 2) Loop through the reverse direction
                Array.Reverse(B);
                SEQ_ERRB = findSeqErr(SEQ_ERRB, B, SEQ_SPACING);

                // Compose error messages
                for (i = 0; i < SEQ_ERRB.Length; i++)
                {
                    // B names follow the A names in the same array.
                    SeqErr[i + SEQ_ERRA.Length] = "VB" + SEQ_ERRB[i];
                }

                // After trimming, the join lists only flagged channels, A names first, and an
                // empty result shows no message.
                Array.Resize(ref SeqErr, SEQ_ERRA.Length + SEQ_ERRB.Length);

                if (SeqErr.Length > 0)
                {
                    Action messages = delegate
                    {
                        messageService.Show(
                            "\t\t\tWarning:\r\n\r\n" +
                            "The sequence you have entered contains non-periodic channel(s). " +
                            "This may cause an invalid FFT to be generated, therefore the FFT for those channels has been disabled." +
                            "If this is not intentional, then you may want to:\r\n" +
                            "\t(a) Ensure channels are spaced periodically within the sequence, particularly when looped\r\n" +
                            "\t(b) Check for a missing occurrence of a channel:\r\n\r\n" +
                            "{0}".FormatCurrent(String.Join(",", SeqErr)));
                            
                    };

                    // Dispatcher.Invoke runs the delegate on the WPF UI thread and waits for it to
                    // return, so the memory map access is still held until then.
                    System.Windows.Application.Current.Dispatcher.Invoke(messages);
                }
            }
        }

        /// <summary>
        /// Returns each gap g from 0 to 15 where length % (g + 1) == 0, that is each divisor of the
        /// length up to 16, minus one. Example: length 6 has divisors 1, 2, 3 and 6, giving [0, 1,
        /// 2, 5]; a gap counts the slots between two occurrences, so gap 2 means the channel
        /// repeats every 3 slots.
        /// </summary>
        private int[] calculateSpacing(int length)
        {
           int i;
           int[] SEQ_SPACING = new int[16];

           int j =0;
           for (i = 0; i < 16; i++)
           {
                int len = length % (i + 1);
                if (len == 0)
                {
                    SEQ_SPACING[j] = i;
                    j++;
                }
           }
           // j++ passes the value before the increment, so the array is cut to exactly j entries.
           Array.Resize(ref SEQ_SPACING, j++);

           return SEQ_SPACING;
        }

        /// <summary>
        /// Array.Resize replaces the local array, so the caller must use the returned array, which
        /// holds the passed-in errors followed by any new ones.
        /// </summary>
        private int[] findSeqErr(int[] SEQ_ERR, int[] SEQ_SEL, int[] SEQ_SPACING)
        {
            int i;
            int j = SEQ_ERR.Length; //There are maximum 16 different channels
            int z;
            int x;
            int space = -1;

            // Each slot but the last starts a walk along its channel's occurrences; space holds
            // the gap set by the first pair and is reset to -1 before the next start slot.
            for (i = 0; i < SEQ_SEL.Length - 1; i++)
            {
                int index = SEQ_SEL[i];
                if (Array.IndexOf(SEQ_ERR, index) == -1)
                {
                    for (z = i; z < SEQ_SEL.Length - 1; z++)
                    {
                        x = Array.IndexOf(SEQ_SEL, index, z + 1);
                        if (x == -1)
                        {
                                // No later occurrence: with a known gap, the channel is flagged if
                                // one more would still fit before the last slot. Example: [1, 1,
                                // 2] allows [0, 2]; from slot 0 the gap is 0, from slot 1 none
                                // follows and 1 + 0 < 2, so channel 1 is flagged.
                                if (space != -1 && z + space < SEQ_SEL.Length - 1) // Cross boundary
                                {
                                    Array.Resize(ref SEQ_ERR, j + 1);
                                    SEQ_ERR[j] = SEQ_SEL[i];
                                    j++;

                                }
                            break;
                        }
                        else if (space != -1 && space != x - z - 1) // two in the mid and only one outside
                        {
                            // A later gap that differs from the first gap in the walk flags the
                            // channel.
                            Array.Resize(ref SEQ_ERR, j + 1);
                            SEQ_ERR[j] = SEQ_SEL[x];
                            j++;
                            break;

                        }
                        else if (Array.IndexOf(SEQ_SPACING, x - z - 1) == -1) // two has irregular spacing
                        {
                            // A first gap outside the allowed list flags the channel. Example: [1,
                            // 2, 2, 1] allows [0, 1, 3]; channel 1 at slots 0 and 3 has gap 2 and
                            // is flagged.
                            Array.Resize(ref SEQ_ERR, j + 1);
                            SEQ_ERR[j] = SEQ_SEL[x];
                            j++;
                            break;
                        }
                        else
                        {
                            // Gap accepted: z = x - 1 makes the loop's z++ resume at the
                            // occurrence just found.
                            space = SEQ_SPACING[Array.IndexOf(SEQ_SPACING, x - z - 1)];
                            z = x - 1;
                        }
                    }
                }                
                space = -1;
            }
            return SEQ_ERR;
        }
    }
}
