using System.Collections.Generic;
using DortaTor.Csa.Hardware.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// A row of the controller restore dialog: a subsystem of the opened session, the compatible
    /// controllers attached now, the one picked for it, and whether to acquire it (or release the subsystem's).
    /// </summary>
    public class ControllerRestoreGridItem : ViewModelBase
    {
        private bool acquire;
        private AttachedHardwareItem selectedAvailableHardware;

        public ControllerRestoreGridItem(bool acquire, bool isEnabled, string subsystemName, AttachedHardwareItem selectedAvailableHardware, IEnumerable<AttachedHardwareItem> availableHardware)
        {
            this.acquire = acquire;
            IsEnabled = isEnabled;
            SubsystemName = subsystemName;
            this.selectedAvailableHardware = selectedAvailableHardware;
            AvailableHardware = new List<AttachedHardwareItem>(availableHardware);
        }

        public bool Acquire
        {
            get => acquire;
            set => SetPropertyValue(ref acquire, value);
        }

        /// <summary>
        /// Gets whether the user may change the row.
        /// </summary>
        public bool IsEnabled { get; }

        public string SubsystemName { get; }

        public IList<AttachedHardwareItem> AvailableHardware { get; }

        public AttachedHardwareItem SelectedAvailableHardware
        {
            get => selectedAvailableHardware;
            set => SetPropertyValue(ref selectedAvailableHardware, value);
        }
    }
}
