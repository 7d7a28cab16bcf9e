/*
 * Registers clock hardware components with a Castle Windsor container: five protocol handlers (SPI
 * and I2C write-read, GPIO direction, write and read) all exposed as ProtocolHandler, plus a
 * finder for clock controllers. Windsor calls Install, which does the handler registrations first
 * and then the finder.
 */
using System;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.ClockSupport;
using DortaTor.Csa.Hardware.ClockSupport.Protocol;
namespace DortaTor.Csa.App.Installers
{
    #region Using Directives

    using DortaTor.Csa.Hardware;
    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.SubSystems.Configuration;
    using Castle.Windsor;

    #endregion

    public sealed class ClockHardwareInstaller : IWindsorInstaller
    {

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            this.InstallProtocolHandlers(container);
            // With a transient lifestyle, each resolve of IControllerFinder builds a new
            // ClockControllerFinder, while the handlers keep Windsor's default singleton
            // lifestyle.
            container.Register(Component.For<IControllerFinder>().ImplementedBy<ClockControllerFinder>().LifeStyle.Transient);
        }

        /// <summary>
        /// All five handlers share the ProtocolHandler service, so their names are what tell them
        /// apart. Windsor rejects a second component with a name it already holds, so each
        /// "ClockController." plus ComponentName() result must differ.
        /// </summary>
        private void InstallProtocolHandlers(IWindsorContainer container)
        {
            // SPI
            container.Register(Component.For<ProtocolHandler>().ImplementedBy<ClockSpiWriteReadHandler>().Named(String.Concat("ClockController.", typeof(ClockSpiWriteReadHandler).ComponentName())));

            // I2C
            container.Register(Component.For<ProtocolHandler>().ImplementedBy<ClockI2CWriteReadHandler>().Named(String.Concat("ClockController.", typeof(ClockI2CWriteReadHandler).ComponentName())));

            // GPIO
            container.Register(Component.For<ProtocolHandler>().ImplementedBy<ClockGpioDirectionHandler>().Named(String.Concat("ClockController.", typeof(ClockGpioDirectionHandler).ComponentName())));
            // GPIO is split into separate direction, write and read handlers, each under its own
            // name.
            container.Register(Component.For<ProtocolHandler>().ImplementedBy<ClockGpioWriteHandler>().Named(String.Concat("ClockController.", typeof(ClockGpioWriteHandler).ComponentName())));
            container.Register(Component.For<ProtocolHandler>().ImplementedBy<ClockGpioReadHandler>().Named(String.Concat("ClockController.", typeof(ClockGpioReadHandler).ComponentName())));
        }
    }
}
