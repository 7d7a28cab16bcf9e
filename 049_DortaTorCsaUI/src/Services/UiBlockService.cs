using System;

using System.Windows;
using System.Windows.Threading;

using DortaTor.Csa;

namespace DortaTor.Csa.UI.Services
{
  /// <summary>
  /// Provides an service implementation that can be used to block the user interface
  /// such that no interactions can occur while a set of actions are being performed.
  /// </summary>
  public class UiBlockService : IUiBlockService
  {
    /// <summary>
    /// Blocks the UI from further user interaction.
    /// </summary>
    ///
    /// <remarks>
    /// <para>This service assumes that all UI related tasks are performed on a single
    /// UI Thread. Thus it should significantly reduce the risk of corruption whether
    /// being used synchronously or asynchronously.</para>
    /// </remarks>
    public void BlockUi()
    {
      // Queued rather than run inline, so blocking happens in order with other UI work and this
      // method may be called from any thread; the windows are not yet disabled when it returns.
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.BlockUiDelegate));
    }

    /// <summary>
    /// Unblocks the UI allowing user interaction.
    /// </summary>
    public void UnblockUi()
    {
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.UnBlockUiDelegate));
    }

    private static void EnableWindows(bool enable)
    {
      foreach (Window window in Application.Current.Windows)
      {
        window.IsEnabled = enable;
      }
    }

    #region Delegates

    private WaitCursor waitCursor;
    private readonly object lockObject = new object();

    private void BlockUiDelegate()
    {
      // A second block before an unblock keeps the existing cursor, so one unblock always restores
      // it.
      if (this.waitCursor == null)
      {
        this.waitCursor = new WaitCursor();
      }

      EnableWindows(false);
    }

    private void UnBlockUiDelegate()
    {
      EnableWindows(true);

      // Unblock may run with no prior block, so a null cursor is skipped.
      this.waitCursor.RunIfNotNull(wc =>
      {
        wc.Dispose();
        return;
      });
      this.waitCursor = null;
    }

    #endregion
  }
}
