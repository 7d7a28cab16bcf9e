/*
 * Contract for a settings control that raises an event when settings change.
 */
using System;

namespace DortaTor.Csa.Analysis.Interfaces
{
    public interface ISettingsControlBase
    {
        event EventHandler NotifySettingsChanged;
    }
}
