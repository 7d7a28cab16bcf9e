namespace DortaTor.Csa.DeviceApiSupport.Resolvers
{
  /// <summary>
  /// An interface for an object that consumes a chip client resolver
  /// </summary>
  public interface IChipClientConsumer
  {
    #region Properties
    /// <summary>
    /// Retrieves the chip client resolver
    /// </summary>
    IChipClientResolver ClientResolver { get; }
    #endregion Properties
  }
}
