namespace DortaTor.Csa.DeviceApiSupport.Resources
{
  /// <summary>
  /// An interface for a Data Collector GUI account password provider.
  /// </summary>
  public interface ICredentialProvider
  {
    #region Properties
    /// <summary>
    /// Retrieves the DC GUI account username
    /// </summary>
    string Username { get; }


    /// <summary>
    /// Retrieves the DC GUI account password
    /// </summary>
    string Password { get; }
    #endregion Properties
  }
}
