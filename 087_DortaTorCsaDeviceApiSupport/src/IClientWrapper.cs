namespace DortaTor.Csa.DeviceApiSupport
{
  #region USING DIRECTIVES
  
  using Resources;
  
  #endregion USING DIRECTIVES
  
  /// <summary>
  /// An interface for an underlying client wrapper. The wrapper feeds this information to the client through
  /// the IClientInitializer interface.
  /// </summary>
  /// <typeparam name="TClient">the type of the underlying client the wrapper points to</typeparam>
  public interface IClientWrapper <out TClient> where TClient : class

  {
    #region Properties
    /// <summary>
    /// Retrieves the client wrapped by this wrapper
    /// </summary>
    TClient Client { get; }


    /// <summary>
    /// Retrieves the platform properties object
    /// </summary>
    PlatformProperties PlatformProperties { get; }


    /// <summary>
    /// Retrieves the resource provider
    /// </summary>
    ServerResourceProviderBase ServerResourceProvider { get; }
    #endregion Properties
  }
}
