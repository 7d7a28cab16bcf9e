namespace DortaTor.Csa.Hardware.UI.Transactions
{
    /// <summary>
    /// Interface for transactions that are aware of the board component being updated.
    /// </summary>
    public interface IComponentAwareTransaction
    {
        /// <summary>
        /// gets or sets the id of the component that is associated with this transaction. Component id's are typically defined in the board component "[afe chip name]-1" or "STANDALONE-1" in the case of the daughter/evb cards.
        /// </summary>
        string ComponentId { get; set; }
    }
}
