/*
 * Registers with a Windsor container the hardware-side components: controller discovery and
 * management, the virtual-device protocol handlers, USB attachment and monitoring UI, a typed
 * factory for platform updater view models, the hardware transactions and the serial and Ethernet
 * settings providers. Registration only records how to build each component, and instances are
 * created when resolved. Two transactions are named through AddStandard, which also writes into
 * the static lookup held by TransactionsInstaller. That lookup rejects a repeated id, so Install
 * can run only once per process.
 */
using System;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport.Factories;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Hardware.UI.Views;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.Hardware.VirtualSupport.Protocol;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.StringConverters;
using Hardware = DortaTor.Csa.Hardware;

namespace DortaTor.Csa.App.Installers
{
    /// <summary>
    /// Installs the common features of supporting hardware.
    /// </summary>
    public sealed class HardwareInstaller : IWindsorInstaller
    {
        #region IWindsorInstaller Members

        /// <summary>
        /// Registers components and subsystems in the <paramref name="container" />.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="store">Configuration information.</param>
        /// <exception cref="ArgumentNullException">container</exception>
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // As a singleton, every consumer that resolves ControllerManager shares one instance
            // and its state.
            container.Register(
                Component.For<ControllerManager>().LifestyleSingleton()
                );

            // One singleton serves both as ExtensionPoint and as AggregateFinder. Other
            // registrations in these installers also expose ExtensionPoint, so a plain Resolve of
            // ExtensionPoint returns only the first registered one, and consumers that need them
            // all must resolve the service as a collection.
            container.Register(
                Component.For<ExtensionPoint, AggregateFinder>().LifestyleSingleton()
                );

            // Seven handlers share the ProtocolHandler service, each under its own key so a caller
            // can resolve a specific one by name. Resolving ProtocolHandler without a key yields
            // the first one registered, the firmware check handler. No lifestyle is set here, so
            // Windsor's default applies unless the handler class declares one.
            container.Register(
                Component.For<ProtocolHandler>().ImplementedBy<FirmwareCheckHandler>().Named("Hardware.VirtualSupport.FirmwareCheck"),
                Component.For<ProtocolHandler>().ImplementedBy<FirmwareLoadHandler>().Named("Hardware.VirtualSupport.FirmwareLoad"),
                Component.For<ProtocolHandler>().ImplementedBy<FpgaImageCheckHandler>().Named("Hardware.VirtualSupport.FpgaImageCheck"),
                Component.For<ProtocolHandler>().ImplementedBy<FpgaImageLoadHandler>().Named("Hardware.VirtualSupport.FpgaImageLoad"),
                Component.For<ProtocolHandler>().ImplementedBy<GpioDirectionHandler>().Named("Hardware.VirtualSupport.GpioDirection"),
                Component.For<ProtocolHandler>().ImplementedBy<GpioReadHandler>().Named("Hardware.VirtualSupport.GpioRead"),
                Component.For<ProtocolHandler>().ImplementedBy<GpioWriteHandler>().Named("Hardware.VirtualSupport.GpioWrite")
                );

            // Another ExtensionPoint, also resolvable as the virtualizer extension point type;
            // being a singleton, both services return the same instance.
            container.Register(
                Component.For<ExtensionPoint, Hardware.Extensions.VirtualizerExtensionPoint>().LifestyleSingleton()
                );

            // This singleton finder is exposed only through IControllerFinder, so it cannot be
            // resolved by its concrete type.
            container.Register(
                Component.For<IControllerFinder>().ImplementedBy<VirtualFinder>().LifestyleSingleton()
                );

            // The key "tool.hardwaremonitor" lets this toolbar be picked by name among other
            // IToolView components, and as a singleton the same toolbar instance is returned each
            // time.
            container.Register(
                Component.For<IToolView>().ImplementedBy<HardwareMonitorToolbar>()
                    .Named("tool.hardwaremonitor")
                    .LifeStyle.Singleton
                );

            // The notifier is forwarded so that the interface and the concrete type resolve to one
            // shared singleton. The view and view models are transient, so each resolve builds a
            // fresh instance and no state carries over between resolves.
            container.Register(
                Component.For<IUsbAttachmentNotifier, Hardware.UI.UsbAttachmentNotifier>().ImplementedBy<Hardware.UI.UsbAttachmentNotifier>()
                    .LifeStyle.Singleton,

                Component.For<AttachedHardwareView>().LifeStyle.Transient,
                Component.For<AttachedHardwareViewModel>().LifeStyle.Transient,

                Component.For<HardwareMonitorViewModel>().LifeStyle.Transient
                );

            // the type factory for platform updater
            container.Register(
               Component.For<ITypeFactory<IPlatformUpdaterViewModel>>()
                        .AsFactory(c => c.SelectedWith(new TypedFactoryNamedComponentSelector()))
               );

            // Each transaction is keyed by the name ComponentName returns for its type.
            // ListAvailableContexts and GetDevices use AddStandard instead, which records that
            // name in the standard-id lookup and returns it. That call throws ArgumentException if
            // the type's simple name is not a StandardTransactionId member or if the id was
            // already added.
            container.Register(
                Component.For<IdentifyTransaction>()
                    .Named(typeof(IdentifyTransaction).ComponentName()),

                Component.For<AcquireControllerTransaction>()
                    .Named(typeof(AcquireControllerTransaction).ComponentName()),

                Component.For<ListHardwarePluginsTransaction>()
                    .Named(typeof(ListHardwarePluginsTransaction).ComponentName()),

                Component.For<ListVirtualPluginsTransaction>()
                    .Named(typeof(ListVirtualPluginsTransaction).ComponentName()),

                Component.For<AddHardwarePluginTransaction>()
                    .Named(typeof(AddHardwarePluginTransaction).ComponentName()),

                Component.For<AddVirtualPluginTransaction>()
                    .Named(typeof(AddVirtualPluginTransaction).ComponentName()),

                Component.For<ListAddedHardwarePluginsTransaction>()
                    .Named(typeof(ListAddedHardwarePluginsTransaction).ComponentName()),

                Component.For<ListAddedVirtualPluginsTransaction>()
                    .Named(typeof(ListAddedVirtualPluginsTransaction).ComponentName()),

                Component.For<RemoveAddedHardwarePluginTransaction>()
                    .Named(typeof(RemoveAddedHardwarePluginTransaction).ComponentName()),

                Component.For<RemoveAddedVirtualPluginTransaction>()
                    .Named(typeof(RemoveAddedVirtualPluginTransaction).ComponentName()),

                Component.For<ListHardwareIdsTransaction>()
                    .Named(typeof(ListHardwareIdsTransaction).ComponentName()),

                Component.For<AddByHardwareIdTransaction>()
                    .Named(typeof(AddByHardwareIdTransaction).ComponentName()),

                Component.For<AddByComponentIdTransaction>()
                    .Named(typeof(AddByComponentIdTransaction).ComponentName()),

                Component.For<RemoveByHardwareIdTransaction>()
                    .Named(typeof(RemoveByHardwareIdTransaction).ComponentName()),

                Component.For<ListAvailableContextsTransaction>()
                    .Named(typeof(ListAvailableContextsTransaction).AddStandard(DortaTor.Csa.Transactions.StandardTransactionId.ListAvailableContexts)),

                Component.For<GetDevicesTransaction>()
                    .Named(typeof(GetDevicesTransaction).AddStandard(DortaTor.Csa.Transactions.StandardTransactionId.GetDevices)),

                Component.For<AcquireFirstControllerTransaction>()
                    .Named(typeof(AcquireFirstControllerTransaction).ComponentName()),

                Component.For<AddAttachedHardwareTransaction>()
                    .Named(typeof(AddAttachedHardwareTransaction).ComponentName()),

                Component.For<ReleaseControllerTransaction>()
                    .Named(typeof(ReleaseControllerTransaction).ComponentName()),

                Component.For<ManuallyAddSubsystemTransaction>()
                    .Named(typeof(ManuallyAddSubsystemTransaction).ComponentName()),

                Component.For<AssertEqualTransaction>()
                    .Named(typeof(AssertEqualTransaction).ComponentName()),

                Component.For<RefreshControllersTransaction>()
                    .Named(typeof(RefreshControllersTransaction).ComponentName())

                );

            // Each configuration is one singleton exposed both as ISettingsProvider and as its
            // concrete type. Code asking for SerialPortConfiguration and code enumerating all
            // settings providers therefore see the same object.
            container.Register(
                Component.For<ISettingsProvider, SerialPortConfiguration>().ImplementedBy<SerialPortConfiguration>()
                    .LifeStyle.Singleton,
                Component.For<ISettingsProvider, EthernetServerConfiguration>().ImplementedBy<EthernetServerConfiguration>()
                    .LifeStyle.Singleton
                );
        }

        #endregion
    }
}
