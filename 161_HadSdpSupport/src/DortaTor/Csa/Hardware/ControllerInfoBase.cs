using DortaTor.Csa.Hardware.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DortaTor.Csa.Hardware
{
    /// <summary>
    /// Subclasses write through the Modifiable* tables; other callers should get only the read-only
    /// views.
    /// </summary>
    internal abstract class ControllerInfoBase : IModifiableControllerInfo
    {
        /// <summary>
        /// Keyed per item, like the other two tables, with no check that their keys match.
        /// </summary>
        public virtual Dictionary<string, string> ModifiableLastLoadedImageFilePath { get; } = new Dictionary<string, string>();

        public virtual Dictionary<string, string> ModifiableLastLoadedImageVersion { get; } = new Dictionary<string, string>();

        public virtual Dictionary<string, string> ModifiableOverridenImageFilePath { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Calls the virtual Modifiable* getters from the constructor, so a subclass override runs
        /// before the subclass constructor body; an override must return its dictionary without
        /// relying on subclass fields set there.
        /// </summary>
        protected ControllerInfoBase()
        {
            // Each read-only view wraps the dictionary fetched here and is fixed for the object's
            // life, so later changes to that same dictionary show through, but a different
            // instance returned by an override later would not.
            LastLoadedImageFilePath = new ReadOnlyDictionary<string, string>(ModifiableLastLoadedImageFilePath);
            LastLoadedImageVersion = new ReadOnlyDictionary<string, string>(ModifiableLastLoadedImageVersion);
            OverridenImageFilePath = new ReadOnlyDictionary<string, string>(ModifiableOverridenImageFilePath);
        }

        /// <summary>
        /// Image File Path used for loading on to the controller. 
        /// Modifiable collection <see cref="ModifiableLastLoadedImageFilePath"/> is available for populating the paths from the child classes.
        /// </summary>
        /// <value>
        /// File path from where the image is loaded on to the controller.
        /// </value>
        public ReadOnlyDictionary<string, string> LastLoadedImageFilePath { get; }

        /// <summary>
        /// The unencoded version number found in the image that is loaded on to the controller.
        /// Child classes populate this field based on the logic specific for the controller.
        /// If the version cannot be determined - <see cref="string.Empty"/>.
        /// </summary>
        /// <value>
        /// The unencoded version number found in the image that is loaded on to the controller.
        /// Modifiable collection <see cref="ModifiableLastLoadedImageVersion"/> is available for populating the version from the child classes.
        /// </value>
        public ReadOnlyDictionary<string, string> LastLoadedImageVersion { get; }

        /// <summary>
        /// Image File Path overriden for loading on to the controller.
        /// Modifiable collection <see cref="ModifiableOverridenImageFilePath"/> is available for populating the paths from the child classes.
        /// </summary>
        /// <value>
        /// File path from where the image is loaded on to the controller.
        /// </value>
        public ReadOnlyDictionary<string, string> OverridenImageFilePath { get; }
    }
}
