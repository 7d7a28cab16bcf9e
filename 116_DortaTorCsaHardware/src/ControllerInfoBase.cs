namespace DortaTor.Csa.Hardware
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using DortaTor.Csa.Hardware.Interfaces;

    /// <summary>
    /// Base class for IModifiableControllerInfo
    /// </summary>
    internal abstract class ControllerInfoBase : IModifiableControllerInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerInfoBase"/> class.
        /// </summary>
        protected ControllerInfoBase()
        {
            // The read-only views wrap the live dictionaries, so writes through the Modifiable
            // properties show up in them at once.
            this.LastLoadedImageFilePath = new ReadOnlyDictionary<string, string>(this.ModifiableLastLoadedImageFilePath);
            // These run in the base constructor, so a derived override of a Modifiable property is
            // called before the derived constructor has run; it must return a dictionary that is
            // already initialised.
            this.LastLoadedImageVersion = new ReadOnlyDictionary<string, string>(this.ModifiableLastLoadedImageVersion);
            // Each read-only view is bound to the dictionary returned at construction time; a
            // later override returning a different dictionary is not reflected.
            this.OverridenImageFilePath = new ReadOnlyDictionary<string, string>(this.ModifiableOverridenImageFilePath);
        }

        /// <summary>
        /// Last Loaded Image File Path. The paths of the .ldr files only
        /// </summary>
        /// <value>The last loaded image file path.</value>
        public ReadOnlyDictionary<string, string> LastLoadedImageFilePath { get; }

        /// <summary>
        /// Gets the last loaded image version.
        /// </summary>
        /// <value>The last loaded image version.</value>
        public ReadOnlyDictionary<string, string> LastLoadedImageVersion { get; } 

        /// <summary>
        /// Image File paths that are overriden by either Sequence, or execution.
        /// </summary>
        /// <value>The overriden image file path.</value>
        public ReadOnlyDictionary<string, string> OverridenImageFilePath { get; }

        /// <summary>
        /// Last Loaded Image File Path. The paths of the .ldr files only
        /// </summary>
        /// <value>The modifiable last loaded image file path.</value>
        public virtual Dictionary<string, string> ModifiableLastLoadedImageFilePath { get; } = new Dictionary<string, string>();
        /// <summary>
        ///Gets the modifiable last loaded image version.
        /// </summary>
        /// <value>The modifiable last loaded image version.</value>
        public virtual Dictionary<string, string> ModifiableLastLoadedImageVersion { get; } = new Dictionary<string, string>();
        /// <summary>
        /// Image File paths that are overriden by either Sequence, or execution.
        /// </summary>
        /// <value>The modifiable overriden image file path.</value>
        public virtual Dictionary<string, string> ModifiableOverridenImageFilePath { get; } = new Dictionary<string, string>();
    }
}
