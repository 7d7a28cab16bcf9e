namespace DortaTor.Csa.Hardware.UI.ViewModels
{
    using System.Windows.Input;

    /// <summary>
    /// Interface for classes that can update the firmware of a platform.
    /// </summary>
    public interface IPlatformUpdaterViewModel
    {
        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>
        /// The controller.
        /// </value>
        DortaTor.Csa.Hardware.Interfaces.IController Controller { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has platform update command.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has platform update command; otherwise, <c>false</c>.
        /// </value>
        bool HasPlatformUpdateCommand { get; }

        /// <summary>
        /// Gets the platform update command.
        /// </summary>
        /// <value>
        /// The platform update command.
        /// </value>
        ICommand PlatformUpdateCommand { get; }
    }
}
