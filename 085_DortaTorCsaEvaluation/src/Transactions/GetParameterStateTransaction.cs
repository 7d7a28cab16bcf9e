/*
 * Serializes the device parameter from the base class to XML in DoInvoke and stores it; GetResult
 * returns that item, or an error item if the transaction recorded an exception.
 */
namespace DortaTor.Csa.Evaluation.Transactions;

using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Serialization;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

/// <summary>
/// A transaction that gets information about the state of a parameter.
/// </summary>
[Transaction(IsScriptable = true, ScriptedName = "GetParameterState", UpdatesSoftware = false, UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets information about the state of a parameter")]
public class GetParameterStateTransaction : ParameterTransactionBase, ITransactionResult<string>, ISerializableResultTransaction
{
    /// <summary>
    /// Stays null until DoInvoke succeeds, so GetResult returns null before then.
    /// </summary>
    private XmlResultItem? result;
    
    /// <inheritdoc />
    public string? Result => this.GetResult()?.ToText();

    /// <inheritdoc />
    public IResponseItem? GetResult()
    {
        lock (this.SyncObject)
        {
            // Checked before the stored result, so a recorded exception is reported even when a
            // result exists.
            if (this.HasException)
            {
                return new ErrorResponseItem(RemotingErrorCode.InternalFailure, this.ErrorCause!);
            }

            return this.result;
        }
    }

    /// <inheritdoc />
    protected override void DoInvoke()
    {
        lock (this.SyncObject)
        {
            var parameter = new SerializableDeviceParameter(this.GetDeviceParameter());
            // Parsing the serialized string turns the parameter into an XElement for the result
            // item.
            this.result = new XmlResultItem(XElement.Parse(parameter.SerializeToXmlString()));
        }
    }
}
