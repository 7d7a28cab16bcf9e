namespace DortaTor.Csa.DeviceApiSupport
{
  #region USING DIRECTIVES
  
  using EvalClient;
  
  #endregion USING DIRECTIVES
  
  /// <summary>
  /// An interface for managed objects that adjust the platform
  /// </summary>
  public interface IPlatformUpdater
  {
    /// <summary>
    /// Performs the actual updating, if needed. The method can modify the platform, specifically the
    /// platform's children pass to it through the <paramref name="clientWrapper"/> parameter.
    /// 
    /// The method can also requesting restart of the object that supports it by setting the <paramref name="restartRequired"/>
    /// method.
    /// </summary>
    /// <param name="clientWrapper">the platform wrapper</param>
    /// <param name="restartRequired">[OUT] if true is returned, restart is requested</param>
    void UpdatePlatform(IClientWrapper<BasePlatform> clientWrapper, out bool restartRequired);
  }
}
