/*
 * Registers the hardware controller finder and the CSA protocol handlers with a Castle Windsor
 * container. The finder is transient, so each resolution creates a new instance. Each handler is
 * registered as a ProtocolHandler under a name made of a prefix plus a per-type or per-id suffix,
 * so a caller selects one by name rather than by service type. The handlers set no lifestyle, so
 * they take Windsor's default singleton lifestyle.
 */
namespace DortaTor.Csa.App.Installers {
    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.SubSystems.Configuration;
    using Castle.Windsor;
    using System.Linq;

    using DortaTor.Csa.Hardware;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Hardware.SdpSupport;
    using DortaTor.Csa.Hardware.SdpSupport.Protocol;


    /// <summary>
    /// Windsor installer made up only of registration calls; it keeps no state of its own between
    /// installs.
    /// </summary>
    public sealed class SdpHardwareInstaller : IWindsorInstaller {
        /// <summary>
        /// Runs the registrations in order. Windsor rejects a component whose name is already
        /// registered, so a new handler whose resulting name matches an existing one makes this
        /// method fail.
        /// </summary>
        public void Install(IWindsorContainer container, IConfigurationStore store) {
           
            container.Register(
                Component
                .For<IControllerFinder>()
                .ImplementedBy<CsaControllerFinder>()
                .LifeStyle.Transient);
           
            // The virtual finder of this version (SdpSupport.Virtual.VirtualCsaFinder) is 167's VirtualFinder now,
            // which HardwareInstaller registers.

            container.Register(
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaFirmwareCheckHandler>().Named("CsaController." + typeof(CsaFirmwareCheckHandler).ComponentName()),
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaFirmwareLoadHandler>().Named("CsaController." + typeof(CsaFirmwareLoadHandler).ComponentName()),
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaFpgaImageHandler>().Named("CsaController." + typeof(CsaFpgaImageHandler).ComponentName()),
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaFpgaCheckHandler>().Named("CsaController." + typeof(CsaFpgaCheckHandler).ComponentName()));

            // The SPI handlers use the same "CsaController." prefix as the firmware and FPGA
            // handlers above. Splitting them into separate Register calls does not change how they
            // are named or resolved.
            container.Register(
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaSpiWriteHandler>().Named("CsaController." + typeof(CsaSpiWriteHandler).ComponentName()),
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaSpiReadHandler>().Named("CsaController." + typeof(CsaSpiReadHandler).ComponentName()),
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaSpiWriteReadHandler>().Named("CsaController." + typeof(CsaSpiWriteReadHandler).ComponentName()));

            // GPIO, custom-command and FPGA write-read handlers, again under the plain controller
            // prefix.
            container.Register(
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaGpioDirectionHandler>().Named("CsaController." + typeof(CsaGpioDirectionHandler).ComponentName()),
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaGpioWriteHandler>().Named("CsaController." + typeof(CsaGpioWriteHandler).ComponentName()),
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaGpioReadHandler>().Named("CsaController." + typeof(CsaGpioReadHandler).ComponentName()),
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaCustomCommandHandler>().Named("CsaController." + typeof(CsaCustomCommandHandler).ComponentName()),
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaFpgaWriteReadHandler>().Named("CsaController." + typeof(CsaFpgaWriteReadHandler).ComponentName()));

            // Only this handler takes the longer "CsaController.Fpga." prefix, so looking it up
            // with the plain controller prefix plus its component name will not find it.
            container.Register(
                Component
                    .For<ProtocolHandler>()
                    .ImplementedBy<CsaFpgaSpiWriteReadHandler>().Named("CsaController.Fpga." + typeof(CsaFpgaSpiWriteReadHandler).ComponentName()));

            // The controller handlers that the capture boards' sequences run by id, each under its id.
            container.Register(CsaController.BoardHandlers.Select(h => Component.For<ProtocolHandler>().ImplementedBy(h.Value).Named("CsaController." + h.Key.AsIdString())).ToArray<IRegistration>());

        }
    }
}
