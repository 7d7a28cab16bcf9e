using System;

using System.Windows;

using DortaTor.Csa.Events;

namespace DortaTor.Csa.UI.Services
{
  /// <summary>
  /// UI Safe ed event mediator.
  /// </summary>
  public class UISafeEventMediator : EventMediator
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DortaTor.Csa.UI.Services.UISafeEventMediator"/> class.
    /// </summary>
    /// <param name="preferSynchronous">If set to <c>true</c> prefer synchronous.</param>
    public UISafeEventMediator(bool preferSynchronous)
    {
      this.PreferSynchronous = preferSynchronous;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DortaTor.Csa.UI.Services.UISafeEventMediator"/> class.
    /// </summary>
    public UISafeEventMediator()
      : this(false)
    {
    }

    /// <summary>
    /// Gets a value indicating if this instance is prefer synchronous.
    /// </summary>
    /// <value><c>true</c> if this instance is prefer synchronous; otherwise, <c>false</c>.</value>
    public bool PreferSynchronous { get; private set; }

    /// <summary>
    /// Does the raise handler.
    /// </summary>
    /// <returns>The raise handler.</returns>
    /// <param name="handler">Handler.</param>
    /// <param name="sender">Sender.</param>
    /// <param name="eventArgs">Event arguments.</param>
    /// <typeparam name="TEventArgs">The 1st type parameter.</typeparam>
    protected override void DoRaiseHandler<TEventArgs>(EventHandlerObject<TEventArgs> handler, object sender, TEventArgs eventArgs)
    {
      var dispatcher = Application.Current.Dispatcher;
      // Compares managed thread ids to decide whether the handler can run here directly.
      var offUiThread = dispatcher.Thread.ManagedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId;
      if (offUiThread)
      {
        if (this.PreferSynchronous)
        {
          // Re-enters this method on the UI thread, where the id check then succeeds and the base
          // raise runs; the caller waits for the handler to finish.
          Application.Current.Dispatcher.Invoke(new Action<EventHandlerObject<TEventArgs>, object, TEventArgs>(this.DoRaiseHandler), new object[] { handler, sender, eventArgs });
        }
        else
        {
          // Queues the same re-entry and returns at once, so handlers run later and in dispatcher
          // order.
          Application.Current.Dispatcher.BeginInvoke(new Action<EventHandlerObject<TEventArgs>, object, TEventArgs>(this.DoRaiseHandler), new object[] { handler, sender, eventArgs });
        }
      }
      else
      {
        base.DoRaiseHandler(handler, sender, eventArgs);
      }
    }
  }
}
