/*
 * Reads the displayed value of one wizard parameter as a string. The caller sets ParameterId, and
 * then DoInvoke searches the parameters of every wizard step for the first one whose base id
 * matches. It stores that parameter's value as text. Result and GetResult then report either that
 * text or, when HasException is set, the error. The id and the result are both read and written
 * under SyncObject, so callers on other threads see consistent values.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

#pragma warning disable 1591

namespace DortaTor.Csa.Evaluation.Transactions
{
   /// <summary>
   /// Gets the specified wizard parameter value
   /// </summary>
   [Transaction(
       IsScriptable = true,
       ScriptedName = "GetWizardParameter",
       UpdatesSoftware = false,
       UpdatesDevice = false,
       UpdatesHardware = false,
       HelpText = "Gets the value of a wizard parameter as displayed. The committed parameter value may differ.")]
   public class GetWizardParameterTransaction : WizardTransactionBase, ITransactionResult<string>, ISerializableResultTransaction
   {
      private string parameterId;

      /// <summary>
      /// Holds the text stored by the last successful DoInvoke and stays null until then.
      /// </summary>
      private string result;

      public string Result
      {
         get
         {
            lock (SyncObject)
            {
               // On failure the exception message takes the value's place, so a scripted caller
               // gets a string either way.
               return HasException
                         ? ErrorCause.Message
                         : result;
            }
         }
      }

      [TransactionProperties(
          IsScriptable = true,
          ScriptOrder = 1,
          HelpText = "The id of the parameter")]
      public string ParameterId
      {
         get
         {
            lock (SyncObject)
            {
               return parameterId;
            }
         }

         set
         {
            lock (SyncObject)
            {
               parameterId = value;
            }
         }
      }

      /// <inheritdoc />
      public IResponseItem GetResult()
      {
         lock (SyncObject)
         {
            return HasException
                      ? new ErrorResponseItem(RemotingErrorCode.ErrorWhileProcessingRequest, ErrorCause)
                      : new SingleValueResultItem(result);
         }
      }

      /// <inheritdoc />
      protected override void DoInvoke()
      {
         lock (SyncObject)
         {
            var wizardViewModel = GetWizardViewModel();
            // An id that is null or empty is rejected here with its own message and never reaches
            // the step search.
            if (string.IsNullOrEmpty(ParameterId))
            {
               throw new InvalidOperationException(
                  "Parameter id must be specified in order to set wizard parameters");
            }
            // Steps are flattened in order. When the same base id appears in more than one step,
            // the first occurrence is the one that gets read.
            var param = wizardViewModel.Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.ParameterViewModel.Parameter.BaseId().EqualsIgnoreCase(ParameterId));
            if (param == null)
            {
               throw new InvalidOperationException(
                  $"Parameter \"{ParameterId}\" does not exist for wizard {WizardId}");
            }

            // This is the view-model value as displayed, which can differ from the committed
            // parameter value.
            result = param.ParameterViewModel.ParameterValueObject.ToString();
         }
      }


      /// <inheritdoc />
      protected override void InitializeClone(Transaction clone)
      {
         base.InitializeClone(clone);
         // Only the id is copied to the clone, so it looks up the same parameter; the stored
         // result is not copied.
         clone.RunIfType<GetWizardParameterTransaction>(t => t.ParameterId = ParameterId);
      }
   }
}
