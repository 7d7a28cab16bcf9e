/*
 * Lists the base ids of the parameters across all steps of the wizard in context. DoInvoke
 * flattens the parameters of every step, keeps those that pass Filter and maps them to base ids.
 * It removes duplicates that differ only in case and stores the list under SyncObject. The four
 * flags, set before invoking, shape the filter. IncludeAll admits everything; otherwise read-only,
 * hidden and disabled parameters are dropped unless their own flag is set. Result and GetResult
 * report a copy or wrap of the list, or the error when the invocation faulted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

#pragma warning disable 1591

namespace DortaTor.Csa.Evaluation.Transactions
{
   /// <summary>
   /// Gets a list of wizard parameters skip_codegen
   /// </summary>
   [Transaction(
       IsScriptable = true,
       ScriptedName = "ListWizardParameters",
       UpdatesSoftware = false,
       UpdatesDevice = false,
       UpdatesHardware = false,
       HelpText = "Gets a list of parameters in a wizard.")]
   public class ListWizardParametersTransaction : WizardTransactionBase, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
   {
      public IEnumerable<string> Result
      {
         get
         {
            lock (SyncObject)
            {
               // A new list is returned so the caller cannot change the stored ids.
               return HasException
                         ? Enumerable.Repeat(ErrorCause.Message, 1)
                         : new List<string>(parametersById);
            }
         }
      }

      [TransactionProperties(
          IsScriptable = true,
          HelpText = "Include all parameters.",
          DefaultValue = "false",
          ScriptOrder = 1)]
      public bool IncludeAll { get; set; }

      [TransactionProperties(
          IsScriptable = true,
          HelpText = "Include readonly parameters",
          DefaultValue = "false",
          ScriptOrder = 2)]
      public bool IncludeReadOnly { get; set; }

      [TransactionProperties(
          IsScriptable = true,
          HelpText = "Include hidden parameters",
          DefaultValue = "false",
          ScriptOrder = 3)]
      public bool IncludeHidden { get; set; }

      [TransactionProperties(
          IsScriptable = true,
          HelpText = "Include disabled parameters",
          DefaultValue = "false",
          ScriptOrder = 4)]
      public bool IncludeDisabled { get; set; }

      /// <inheritdoc />
      public IResponseItem GetResult()
      {
         lock (SyncObject)
         {
            return HasException
                      ? new ErrorResponseItem(RemotingErrorCode.ErrorWhileProcessingRequest, ErrorCause)
                      : new MultiValueResultItem(parametersById);
         }
      }

      /// <inheritdoc />
      protected override void DoInvoke()
      {
         lock (SyncObject)
         {
            var vm = GetWizardViewModel();
            parametersById = new List<string>(0);
            // Distinct keeps the first spelling it meets, so "Gain" in step one and "GAIN" in step
            // three yield just "Gain". Order follows the steps, then the parameters within each
            // step.
            parametersById = vm.Steps.SelectMany(s => s.Parameters).Where(Filter).Select(p => p.ParameterViewModel.Parameter.BaseId()).Distinct(StringComparer.InvariantCultureIgnoreCase).ToList();
         }
      }

      /// <inheritdoc />
      protected override void InitializeClone(Transaction clone)
      {
         base.InitializeClone(clone);
         lock (SyncObject)
         {
            // The clone receives its own copy of the ids, not a shared list.
            clone.RunIfType<ListWizardParametersTransaction>(t => t.parametersById = new List<string>(parametersById));
         }
      }

      /// <summary>
      /// The checks run in order and the first failing flag rejects the parameter. For example, a
      /// parameter that is both hidden and read-only, with only IncludeHidden set, is still dropped
      /// by the read-only check.
      /// </summary>
      private bool Filter(WizardStepParameterViewModel vm)
      {
         if (IncludeAll)
         {
            return true;
         }
         if (!IncludeReadOnly && vm.ParameterViewModel.ParameterIsReadOnly)
         {
            return false;
         }
         if (!IncludeHidden && vm.IsHidden)
         {
            return false;
         }
         if (!IncludeDisabled && !vm.ParameterViewModel.ParameterIsEnabled)
         {
            return false;
         }
         return true;
      }

      /// <summary>
      /// Each DoInvoke replaces this list rather than changing it. It starts empty, so any read
      /// before an invocation yields an empty list.
      /// </summary>
      private List<string> parametersById = new List<string>();
   }
}
