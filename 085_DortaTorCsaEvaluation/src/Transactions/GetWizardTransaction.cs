/*
 * Returns the XML definition of the wizard that is current in the context. DoInvoke takes the view
 * model's id and picks the first wizard element of the device context whose UniqueId attribute
 * matches it. It stores a re-parsed copy with all comments removed as an XmlResultItem. Result
 * gives that item as text, or gives the error when the invocation faulted.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Serialization;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

#pragma warning disable 1591

namespace DortaTor.Csa.Evaluation.Transactions
{
   /// <summary>
   /// Gets the wizard definition by unique id 
   /// </summary>
   [Transaction(
       IsScriptable = true,
       ScriptedName = "GetWizard",
       UpdatesSoftware = false,
       UpdatesDevice = false,
       UpdatesHardware = false,
       HelpText = "Gets the definition of a wizard in the current context")]
   public class GetWizardTransaction : WizardTransactionBase, ITransactionResult<string>, ISerializableResultTransaction
   {
      private XmlResultItem result;

      public string Result => GetResult()?.ToText();

      public IResponseItem GetResult()
      {
         lock (SyncObject)
         {
            return HasException
                      ? new ErrorResponseItem(RemotingErrorCode.ErrorWhileProcessingRequest, ErrorCause)
                      : result;
         }
      }

      protected override void DoInvoke()
      {
         lock (SyncObject)
         {
            var wizardViewModel = GetWizardViewModel();
            // Serializing and re-parsing gives a detached copy, so removing comments below leaves
            // the device context's definitions untouched. An element that has no UniqueId is
            // compared as an empty string.
            var element =
               GetDeviceContext()
                  .Wizards.Element.Elements()
                  .Where(w => w.AttributeValue("UniqueId", string.Empty).EqualsIgnoreCase(wizardViewModel.Id))
                  .Select(w => XElement.Parse(w.SerializeToXmlString()))
                  .FirstOrDefault();
            // The nodes are copied with ToList first because removing them while DescendantNodes
            // is being enumerated would change the sequence being walked.
            element?.DescendantNodes().OfType<XComment>().ToList().ForEach(c => c.Remove());
            if (element == null)
            {
               throw new InvalidOperationException($"Wizard {wizardViewModel.Id} definition was not found");
            }
            result = new XmlResultItem(element);
         }
      }
   }
}
