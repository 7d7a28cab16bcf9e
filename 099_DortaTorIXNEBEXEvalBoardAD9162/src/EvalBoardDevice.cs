using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    /// <summary>
    /// Encapsulate features of an evaluation board
    /// </summary>
    public abstract class EvalBoardDevice
    {
        /// <summary>
        /// Gets a value indicating whether [supports external sysref].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports external sysref]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool SupportsExternalSysref { get; }

        /// <summary>
        /// Configure mapping between logical and physical lanes of JESD204b core.
        /// This eval board takes the lanes out of order.  Utilize the maping capability
        /// in the JESD204Core to account for this.
        /// </summary>
        /// <param name="jesd204Core">The JESD204b core used for configuration.</param>
        public abstract void ConfigureJESDLanes(IJESD204Core jesd204Core);

        /// <summary>
        /// Gets a value indicating whether the autoPLLselect option should appear in the GUI.
        /// Default behavior is to display this option.
        /// </summary>
        /// <value>
        /// <c>true</c> if the option should be shown; otherwise, <c>false</c>.
        /// </value>
        public virtual bool EnableAutoPllSelectOption => true;

        /// <summary>
        /// Gets a value indicating whether the default setting for the autoPLLselect option should be true.
        /// </summary>
        /// <value>
        /// <c>true</c> if the default setting should be true; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IntialAutoPllSelect => true;

        /// <summary>
        /// Gets the number of milliseconds between GUI updates.
        /// </summary>
        /// <value>
        /// The number of milliseconds between GUI updates
        /// </value>
        public virtual int RefreshInterval => 250;
    }
}
