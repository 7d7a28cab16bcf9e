/*
 * Gives controllers that a subclass recognises as device API boards a virtual platform provider in
 * place of real hardware. Setup checks the controller's component info, builds a
 * StandardPlatformProvider in virtual mode from the shared services and fallback board type, runs
 * one Connect/Disconnect cycle on it, and then installs it as the controller's virtual interface.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.DeviceApiSupport
{
    public abstract class DeviceApiControllerVirtualizer : ControllerVirtualizerBase
    {
        #region Private Fields

        private readonly PlatformProviderServices platformProviderServices;
        private readonly string fallbackBoardType;

        #endregion

        #region Virtualization methods

        protected abstract bool IsDeviceApiController(BoardInfo boardInfo);

        #endregion

        #region Constructors

        /// <summary>
        /// Neither argument is checked here; both are stored as given and used only when Setup
        /// builds a provider.
        /// </summary>
        protected DeviceApiControllerVirtualizer(PlatformProviderServices platformProviderServices, string fallbackBoardType)
        {
            this.platformProviderServices = platformProviderServices;
            this.fallbackBoardType = fallbackBoardType;
        }

        #endregion

        #region Public Methods

        public override void Setup(IVirtualizableController controller)
        {
            // Controllers whose component info is not a BoardInfo, or that IsDeviceApiController
            // rejects, are left untouched.
            if (controller.ControllerComponentInfo is BoardInfo boardInfo && IsDeviceApiController(boardInfo))
            {
                var resourceProvider = new Resources.NullResourceProvider(boardInfo.HardwareId);
                var validationMessageProvider = Validation.ValidationMessageService.OpenProvider(boardInfo.HardwareId);

                var platformProvider = new StandardPlatformProvider(platformProviderServices, resourceProvider, validationMessageProvider)
                {
                    IsVirtualMode = true,
                    FallbackBoardType = fallbackBoardType
                };

                // The provider goes through one full Connect then Disconnect before
                // SetVirtualInterface, so the controller receives it already disconnected.
                platformProvider.Connect();
                platformProvider.Disconnect();

                controller.SetVirtualInterface(platformProvider);
            }
        }

        #endregion
    }
}
