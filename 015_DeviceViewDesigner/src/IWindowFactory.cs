using DeviceViewDesigner.DataObjects;

namespace DeviceViewDesigner
{
    /// <summary>
    /// window factory interface definition
    /// </summary>
    public interface IWindowFactory
    {
        /// <summary>
        /// Builds the designer's main and toolbar windows for the given path and extension and
        /// returns their handles.
        /// </summary>
        WindowHandles GetWindows(string path, string extensionId, bool showFileSection);
    }
}
