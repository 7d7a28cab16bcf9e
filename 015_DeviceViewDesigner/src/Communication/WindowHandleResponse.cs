using DortaTor.Csa;

namespace DeviceViewDesigner.Communication
{
    /// <summary>
    ///  A response for a GST_FETCH_WINDOW_HANDLES request.
    /// </summary>
    /// <remarks>
    ///  When the Device View Designer (DVD) resides inside Generic System Tuner (GST),
    ///  this object is used to communicate with GST the window handles (logical Win32
    ///  references) of the instances of the DVD main window and Generic System Toolbox
    ///  window.  The response sent should correspond to the request received.
    /// </remarks>
    public class WindowHandleResponse
    {
        /// <summary>
        /// Success response; both handles must be positive, so the -1 used by the error form never
        /// appears here.
        /// </summary>
        public WindowHandleResponse(int mainWindowHandle, int toolWindowHandle)
        {
            mainWindowHandle.AssertGreaterThan(0, nameof(mainWindowHandle));
            toolWindowHandle.AssertGreaterThan(0, nameof(toolWindowHandle));

            MainWindowHandle = mainWindowHandle;
            ToolWindowHandle = toolWindowHandle;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Error response; the message must be non-empty and both handles are set to -1 to mark
        /// failure.
        /// </summary>
        public WindowHandleResponse(string errorMessage)
        {
            errorMessage.AssertNotNullOrEmpty(nameof(errorMessage));

            MainWindowHandle = -1;
            ToolWindowHandle = -1;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Parameterless constructor for XML deserialization; it skips the checks, so ErrorMessage
        /// stays null until the reader sets it.
        /// </summary>
        public WindowHandleResponse()
        {
        }

        // The window handle (Win32 identifier) of the Device View Designer TAB instance
        public int MainWindowHandle { get; set; }

        // The window handle (Win32 identifier) of the Generic System Toolbar TAB instance
        public int ToolWindowHandle { get; set; }

        public string ErrorMessage { get; set; }

        public static WindowHandleResponse Deserialize(string xml)
        {
            xml.AssertNotNullOrEmpty(nameof(xml));

            var windowHandles = xml.DeserializeFromXmlString<WindowHandleResponse>();

            return windowHandles;
        }

        /// <summary>
        /// Returns the XML as a single line with one trailing newline, so the newline can delimit
        /// messages on the channel.
        /// </summary>
        public string Serialize()
        {
            // Removing tabs and line breaks also removes any inside ErrorMessage text.
            var xml = this.SerializeToXmlString();
            "\r,\n,\t".Split(',').ForEach(c => xml = xml.Replace(c, string.Empty));

            return xml + "\n";
        }
    }
}
