#region Using Directives

using DortaTor.Csa.UI.Controls;

#endregion

namespace DortaTor.Csa.Evaluation.Boards
{
    /// <summary>
    /// Implemented by components that offer a hardware monitor command.
    /// </summary>
    public interface IHasHwMonitorCommand
    {
        /// <summary>
        /// Gets the hardware monitor command.
        /// </summary>
        /// <value>The hardware monitor command.</value>
        Command HwMonitorCommand { get; }
    }
}
