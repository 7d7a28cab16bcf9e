namespace DortaTor.Csa.DeviceApiSupport.Resolvers
{
  #region USING DIRECTIVES
  
  using EvalClient;
  
  #endregion USING DIRECTIVES
  
  /// <summary>
  /// An interface for a client provider that resolves clients based on a parent wrapper of type <see cref="BaseBoard"/>
  /// </summary>
  public interface IChipClientResolver : IClientResolver<BaseBoard>
  {
    #region Properties
    /// <summary>
    /// Retrieves the client wrapper for the supported child client
    /// </summary>
    IClientWrapper<BaseDevice> ClientWrapper { get; }
    #endregion Properties
  }
}
