using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Properties;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;

namespace DortaTor.Csa.Boards.Standard
{
    /// <summary>
    /// A sequence that detects which chips are present on a board.  For each chip selection group the
    /// first chip that passes its check state sequence (or, optionally, that is named in the board's
    /// hardware id) is selected; chips that fail are suspended.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.Devices.Sequences.DeviceSequenceTransaction" />
    [ContextName("DetectChips")]
    [Transaction(IsScriptable = true, UpdatesSoftware = true, ScriptedName = "@DetectChips",
        HelpText = "Detect chips that are present on a board, board level only.")]
    public class StandardDetectChipsSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Gets or sets a value indicating whether or not to use the hardware id to detect chips.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use hardware identifier]; otherwise, <c>false</c>.
        /// </value>
        [TransactionProperties(IsScriptable = true, HelpText = "Search the Board's Hardware Id for the Chip that is on the Board")]
        public bool UseHardwareId { get; set; }

        /// <summary>
        /// Does Invoke.
        /// </summary>
        protected override void DoInvoke()
        {
            DeviceSequenceTransaction checkStateSequence;

            SetBoardLevels();

            Transaction detectChipSequence = TransactionManager.TransactionBroker.Create(
                StandardTransactionId.SelectChip);

            BoardBase board = Context as BoardBase;

            ExceptionHelpers.AssertParameterNotNull(board, "Context", "Invalid Context, the context must be a board for DetectChips sequence");

            // Every chip starts resumed, so a chip suspended by an earlier detection can be picked
            // again.
            board.ResumeAllChips();
            try
            {
                // Enable all the selector values, first in the list
                foreach (var selectorParameter in board.ChipSelectorParameters)
                {
                    foreach (var chipName in selectorParameter.GetEnumDisplayValues())
                    {
                        // chip is null when no child has this display name (case-insensitive), and
                        // the next dereference then throws into the catch below.
                        var chip = board.Children.OfType<ChipBase>().FirstOrDefault(c => c.Name.EqualsOrdinal(chipName, true));
                        if (UseHardwareId == false)
                        {
                            if (chip.Sequences.TryGetSequence(DeviceSequenceId.CheckState, out checkStateSequence) == false)
                            {
                                throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(),
                                    "Could not resolve the check state sequence!");
                            }

                            TransactionManager.ExecuteTransaction(checkStateSequence);

                            // A failed check is reported through HasException, not thrown, so the
                            // chip is suspended and the next candidate in the group is tried.
                            if (checkStateSequence.HasException)
                            {
                                board.SuspendChip(chip.Name);
                                continue;
                            }
                        }
                        else
                        {
                            var boardInfo = (IHardwareReportedInfo)board.Info;

                            // Only the text after the last '.' of the component id is matched;
                            // with "a.b.X12", "X12" is searched for.
                            var chipId = chip.Info.ComponentId.Split('.').Last();

                            // A substring match on either the hardware id or the board name is
                            // enough to keep the chip.
                            if (boardInfo.HardwareId.Contains(chipId) == false &&
                                boardInfo.Name.Contains(chipId) == false)
                            {
                                board.SuspendChip(chip.Name);
                                continue;
                            }
                        }

                        // One detect transaction is reused and re-parameterised for each selected
                        // chip before it runs.
                        detectChipSequence.SetScriptableProperties($"SelectionGroup={selectorParameter.Name}, ChipName={chip.Name}");

                        TransactionManager.ExecuteTransaction(detectChipSequence);

                        // Stops at the first accepted chip, so each group selects at most one.
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine("Error while detecting chips for board {0}\n{1}\n{2}", board.Name, ex.Message, ex.StackTrace);
                // Just make sure we didn't crash in the middle of this and leave some chips suspended, if
                // we did recover that board is dead.

                board.SuspendAllChips();
                // All chips stay suspended and the error is rethrown with its original stack.
                throw;
            }
        }
    }
}
