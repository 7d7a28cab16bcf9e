/*
 * Lists the labels of the wizard's action buttons. DoInvoke clears the shared wizardActions list
 * and refills it under SyncObject. Result returns an array copy of the list and GetResult wraps
 * it, and each reports the error instead when the invocation faulted. With AvailableOnly false it
 * collects both labels of every primary, secondary and summary button. With it true it takes just
 * the summary labels in summary mode, and otherwise the primary and secondary labels. Cloning
 * carries the collected labels over to the clone.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

#pragma warning disable 1591

namespace DortaTor.Csa.Evaluation.Transactions
{
   /// <summary>
   /// Gets a list of wizard actions (button labels)
   /// </summary>

   [Transaction(
       IsScriptable = true,
       ScriptedName = "ListWizardActions",
       UpdatesSoftware = false,
       UpdatesDevice = false,
       UpdatesHardware = false,
       HelpText = "Gets a list of wizard actions. Generally corresponding to button labels.")]
   public class ListWizardActionsTransaction : WizardTransactionBase, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
   {
      public IEnumerable<string> Result
      {
         get
         {
            lock (SyncObject)
            {
               // ToArray hands the caller a snapshot, so a later DoInvoke that clears the list
               // does not alter what was already returned.
               return HasException
                         ? new[] { ErrorCause.Message }
                         : wizardActions.ToArray();
            }
         }
      }

      [TransactionProperties(
          IsScriptable = true,
          HelpText = "Only list actions that are currently visible and enabled",
          DefaultValue = "false",
          ScriptOrder = 1)]
      public bool AvailableOnly { get; set; }

      /// <inheritdoc />
      public IResponseItem GetResult()
      {
         lock (SyncObject)
         {
            return HasException
                      ? new ErrorResponseItem(RemotingErrorCode.ErrorWhileProcessingRequest, ErrorCause)
                      : new MultiValueResultItem(wizardActions);
         }
      }

      /// <summary>
      /// This list belongs to this instance and is reused on every invocation.
      /// </summary>
      private List<string> wizardActions = new List<string>();

      /// <inheritdoc />
      protected override void DoInvoke()
      {
         lock (SyncObject)
         {
            var wizardViewModel = GetWizardViewModel();
            // Clearing first stops labels from an earlier run from piling up when the transaction
            // is invoked again.
            wizardActions.Clear();
            if (!AvailableOnly)
            {
               // Each button adds up to two entries. For example, a button labelled "Start" with
               // after-click label "Stop" adds both, while a null or blank label is dropped.
               // Duplicates are kept.
               var allWizardButtons
                  = wizardViewModel.WizardPrimaryActionButtons.
                                    Concat(wizardViewModel.WizardSecondaryActionButtons).
                                    Concat(wizardViewModel.WizardSummaryActionButtons)
                                   .SelectMany(b => new[] { b.Label, b.AfterClickLabel })
                                   .Where(s => !string.IsNullOrWhiteSpace(s));
               wizardActions.AddRange(allWizardButtons);
            }
            else
            {
               // In summary mode only the summary buttons' Label values are listed, with no blank
               // filter. The return then skips the step buttons.
               if (wizardViewModel.IsSummaryMode)
               {
                  var summaryWizardActions = wizardViewModel.WizardSummaryActionButtons.Select(b => b.Label);
                  wizardActions.AddRange(summaryWizardActions);
                  return;
               }
               var availableStepActions = wizardViewModel.
                                                          WizardPrimaryActionButtons.
                                                          Concat(wizardViewModel.WizardSecondaryActionButtons).
                                                          Select(b => b.Label);
               wizardActions.AddRange(availableStepActions);
            }
         }
      }

      /// <inheritdoc />
      protected override void InitializeClone(Transaction clone)
      {
         base.InitializeClone(clone);
         lock (SyncObject)
         {
            // The copy is taken under the lock, so the clone owns a separate list and does not
            // share this one.
            clone.RunIfType<ListWizardActionsTransaction>(t => t.wizardActions = new List<string>(wizardActions));
         }
      }
   }
}
