using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

namespace DortaTor.Csa.UI.Services
{
  /// <summary>
  /// User interface wait cursor utility.
  /// </summary>
  public class WaitCursor : IDisposable
  {
    /// <summary>
    /// Shared by all instances and guarded by locking the list itself; the order of entries is the
    /// order of creation.
    /// </summary>
    private static readonly List<WaitCursor> CursorStack = new List<WaitCursor>();
    private Cursor previous;

    /// <summary>Initializes a new instance of the <see cref="WaitCursor" /> class to display an busy cursor.
    /// </summary>
    public WaitCursor() : this(false)
    {
    }

    /// <summary>Initializes a new instance of the <see cref="WaitCursor" /> class.</summary>
    /// <param name="background">true if the application has a background task; otherwise, false.</param>
    public WaitCursor(bool background)
    {
      lock (WaitCursor.CursorStack)
      {
        // Saved so disposal can put back whatever cursor was showing before this one.
        this.previous = Mouse.OverrideCursor;
        WaitCursor.CursorStack.Add(this);
        if (background)
        {
          Mouse.OverrideCursor = Cursors.AppStarting;
        }
        else if (Application.Current != null && Application.Current.Dispatcher.Thread.ManagedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId)
        {
          Mouse.OverrideCursor = Cursors.AppStarting;
        }
        else
        {
          Mouse.OverrideCursor = Cursors.Wait;
        }
      }
    }

    /// <summary>Releases all resource used by the <see cref="WaitCursor" /> object.</summary>
    /// <remarks>Call <see cref="Dispose()" /> when you are finished using the <see cref="WaitCursor" />. The
    /// <see cref="Dispose()" /> method leaves the <see cref="WaitCursor" /> in an unusable state. After
    /// calling <see cref="Dispose()" />, you must release all references to the <see cref="WaitCursor" /> so the garbage
    /// collector can reclaim the memory that the <see cref="WaitCursor" /> was occupying.</remarks>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        lock (WaitCursor.CursorStack)
        {
          int index = CursorStack.IndexOf(this);
          if (index < 0)
          {
            // Already disposed or never added, so a second Dispose does nothing.
            return;
          }

          if (CursorStack.Count == index + 1)
          {
            // Only the newest entry owns the visible cursor, so only it restores its saved cursor.
            CursorStack.RemoveAt(index);
            Mouse.OverrideCursor = this.previous;
          }
          else
          {
            // Disposing out of order hands this entry's saved cursor to the next one, so when that
            // one is released the cursor goes back to the state from before this entry.
            CursorStack[index + 1].previous = this.previous;
            CursorStack.RemoveAt(index);
          }
        }
      }
    }
  }
}
