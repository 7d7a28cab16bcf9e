namespace DortaTor.Csa.DeviceApiSupport.Resolvers
{
  #region USING DIRECTIVES
  
  using EvalClient;
  
  #endregion USING DIRECTIVES
  
  /// <summary>
  /// An interface for an object that provides a client of a certain type
  /// </summary>
  /// <typeparam name="TClient">the type of client that is being provided</typeparam>
  public interface IClientProvider<out TClient> where TClient : class
  {
    #region Properties
    /// <summary>
    /// Retrieves the client wrapper for the consumed client
    /// </summary>
    IClientWrapper<TClient> ClientWrapper { get; }
    #endregion Properties
  }
}
