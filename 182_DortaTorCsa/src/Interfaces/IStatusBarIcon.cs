using System;

namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// An interface indicating an object is a statusbar item.  This is to allow for the enumeration of all devices in which are
    /// designated to be a statusbar item on a flyout.  
    /// </summary>
    public interface IStatusBarIcon
    {
        /// <summary>
        /// Occurs when the message has changed on the status bar.
        /// </summary>
        event EventHandler<EventArgs<string>> MessageChanged;

        /// <summary>
        /// Occurs when the statusbar is reporting an error.
        /// </summary>
        event EventHandler<EventArgs<bool>> HasErrorChanged;

        /// <summary>
        /// Gets the message to report on the flyout.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Gets a value indicating if the statusbar needs to report an error.
        /// </summary>
        bool HasError { get; }
    }
}
