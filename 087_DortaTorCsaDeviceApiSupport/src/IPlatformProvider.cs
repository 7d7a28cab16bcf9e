namespace DortaTor.Csa.DeviceApiSupport
{
  #region USING DIRECTIVES
  
  using System;
  
  using EvalClient;
  
  #endregion USING DIRECTIVES
  
  /// <summary>
  /// An interface for an underlying platform provider, e.g. for automation
  /// </summary>
  public interface IPlatformProvider
  {
    #region Events
    /// <summary>
    /// An event that fires whenever the platform owned by the provider gets changed
    /// </summary>
    event EventHandler PlatformChanged;
    #endregion Events

    #region Properties
    /// <summary>
    /// Retrieves whether the platform is connected to its hardware
    /// </summary>
    bool IsConnected { get; }


    /// <summary>
    /// Retrieves the platform
    /// </summary>
    IClientWrapper<BasePlatform> PlatformWrapper { get; }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Connects the platform
    /// </summary>
    void Connect();


    /// <summary>
    /// Disconnects the platform
    /// </summary>
    void Disconnect();


    /// <summary>
    /// Forwards the result of the provider's platform's <see cref="BasePlatform.TryGetInterface{T}" /> method
    /// </summary>
    /// <typeparam name="T">the type of the interface to try to get</typeparam>
    /// <param name="target">the target interface</param>
    /// <returns>true if the interface exists (was successfully gotten), false otherwise</returns>
    bool TryGetInterface<T>(out T target) where T : class;
    #endregion Methods
  }
}
