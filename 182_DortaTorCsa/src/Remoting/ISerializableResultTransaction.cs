namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// If the transaction returns result, we need to have something that will be able to serialize it.
    /// If we don't do this remoting will just send empty strings.
    /// This is somewhat ad hoc solution, as the transaction don't have any network specific code in them
    /// and we need to use different functions as each transaction is different.
    /// </summary>    

    public interface ISerializableResultTransaction
    {
        /// <summary>
        /// Gives the serializable result of the transaction after it has run.
        /// </summary>
        IResponseItem GetResult();
    }
}
