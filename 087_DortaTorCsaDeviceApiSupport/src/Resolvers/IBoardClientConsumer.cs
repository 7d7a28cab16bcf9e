namespace DortaTor.Csa.DeviceApiSupport.Resolvers
{
  /// <summary>
  /// An interface for an object that consumes a board client resolver
  /// </summary>
  public interface IBoardClientConsumer
  {
    #region Properties
    /// <summary>
    /// Retrieves the board client resolver
    /// </summary>
    IBoardClientResolver ClientResolver { get; }
    #endregion Properties
  }
}
