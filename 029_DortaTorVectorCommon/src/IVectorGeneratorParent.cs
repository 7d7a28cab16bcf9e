/*
 * Host for generator controls: receives control clicks with modifier keys, refreshes loaded files,
 * and shares a property dictionary.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DortaTor.Vector.Common
{
    public interface IVectorGeneratorParent
    {
        void ControlClicked(VectorGeneratorControl child, Keys modifierKeys);
        void RefreshLoadedFiles();

        Dictionary<string, object> ExtendedProperties { get; }
    }
}
