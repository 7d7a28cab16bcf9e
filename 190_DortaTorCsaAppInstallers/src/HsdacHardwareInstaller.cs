using System.IO;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.HsdacSupport;
using DortaTor.Csa.Hardware.HsdacSupport.Protocol;
using DortaTor.Csa.Hardware.Interfaces;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace DortaTor.Csa.App.Installers
{
    public sealed class HsdacHardwareInstaller : IWindsorInstaller
    {
        private const string UsbDriverName = @"DortaTor\Evaluation Board Service\DortaTor.IXNEBEX.EvaluationBoards.dll";

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // If the Evaluation Board Service usb driver is not installed in the
            // Program Files directory, then this HSDAC implementation will not work.
            // Therefore, skip the registration of the components.
            string driverFileLocation = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), UsbDriverName);
            // The path depends on the process bitness: a 32-bit process on 64-bit Windows gets the
            // x86 Program Files folder. A driver installed elsewhere counts as missing, and
            // nothing is registered.
            if (!File.Exists(driverFileLocation))
            {
                return;
            }

            // Transient, so every resolve creates a new finder.
            container.Register(Component
                .For<IControllerFinder>()
                .ImplementedBy<HsdacControllerFinder>()
                .LifeStyle.Transient);

            // The handlers are registered under the same ProtocolHandler service. Their names
            // differ only by type, and each keeps the "Hardware.HsdacSupport." prefix that
            // HsdacEvbController's handler manager asks for.
            container.Register(Component
                .For<ProtocolHandler>()
                .ImplementedBy<HsdacSpiWriteReadHandler>()
                .Named(string.Concat("Hardware.HsdacSupport.", typeof(HsdacSpiWriteReadHandler).ComponentName())));

            container.Register(Component
                .For<ProtocolHandler>()
                .ImplementedBy<HsdacGpioWriteHandler>()
                .Named(string.Concat("Hardware.HsdacSupport.", typeof(HsdacGpioWriteHandler).ComponentName())));

            container.Register(Component
                .For<ProtocolHandler>()
                .ImplementedBy<HsdacGpioDirectionHandler>()
                .Named(string.Concat("Hardware.HsdacSupport.", typeof(HsdacGpioDirectionHandler).ComponentName())));
        }
    }
}
