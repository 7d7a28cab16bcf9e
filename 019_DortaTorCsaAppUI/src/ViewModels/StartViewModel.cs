/*
 * Combines the start page from a session view model and an attached-hardware view model. It
 * rejects null for either and exposes both unchanged.
 */
using DortaTor.Csa.Hardware.UI.ViewModels;

namespace DortaTor.Csa.App.UI.ViewModels
{
    public class StartViewModel : ViewModelBase
    {
        #region Constructor
        public StartViewModel(StartSessionViewModel startSessionVM, AttachedHardwareViewModel attachedHardwareVM)
        {
            ValidationExtensions.AssertNotNull(startSessionVM, nameof(startSessionVM));
            ValidationExtensions.AssertNotNull(attachedHardwareVM, nameof(attachedHardwareVM));

            this.startSessionVM = startSessionVM;
            this.attachedHardwareVM = attachedHardwareVM;
        }
        #endregion

        #region Public Members

        public StartSessionViewModel StartSessionVM
        {
            get { return this.startSessionVM; }
        }

        public AttachedHardwareViewModel AttachedHardwareVM
        {
            get { return this.attachedHardwareVM; }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Assigned only in the constructor and never replaced, so the exposed view models are
        /// fixed for this instance's lifetime.
        /// </summary>
        private StartSessionViewModel startSessionVM;
        private AttachedHardwareViewModel attachedHardwareVM;
        #endregion
    }
}
