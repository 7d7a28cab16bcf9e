namespace DortaTor.Csa.DeviceApiSupport
{
  /// <summary>
  /// An interface for instances that initialize clients and need a callback
  /// when a client is being added through the plug-in framework
  /// </summary>
  public interface IClientInitializer
  {
    /// <summary>
    /// A method that gets invoked by the managed object factory right after the client is instantiated
    /// </summary>
    /// <param name="clientWrapper">A proxy object for the client just created by the factory</param>
    void InitializeClient(IClientWrapper<object> clientWrapper);
  }
}
