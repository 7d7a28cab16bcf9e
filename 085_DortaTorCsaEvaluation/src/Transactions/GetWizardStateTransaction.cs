using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Serialization;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

#pragma warning disable 1591

namespace DortaTor.Csa.Evaluation.Transactions
{
   /// <summary>
   /// Gets the serialized state of the current wizard model
   /// </summary>
   /// <remarks>
   /// This state can be deserialized by other clients for the purpose
   /// of analysis or possibly taking over control of a session
   /// </remarks>
   [Transaction(
       IsScriptable = true,
       ScriptedName = "GetWizardState",
       UpdatesSoftware = false,
       UpdatesDevice = false,
       UpdatesHardware = false,
       HelpText = "Gets infomation about the state of a wizard in the current context")]
   public class GetWizardStateTransaction : WizardTransactionBase, ITransactionResult<string>, ISerializableResultTransaction
   {
      private XmlResultItem result;

      public string Result => GetResult()?.ToText();

      public IResponseItem GetResult()
      {
         lock (SyncObject)
         {
            // When the invocation failed, the error cause is reported in place of the XML, and
            // result stays null if DoInvoke never ran.
            return HasException
                      ? new ErrorResponseItem(RemotingErrorCode.ErrorWhileProcessingRequest, ErrorCause)
                      : result;
         }
      }

      protected override void DoInvoke()
      {
         lock (SyncObject)
         {
            // Parsing the serialized text gives the response its own XElement, built from the
            // state saved for the current wizard view model.
            string xmlString = new SerializableWizardState(GetWizardViewModel()).SerializeToXmlString();
            result = new XmlResultItem(XElement.Parse(xmlString));
         }
      }
   }
}
