/*
 * Exposes the WPF window's native handle, creating it first via EnsureHandle so it exists even
 * before the window is shown.
 */
using System;
using System.Windows.Interop;

namespace DeviceViewDesigner.DataObjects
{
    public class EmbeddableWindow : System.Windows.Window
    {
        public IntPtr Handle
        {
            get
            {
                WindowInteropHelper helper = new WindowInteropHelper(this);
                helper.EnsureHandle();
                return new WindowInteropHelper(this).Handle;
            }
        }
    }
}
