/*
 * Carries a main-view handle, a toolbar handle and a close-query callback; equality and hashing
 * consider only the two handles, so the callback never affects comparisons.
 */
using System;
using DortaTor.Csa;

namespace DeviceViewDesigner.DataObjects
{
    public class WindowHandles
    {
        private readonly Func<bool> queryCloseFunction;

        /// <summary>
        /// Without a callback, QueryClose always returns true.
        /// </summary>
        public WindowHandles(IntPtr deviceViewDiesgnerHandle, IntPtr toolbarHandle)
            : this(deviceViewDiesgnerHandle, toolbarHandle, () => true)
        {

        }

        public WindowHandles(IntPtr deviceViewDiesgnerHandle, IntPtr toolbarHandle, Func<bool> queryClose)
        {
            queryClose.AssertNotNull(nameof(queryClose));
            MainViewHandle = deviceViewDiesgnerHandle;
            ToolbarHandle = toolbarHandle;
            queryCloseFunction = queryClose;
        }

        public IntPtr MainViewHandle { get; private set; }
        public IntPtr ToolbarHandle { get; private set; }

        /// <summary>
        /// Formats as main then toolbar, comma-separated, e.g. handles 100 and 200 give "100,200".
        /// </summary>
        public override string ToString()
        {
            return MainViewHandle.ToString() + "," + ToolbarHandle.ToString();
        }

        public bool QueryClose()
        {
            // Runs the callback on every call, so its answer can change over the object's life.
            return queryCloseFunction.Invoke();
        }

        /// <summary>
        /// Two instances with equal handles but different callbacks are equal; null or another type
        /// gives false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var handles = obj as WindowHandles;
            if (handles != null)
            {
                if (MainViewHandle == handles.MainViewHandle && ToolbarHandle == handles.ToolbarHandle)
                {
                    return true;
                }
                
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Combines only the handle hashes, so two instances with equal handles hash alike.
            return MainViewHandle.GetHashCode().CombineHash(ToolbarHandle.GetHashCode());
        }
    }
}
