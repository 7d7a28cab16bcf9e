/*
 * Base user control for a unit panel, with overridable data file lists, board device and stop
 * flag. The overload that takes device paths ignores them and calls the parameterless refresh,
 * which does nothing here. A subclass that overrides only the parameterless refresh is therefore
 * reached through both overloads.
 */
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.UI
{
    public class IndividualUnitControl : UserControl
    {
        public virtual IDataVector[] DataFilesI { get; set; }
        public virtual IDataVector[] DataFilesQ { get; set; }

#pragma warning disable CA1716 // Identifiers should not match keywords
        public virtual void RefreshEvalBoards()
        {
        }
#pragma warning restore CA1716 // Identifiers should not match keywords

        public virtual void RefreshEvalBoards(string[] connectedDevicePaths)
        {
            RefreshEvalBoards();
        }

        public virtual EvalBoardDeviceUserControl EvalBoardDevice { get; set; }

        public virtual bool StopCommunicating { get; set; }

    }
}
