namespace DortaTor.Csa.DeviceApiSupport.Resolvers
{
  /// <summary>
  /// An interface for consumers of wrappers that do the actual instantiation.
  /// To be used by managed objects.
  /// </summary>
  /// <typeparam name="TParent">the type of the parent client the resolver can accept</typeparam>
  public interface IClientResolver <in TParent> where TParent : class
  {
    #region Properties
    /// <summary>
    /// A setter/getter for an index representing the client resolver's position with respect to other client resolvers under a
    /// common <see cref="IClientProvider{TClient}"/>.
    /// </summary>
    int Index { get; set; }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Resolves this client
    /// </summary>
    /// <param name="parentWrapper">the parent client wrapper</param>
    void Resolve(IClientWrapper<TParent> parentWrapper);
    #endregion Methods
  }
}
