namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Service that displays message boxes.
    /// </summary>
    public interface IMessageBoxService
    {
        /// <summary>
        /// Shows the message box with the parameters specified.
        /// </summary>
        /// <param name="parameters">The <see cref="MessageBoxParameters"/> used to configure the message box.</param>
        /// <returns>The <see cref="MessageBoxResult"/> containing what the user clicked when the dialog closed.</returns>
        MessageBoxResult ShowMessageBox(MessageBoxParameters parameters);
    }
	
    /// <summary>
    /// Yes through DontSave start at 6, so Ok and Cancel sit at 1 and 2 with a gap between.
    /// </summary>
    public enum MessageBoxResult
    {
        None,
        Ok,
        Cancel,
        /// <summary>
        /// These numbers must stay fixed if results are compared or stored as integers.
        /// </summary>
        Yes = 6,
        No = 7,
        Save = 8,
        DontSave = 9,

        // The spelling the plug-ins and views use.
        OK = Ok
    }
	
    /// <summary>
    /// Specifies the buttons that are displayed on a message box.
    /// </summary>
    public enum MessageBoxButton
    {
        /// <summary>
        /// The message box displays an OK button.
        /// </summary>
        Ok,

        /// <summary>
        /// The message box displays OK and Cancel buttons.
        /// </summary>
        OkCancel,

        /// <summary>
        /// The message box displays Yes, No and Cancel buttons.
        /// </summary>
        YesNoCancel = 3,

        /// <summary>
        /// The message box displays Yes and No buttons.
        /// </summary>
        YesNo = 4,

        /// <summary>
        /// The message box displays Save, Don't Save and Cancel buttons.
        /// </summary>
        SaveDontSaveCancel = 5,

        // The spellings the plug-ins and views use.
        OK = Ok,
        OKCancel = OkCancel,

        // A notice with no choice to make: it is acknowledged with OK.
        None = Ok
    }

    /// <summary>
    /// Specifies the icon that is displayed on a message box.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "The enumeration constants are not intended to be combined.")]
    public enum MessageBoxImage
    {
        /// <summary>
        /// The message box does not contain any image.
        /// </summary>
        None = 0,

        /// <summary>
        /// The message box displays an X in a red circle.
        /// </summary>
        Error = 16,

        /// <summary>
        /// The message box displays a green question mark on a balloon.
        /// </summary>
        Question = 32,

        /// <summary>
        /// The message box displays an exclamation point in a yellow triangle.
        /// </summary>
        Warning = 48,

        /// <summary>
        /// The message box displays a lower case i in a blue balloon.
        /// </summary>
        Information = 64
    }
}
