namespace DortaTor.Csa.DeviceApiSupport.Factories
{
  #region USING DIRECTIVES
  
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Diagnostics.Contracts;
  
  using Csa.Plugins.Extensions;
  
  using EvalClient;
  
  using Peitho;
  
  #endregion USING DIRECTIVES
  
  /// <summary>
  /// An extension point that wraps a client factory.
  /// </summary>
  /// <typeparam name="T">the type of the client</typeparam>
  public sealed class ClientExtensionPoint<T> : ExtensionPoint, IClientFactory<T>
    where T : class
  {
    #region Fields
    
    private readonly IExtensionProcessor extensionProcessor;
    private readonly IClientFactory<T> wrappedFactory;
    #endregion Fields

    #region Constructors
    /// <summary>
    /// Creates a client extension point that wraps another client factory,
    /// allowing the client factory to be replaced through the extension point.
    /// </summary>
    /// <param name="wrappedFactory">the wrapped client factory</param>
    /// <param name="extensionProcessor">a processor for additional work to be performed when extensions are present or removed</param>
    public ClientExtensionPoint(IClientFactory<T> wrappedFactory, IExtensionProcessor extensionProcessor)
      : base (typeof (T))
    {
      // Both dependencies are checked before being stored, so later calls can use them without
      // null checks.
      wrappedFactory.AssertNotNull("wrappedFactory");
      extensionProcessor.AssertNotNull("extensionProcessor");

      this.wrappedFactory = wrappedFactory;
      this.extensionProcessor = extensionProcessor;
    }


    /// <summary>
    /// Creates a client extension point that wraps another client factory,
    /// allowing the client factory to be replaced through the extension point.
    /// </summary>
    /// <param name="wrappedFactory">the wrapped client factory</param>
    public ClientExtensionPoint(IClientFactory<T> wrappedFactory)
      : this(wrappedFactory, new EmptyExtensionProcessor())
    {      
    }
    #endregion Constructors

    #region Methods
    #region ExtensionPoint
    /// <inheritdoc />
    protected override void DoProcess(Extension extension)
    {
      extensionProcessor.ProcessExtension(extension);
    }


    /// <inheritdoc />
    protected override bool DoRemoveExtension(Extension extension)
    {
      // Removal always reports success, whatever the processor does with the extension.
      extensionProcessor.RemoveExtension(extension);
      return true;
    }
    #endregion ExtensionPoint

    #region IClientFactory
    /// <inheritdoc />
    public T GetById(string id, ExecutionContextBase executionContext)
    {
      // Stays null when the extension list is empty, which leads to the exception below.
      T client = null;

      foreach (Extension extension in Extensions)
      {
        // Extensions are matched by client type id with an ordinal, case-sensitive comparison, and
        // the first match wins. The wrapped factory is then asked for the extension's own id, not
        // the requested id.
        if (extension.Implementation.GetClientTypeId().Equals(id, StringComparison.InvariantCulture))
        {
          client = wrappedFactory.GetById(extension.ExtensionId, executionContext);
          break;
        }
      }

      // A null client means either that no extension matched or that the wrapped factory returned
      // null for the match. Both cases surface as the same exception, so callers never receive
      // null.
      if (client == null)
      {
        throw new ComponentCreationException("The " + typeof (T).FullName + " client given by id \"" + id +
                                             "\" could not be found. Please verify you have the correct plug-in installed and that the plug-in contains the correct client extension in its extension file.");
      }

      return client;
    }


    /// <inheritdoc />
    public void Release(T instance)
    {
      try
      {
        // Only ObjectDisposedException is swallowed. Any other failure from the wrapped factory
        // still reaches the caller.
        wrappedFactory.Release(instance);
      }
      catch (ObjectDisposedException)
      {
        // The underlying factory may already be disposed due to replacement via an extension. This can
        // be considered a benign scenario, hence we silence this exception here.
      }
    }
    #endregion IClientFactory
    #endregion Methods
  }

}
