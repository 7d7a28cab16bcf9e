using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Represents a transaction parameter that has a has help information attached
    /// </summary>
    public class TransactionParameter : VirtualParameter<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransactionParameter"/> class.
        /// </summary>
        /// <param name="name">transaction name</param>
        /// <param name="uniqueId">transaction unique id</param>
        /// <param name="defaultData">Scripted name defined in the TransactionAttribute</param>
        public TransactionParameter(string name, string uniqueId, string defaultData)
            : base(name, uniqueId, defaultData, Widgets.TransactionButton)
        {
        }
    }
}
