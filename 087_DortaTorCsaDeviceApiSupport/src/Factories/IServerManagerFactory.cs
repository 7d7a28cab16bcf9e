namespace DortaTor.Csa.DeviceApiSupport.Factories
{
  #region USING DIRECTIVES
  
  using System.Diagnostics.CodeAnalysis;
  using System.Diagnostics.Contracts;
  
  using Csa.DeviceApiSupport.ServerManagers;
  
  using Resources;
  
  #endregion USING DIRECTIVES
  
  /// <summary>
  /// A factory for server managers exported through extensions.
  /// </summary>
  public interface IServerManagerFactory
  {
    /// <summary>
    /// Gets an instance of a server manager by ID and a server resource provider
    /// </summary>
    /// <param name="id">the extension ID for the server manager</param>
    /// <param name="serverResourceProvider">the server resource provider</param>
    /// <param name="platformProperties">the platform properties for the current platform</param>
    /// <returns>an instance of the server manager</returns>
    ServerManagerBase GetById(string id, ServerResourceProviderBase serverResourceProvider, PlatformProperties platformProperties);


    /// <summary>
    /// Returns the instance previously obtained from <see cref="GetById"/> to the factory.
    /// </summary>
    /// <param name="instance">the server manager to return to the factory</param>
    void Release(ServerManagerBase instance);
  }
}
