namespace DortaTor.Csa.DeviceApiSupport.Resolvers
{
  #region USING DIRECTIVES
  
  using EvalClient;
  
  #endregion USING DIRECTIVES
  
  /// <summary>
  /// An interface for a client provider that resolves clients based on a parent wrapper of type <see cref="BasePlatform"/>
  /// </summary>
  public interface IBoardClientResolver : IClientResolver<BasePlatform>
  {
    #region Properties
    /// <summary>
    /// Retrieves the client wrapper for the supported child client
    /// </summary>
    IClientWrapper<BaseBoard> ClientWrapper { get; }
    #endregion Properties
  }
}
