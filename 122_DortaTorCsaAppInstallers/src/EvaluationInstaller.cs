/*
 * Registers the evaluation side of the application in a Castle Windsor container. This covers the
 * chip, board and register-controller factories, the system, memory-map and device views, the
 * transactions that scripts, macros and the UI create, the diagram blocks, the script tooling and
 * the code generators. Install calls InstallCapture partway through to add the capture, data-file
 * and analysis services. Install only registers components and builds none of them itself, apart
 * from those marked Start(), which Windsor's startable facility may create as soon as their
 * dependencies can be met. Most components are keyed by a name computed from their type, so a
 * caller that asks by name must compute the same name. Windsor rejects a second component under an
 * existing name, so each installer can run once per container, and InstallCapture already runs
 * inside Install.
 */
#pragma warning disable CA1506

using DortaTor.Csa.Boards.Standard;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Custom;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips.Data.Transactions;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Exporters;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Transactions;
using DortaTor.Csa.Evaluation.Data.Importers;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Transactions;
using DortaTor.Csa.Evaluation.Data.UI.ViewProviders;
using DortaTor.Csa.Evaluation.Data.UI.Wizard.Views;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Evaluation.Transactions;
using DortaTor.Csa.Evaluation.UI;
using DortaTor.Csa.Evaluation.UI.Device;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Evaluation.UI.MemoryMap.Transactions;
using DortaTor.Csa.Evaluation.UI.MemoryMap.Views;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Evaluation.UI.Transactions;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Evaluation.UI.ViewProviders;
using DortaTor.Csa.Evaluation.UI.Views;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using Castle.Facilities.Startable;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.App.Installers
{
    /// <summary>
    /// The evaluation implementation of the <see cref="IWindsorInstaller"/>.
    /// </summary>
    [SuppressMessage(
        category: "Microsoft.Maintainability",
        checkId: "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Installs types for the entire application")]
    public sealed class EvaluationInstaller : IWindsorInstaller
    {
        /// <summary>
        /// <see cref="IWindsorInstaller.Install(IWindsorContainer, IConfigurationStore)"/>.
        /// </summary>
        [SuppressMessage(
            category: "Microsoft.Maintainability",
            checkId: "CA1506:AvoidExcessiveClassCoupling",
            Justification = "Installs types for the entire application")]
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // Serializer
            container.Register(
                Component.For<IXElementInfo>()
                    .ImplementedBy<EvaluationXElementInfo>()
                    .LifestyleSingleton());

            // EvalSystem: Entry point to Micro API.
            // That load a csesystem (board config) files, and create the EvalSystem object.
            container.Register(Component.For<EvalSystem>());

            // Chip Objects.
            container.Register(
                Component.For<ITypeFactory<IEvalComponent>>()
                    .AsFactory(c => c.SelectedWith<DortaTor.Csa.CastleSupport.Factories.TypedFactoryNamedComponentSelector>()));
            // EvalComponentFactory is a singleton, so every request for IEvalComponentFactory gets
            // the same instance for the container's life. The ITypeFactory<IEvalComponent>
            // registered just above has no implementation class. Windsor generates it, and each
            // factory call becomes a container resolution whose component name is picked by
            // TypedFactoryNamedComponentSelector. An IEvalComponent can only come out of that
            // factory if it is registered under a name the selector can produce.
            container.Register(
                Component.For<IEvalComponentFactory>()
                    .ImplementedBy<EvalComponentFactory>()
                    .LifestyleSingleton());

            // Board repository object.
            container.Register(
                Component.For<ExtensionPoint, IEvalComponentRepository>()
                    .ImplementedBy<BoardRepository>()
                    .LifestyleSingleton());

            // This component is registered as its own type with no lifestyle call, so it takes
            // Windsor's default lifestyle, which is singleton unless the container's defaults are
            // changed. The ComponentName() name lets it be resolved by that string as well as by
            // type.
            container.Register(
                Component.For<StandardDetectChipsSequence>()
                    .Named(typeof(StandardDetectChipsSequence).ComponentName()));

            // Views
            container.Register(
                Component.For<IWorkView, EvalSystemView>().ImplementedBy<EvalSystemView>()
                    .Named("workview.system")
                    .LifeStyle.Transient);
            // The view model is transient, like the EvalSystemView registered above it, so each
            // resolution builds a new instance. EvalSystemView is one component that serves both
            // IWorkView and its own type under the name workview.system, so either request reaches
            // the same registration. If these transients are disposable, Windsor keeps track of
            // them until they are released, so code that resolves them directly should release
            // them.
            container.Register(Component.For<EvalSystemViewModel>()
                .LifeStyle.Transient);

            // Content view factory for eval system, subsystem - board/chip, memorymap.
            container.Register(
                Component.For<IContentViewFactory>().ImplementedBy<EvalSystemViewFactory>(),
                Component.For<IContentViewFactory>().ImplementedBy<MemoryMapViewFactory>(),
                Component.For<IContentViewFactory>().ImplementedBy<SubDeviceViewFactory>(),
                Component.For<ExtensionPoint, IContentViewFactory>().ImplementedBy<ComponentViewExtensionPoint>(),
                Component.For<IContentViewFactory>().ImplementedBy<WizardNodeViewFactory>());

            // View - wizard node.
            container.Register(
                Component.For<IObjectNodeView>().ImplementedBy<WizardNodeView>()
                    .Named("workview.wizardnode")
                    .LifeStyle.Transient);

            // View - memorymap:fluent mode.
            container.Register(
                Component.For<IObjectNodeView>().ImplementedBy<FluentMemoryMapView>()
                    .Named("workview.fluentmemorymap")
                    .LifeStyle.Transient);

            // Extension mechanism for chip's factory(base class).
            // i.e. chip - factory category.
            container.Register(
                Component.For<ExtensionPoint, IChipFactory>().ImplementedBy<ChipExtensionPoint>());

            // SPI register controllers.
            container.Register(
                Component.For<IRegisterController>().ImplementedBy<RaldarenSpiRegisterController>()
                    .Named("RaldarenSpiRegisterController"),
                Component.For<IRegisterController>().ImplementedBy<AdrfSpiRegisterController>()
                    .Named("AdrfSpiRegisterController"),
                Component.For<IRegisterController, IExtendedRegisterController>()
                    .ImplementedBy<RaldarenSpiExtendedRegisterController>()
                    .Named("RaldarenSpiExtendedRegisterController"));

            // Extension mechanism for register controller.
            container.Register(
                Component.For<ExtensionPoint, IRegisterControllerFactory>().ImplementedBy<RegisterControllerExtensionPoint>());

            // Extension mechanism for UDB.
            container.Register(
                Component.For<ExtensionPoint, IUserDefinedBlockFactory>()
                    .ImplementedBy<UserDefinedBlockExtensionPoint>()
                    .LifestyleSingleton());

            // The capture, data and analysis services are registered here, before the transaction
            // groups that follow. InstallCapture is public and static, so it can be applied to a
            // container by itself. Every component it adds carries a fixed name, a ComponentName()
            // name or Windsor's default type-based name. Running it a second time on a container
            // that already went through Install therefore throws on the duplicate names.
            InstallCapture(container);

            // All Transactions
            container.Register(
                // Chip Selector.
                Component.For<SelectChipTransaction>()
                    .Named(typeof(SelectChipTransaction).AddStandard(StandardTransactionId.SelectChip)),

                // Delete subsystem.
                Component.For<DeleteSubsystemTransaction>()
                    .Named(typeof(DeleteSubsystemTransaction).AddStandard(StandardTransactionId.DeleteSubsystem)),

                // Raw read/write - transaction.
                Component.For<RawWriteRegisterTransaction>()
                    .Named(typeof(RawWriteRegisterTransaction).AddStandard(StandardTransactionId.RawWriteRegister)),
                Component.For<WriteRegisterTransaction>()
                    .Named(typeof(WriteRegisterTransaction).AddStandard(StandardTransactionId.WriteRegister)),
                Component.For<WriteBitfieldTransaction>()
                    .Named(typeof(WriteBitfieldTransaction).AddStandard(StandardTransactionId.WriteBitfield)),
                Component.For<WriteRegisterMapTransaction>()
                    .Named(typeof(WriteRegisterMapTransaction).AddStandard(StandardTransactionId.WriteRegisterMap)),
                Component.For<RawReadRegisterTransaction>()
                    .Named(typeof(RawReadRegisterTransaction).AddStandard(StandardTransactionId.RawReadRegister)),
                Component.For<ReadRegisterTransaction>()
                    .Named(typeof(ReadRegisterTransaction).AddStandard(StandardTransactionId.ReadRegister)),
                Component.For<RawReadRegisterMapTransaction>()
                    .Named(typeof(RawReadRegisterMapTransaction).AddStandard(StandardTransactionId.RawReadRegisterMap)),
                Component.For<ReadRegisterMapTransaction>()
                    .Named(typeof(ReadRegisterMapTransaction).AddStandard(StandardTransactionId.ReadRegisterMap)),
                Component.For<SelectPageTransaction>()
                    .Named(typeof(SelectPageTransaction).AddStandard(StandardTransactionId.SelectPage)),
                Component.For<GetBitfieldCountTransaction>()
                    .Named(typeof(GetBitfieldCountTransaction).AddStandard(StandardTransactionId.GetBitfieldCount)),
                Component.For<GetBitfieldNamesTransaction>()
                    .Named(typeof(GetBitfieldNamesTransaction).AddStandard(StandardTransactionId.GetBitfieldNames)),
                Component.For<GetBitfieldTransaction>()
                    .Named(typeof(GetBitfieldTransaction).AddStandard(StandardTransactionId.GetBitfield)),
                Component.For<GetBitfieldsTransaction>()
                    .Named(typeof(GetBitfieldsTransaction).AddStandard(StandardTransactionId.GetBitfields)),
                Component.For<SetBitfieldTransaction>()
                    .Named(typeof(SetBitfieldTransaction).AddStandard(StandardTransactionId.SetBitfield)),
                Component.For<ReadBitfieldTransaction>()
                    .Named(typeof(ReadBitfieldTransaction).AddStandard(StandardTransactionId.ReadBitfield)),
                Component.For<GetRegisterCountTransaction>()
                    .Named(typeof(GetRegisterCountTransaction).AddStandard(StandardTransactionId.GetRegisterCount)),
                Component.For<GetRegisterAddressesTransaction>()
                    .Named(typeof(GetRegisterAddressesTransaction).AddStandard(StandardTransactionId.GetRegisterAddresses)),
                Component.For<GetRegisterTransaction>()
                    .Named(typeof(GetRegisterTransaction).AddStandard(StandardTransactionId.GetRegister)),
                Component.For<GetRegistersTransaction>()
                    .Named(typeof(GetRegistersTransaction).AddStandard(StandardTransactionId.GetRegisters)),
                Component.For<SetRegisterTransaction>()
                    .Named(typeof(SetRegisterTransaction).AddStandard(StandardTransactionId.SetRegister)),
                Component.For<SetToSoftwareDefaultsTransaction>()
                    .Named(typeof(SetToSoftwareDefaultsTransaction).AddStandard(StandardTransactionId.SetToSoftwareDefaults)),

                // Calls - For Macro tool window.
                // Also in the device's diagram block which are checkboxes and registers for auto-apply mode.
                Component.For<ToggleAutoApplyTransaction>()
                    .Named(typeof(ToggleAutoApplyTransaction).ComponentName()),
                Component.For<ToggleCheckStateTransaction>()
                    .Named(typeof(ToggleCheckStateTransaction).ComponentName()),
                Component.For<SetRegisterBitTransaction>()
                    .Named(typeof(SetRegisterBitTransaction).ComponentName()),
                Component.For<ExportRegistersTransaction>()
                    .Named(typeof(ExportRegistersTransaction).ComponentName()),
                Component.For<ImportRegistersTransaction>()
                    .Named(typeof(ImportRegistersTransaction).ComponentName()),
                Component.For<ListDeviceSequencesTransaction>()
                    .Named(typeof(ListDeviceSequencesTransaction).ComponentName()),
                Component.For<GetStartupPathTransaction>()
                    .Named(typeof(GetStartupPathTransaction).ComponentName()));

            // SetParameter and GetParameter transactions for various supported data types.
            container.Register(
                Component.For(typeof(SetParameterTransactionBase<>))
                    .ImplementedBy(typeof(SetUnknownTypeParameterTransaction<>))
                    .Named(typeof(SetUnknownTypeParameterTransaction<>).ComponentName()),
                Component.For<SetParameterTransactionBase<bool>, SetBoolParameterTransaction>()
                    .ImplementedBy(typeof(SetBoolParameterTransaction))
                    .Named(typeof(SetBoolParameterTransaction).ComponentName()),
                Component.For<SetParameterTransactionBase<byte>, SetByteParameterTransaction>()
                    .ImplementedBy(typeof(SetByteParameterTransaction))
                    .Named(typeof(SetByteParameterTransaction).ComponentName()),
                Component.For<SetParameterTransactionBase<int>, SetIntParameterTransaction>()
                    .ImplementedBy(typeof(SetIntParameterTransaction))
                    .Named(typeof(SetIntParameterTransaction).ComponentName()),
                Component.For<SetParameterTransactionBase<BigInteger>, SetBigIntParameterTransaction>()
                    .ImplementedBy(typeof(SetBigIntParameterTransaction))
                    .Named(typeof(SetBigIntParameterTransaction).ComponentName()),
                Component.For<SetParameterTransactionBase<double>, SetDoubleParameterTransaction>()
                    .ImplementedBy(typeof(SetDoubleParameterTransaction))
                    .Named(typeof(SetDoubleParameterTransaction).ComponentName()),
                Component.For<SetParameterTransactionBase<float>, SetFloatParameterTransaction>()
                    .ImplementedBy(typeof(SetFloatParameterTransaction))
                    .Named(typeof(SetFloatParameterTransaction).ComponentName()),
                Component.For<SetParameterTransactionBase<decimal>, SetDecimalParameterTransaction>()
                    .ImplementedBy(typeof(SetDecimalParameterTransaction))
                    .Named(typeof(SetDecimalParameterTransaction).ComponentName()),
                Component.For<SetParameterTransactionBase<string>, SetStringParameterTransaction>()
                    .ImplementedBy(typeof(SetStringParameterTransaction))
                    .Named(typeof(SetStringParameterTransaction).ComponentName()),
                Component.For<SetEnumParameterTransaction<int>, SetEnumParameterTransaction>()
                    .ImplementedBy(typeof(SetEnumParameterTransaction))
                    .Named(typeof(SetEnumParameterTransaction).ComponentName()),
                Component.For<SetEnumParameterTransaction<bool>, SetBoolEnumParameterTransaction>()
                    .ImplementedBy(typeof(SetBoolEnumParameterTransaction))
                    .Named(typeof(SetBoolEnumParameterTransaction).ComponentName()),
                Component.For<SetEnumParameterTransaction<byte>, SetByteEnumParameterTransaction>()
                    .ImplementedBy(typeof(SetByteEnumParameterTransaction))
                    .Named(typeof(SetByteEnumParameterTransaction).ComponentName()),
#pragma warning disable CA1720 // Identifier contains type name
                Component.For<SetEnumParameterTransaction<int>, SetIntEnumParameterTransaction>()
                    .ImplementedBy(typeof(SetIntEnumParameterTransaction))
                    .Named(typeof(SetIntEnumParameterTransaction).ComponentName()),
#pragma warning restore CA1720 // Identifier contains type name
                Component.For<SetEnumParameterTransaction<BigInteger>, SetBigIntEnumParameterTransaction>()
                    .ImplementedBy(typeof(SetBigIntEnumParameterTransaction))
                    .Named(typeof(SetBigIntEnumParameterTransaction).ComponentName()),
                Component.For<SetEnumParameterTransaction<double>, SetDoubleEnumParameterTransaction>()
                    .ImplementedBy(typeof(SetDoubleEnumParameterTransaction))
                    .Named(typeof(SetDoubleEnumParameterTransaction).ComponentName()),
                Component.For<SetEnumParameterTransaction<float>, SetFloatEnumParameterTransaction>()
                    .ImplementedBy(typeof(SetFloatEnumParameterTransaction))
                    .Named(typeof(SetFloatEnumParameterTransaction).ComponentName()),
                Component.For<SetEnumParameterTransaction<decimal>, SetDecimalEnumParameterTransaction>()
                    .ImplementedBy(typeof(SetDecimalEnumParameterTransaction))
                    .Named(typeof(SetDecimalEnumParameterTransaction).ComponentName()),
                Component.For<SetEnumParameterTransaction<string>, SetStringEnumParameterTransaction>()
                    .ImplementedBy(typeof(SetStringEnumParameterTransaction))
                    .Named(typeof(SetStringEnumParameterTransaction).ComponentName()));
            // Range parameters have closed registrations only, over InputRange of double, float,
            // int and decimal. There is no open generic component here, so a request for
            // SetRangeParameterTransactionBase or GetRangeParameterTransactionBase over any other
            // element type finds nothing. Each component lists two services, its closed base type
            // and its concrete type, and also has a ComponentName() name. A caller can reach it by
            // any of the three.
            container.Register(
                Component.For<SetRangeParameterTransactionBase<InputRange<double>>, SetDoubleRangeParameterTransaction>()
                    .ImplementedBy(typeof(SetDoubleRangeParameterTransaction))
                    .Named(typeof(SetDoubleRangeParameterTransaction).ComponentName()),
                Component.For<GetRangeParameterTransactionBase<InputRange<double>>, GetDoubleRangeParameterTransaction>()
                    .ImplementedBy(typeof(GetDoubleRangeParameterTransaction))
                    .Named(typeof(GetDoubleRangeParameterTransaction).ComponentName()),
                Component.For<SetRangeParameterTransactionBase<InputRange<float>>, SetFloatRangeParameterTransaction>()
                    .ImplementedBy(typeof(SetFloatRangeParameterTransaction))
                    .Named(typeof(SetFloatRangeParameterTransaction).ComponentName()),
                Component.For<GetRangeParameterTransactionBase<InputRange<float>>, GetFloatRangeParameterTransaction>()
                    .ImplementedBy(typeof(GetFloatRangeParameterTransaction))
                    .Named(typeof(GetFloatRangeParameterTransaction).ComponentName()),
                Component.For<SetRangeParameterTransactionBase<InputRange<int>>, SetIntegerRangeParameterTransaction>()
                    .ImplementedBy(typeof(SetIntegerRangeParameterTransaction))
                    .Named(typeof(SetIntegerRangeParameterTransaction).ComponentName()),
                Component.For<GetRangeParameterTransactionBase<InputRange<int>>, GetIntegerRangeParameterTransaction>()
                    .ImplementedBy(typeof(GetIntegerRangeParameterTransaction))
                    .Named(typeof(GetIntegerRangeParameterTransaction).ComponentName()),
                Component.For<SetRangeParameterTransactionBase<InputRange<decimal>>, SetDecimalRangeParameterTransaction>()
                    .ImplementedBy(typeof(SetDecimalRangeParameterTransaction))
                    .Named(typeof(SetDecimalRangeParameterTransaction).ComponentName()),
                Component.For<GetRangeParameterTransactionBase<InputRange<decimal>>, GetDecimalRangeParameterTransaction>()
                    .ImplementedBy(typeof(GetDecimalRangeParameterTransaction))
                    .Named(typeof(GetDecimalRangeParameterTransaction).ComponentName()));
            // This group mirrors the set registrations. GetUnknownTypeParameterTransaction<> is
            // registered as an open generic, so Windsor can close it over element types that have
            // no closed registration. Closed components cover bool, byte, int, BigInteger, double,
            // float, decimal and string. GetEnumParameterTransaction<int> is listed by two
            // components, GetEnumParameterTransaction and GetIntEnumParameterTransaction, as its
            // set counterpart is. A request for that generic service without a name returns the
            // one registered first, while each remains reachable by its concrete type or name.
            container.Register(

                Component.For(typeof(GetParameterTransactionBase<>))
                    .ImplementedBy(typeof(GetUnknownTypeParameterTransaction<>))
                    .Named(typeof(GetUnknownTypeParameterTransaction<>).ComponentName()),
                Component.For<GetParameterTransactionBase<bool>, GetBoolParameterTransaction>()
                    .ImplementedBy(typeof(GetBoolParameterTransaction))
                    .Named(typeof(GetBoolParameterTransaction).ComponentName()),
                Component.For<GetParameterTransactionBase<byte>, GetByteParameterTransaction>()
                    .ImplementedBy(typeof(GetByteParameterTransaction))
                    .Named(typeof(GetByteParameterTransaction).ComponentName()),
                Component.For<GetParameterTransactionBase<int>, GetIntParameterTransaction>()
                    .ImplementedBy(typeof(GetIntParameterTransaction))
                    .Named(typeof(GetIntParameterTransaction).ComponentName()),
                Component.For<GetParameterTransactionBase<BigInteger>, GetBigIntParameterTransaction>()
                    .ImplementedBy(typeof(GetBigIntParameterTransaction))
                    .Named(typeof(GetBigIntParameterTransaction).ComponentName()),
                Component.For<GetParameterTransactionBase<double>, GetDoubleParameterTransaction>()
                    .ImplementedBy(typeof(GetDoubleParameterTransaction))
                    .Named(typeof(GetDoubleParameterTransaction).ComponentName()),
                Component.For<GetParameterTransactionBase<float>, GetFloatParameterTransaction>()
                    .ImplementedBy(typeof(GetFloatParameterTransaction))
                    .Named(typeof(GetFloatParameterTransaction).ComponentName()),
                Component.For<GetParameterTransactionBase<decimal>, GetDecimalParameterTransaction>()
                    .ImplementedBy(typeof(GetDecimalParameterTransaction))
                    .Named(typeof(GetDecimalParameterTransaction).ComponentName()),
                Component.For<GetParameterTransactionBase<string>, GetStringParameterTransaction>()
                    .ImplementedBy(typeof(GetStringParameterTransaction))
                    .Named(typeof(GetStringParameterTransaction).ComponentName()),
                Component.For<GetEnumParameterTransaction<int>, GetEnumParameterTransaction>()
                    .ImplementedBy(typeof(GetEnumParameterTransaction))
                    .Named(typeof(GetEnumParameterTransaction).ComponentName()),
                Component.For<GetEnumParameterTransaction<bool>, GetBoolEnumParameterTransaction>()
                    .ImplementedBy(typeof(GetBoolEnumParameterTransaction))
                    .Named(typeof(GetBoolEnumParameterTransaction).ComponentName()),
                Component.For<GetEnumParameterTransaction<byte>, GetByteEnumParameterTransaction>()
                    .ImplementedBy(typeof(GetByteEnumParameterTransaction))
                    .Named(typeof(GetByteEnumParameterTransaction).ComponentName()),
#pragma warning disable CA1720 // Identifier contains type name
                Component.For<GetEnumParameterTransaction<int>, GetIntEnumParameterTransaction>()
                    .ImplementedBy(typeof(GetIntEnumParameterTransaction))
                    .Named(typeof(GetIntEnumParameterTransaction).ComponentName()),
#pragma warning restore CA1720 // Identifier contains type name
                Component.For<GetEnumParameterTransaction<BigInteger>, GetBigIntEnumParameterTransaction>()
                    .ImplementedBy(typeof(GetBigIntEnumParameterTransaction))
                    .Named(typeof(GetBigIntEnumParameterTransaction).ComponentName()),
                Component.For<GetEnumParameterTransaction<double>, GetDoubleEnumParameterTransaction>()
                    .ImplementedBy(typeof(GetDoubleEnumParameterTransaction))
                    .Named(typeof(GetDoubleEnumParameterTransaction).ComponentName()),
                Component.For<GetEnumParameterTransaction<float>, GetFloatEnumParameterTransaction>()
                    .ImplementedBy(typeof(GetFloatEnumParameterTransaction))
                    .Named(typeof(GetFloatEnumParameterTransaction).ComponentName()),
                Component.For<GetEnumParameterTransaction<decimal>, GetDecimalEnumParameterTransaction>()
                    .ImplementedBy(typeof(GetDecimalEnumParameterTransaction))
                    .Named(typeof(GetDecimalEnumParameterTransaction).ComponentName()),
                Component.For<GetEnumParameterTransaction<string>, GetStringEnumParameterTransaction>()
                    .ImplementedBy(typeof(GetStringEnumParameterTransaction))
                    .Named(typeof(GetStringEnumParameterTransaction).ComponentName()));
            // Each GPIO transaction is registered only as its own concrete type and has no shared
            // base service. A caller must therefore ask for the exact type or its ComponentName()
            // name, and there is no collective service under which the container could list the
            // GPIO transactions together.
            container.Register(
                // Calls - Gpio
                Component.For<GetGpioDirectionTransaction>().Named(typeof(GetGpioDirectionTransaction).ComponentName()),
                Component.For<GetGpioTransaction>().Named(typeof(GetGpioTransaction).ComponentName()),
                Component.For<ReadGpioTransaction>().Named(typeof(ReadGpioTransaction).ComponentName()),
                Component.For<SetGpioDirectionTransaction>().Named(typeof(SetGpioDirectionTransaction).ComponentName()),
                Component.For<SetGpioTransaction>().Named(typeof(SetGpioTransaction).ComponentName()),
                Component.For<WriteGpioDirectionTransaction>().Named(typeof(WriteGpioDirectionTransaction).ComponentName()),
                Component.For<WriteGpioTransaction>().Named(typeof(WriteGpioTransaction).ComponentName()));

            // SequenceBase derived classes are for sequence evaluation block.
            // Click the RecordedSequenceBlock(RecordedSequenceTransaction) in diagram tool window.
            container.Register(
                Component.For<RecordedSequenceTransaction>().ImplementedBy<RealRecordedSequenceTransaction>()
                    .Named(typeof(RecordedSequenceTransaction).ComponentName()));
            // These standard sequences follow the same pattern as StandardDetectChipsSequence
            // above: service and implementation are the same type, the name comes from
            // ComponentName(), and no lifestyle call is made. Adding another standard sequence
            // takes its own line here, because the container learns sequences one by one and does
            // not scan for them.
            container.Register(
                Component.For<StandardDiffSettingsSequence>()
                    .Named(typeof(StandardDiffSettingsSequence).ComponentName()),
                Component.For<StandardReadSettingsSequence>()
                    .Named(typeof(StandardReadSettingsSequence).ComponentName()),
                Component.For<StandardApplySettingsSequence>()
                    .Named(typeof(StandardApplySettingsSequence).ComponentName()),
                Component.For<StandardWriteGpiosSequence>()
                    .Named(typeof(StandardWriteGpiosSequence).ComponentName()),
                Component.For<StandardReadGpiosSequence>()
                    .Named(typeof(StandardReadGpiosSequence).ComponentName()));

            // GetParameterTransaction is a non-generic type registered apart from the
            // GetParameterTransactionBase<> family. It is found only by its concrete type or its
            // name, and the open generic registration above never supplies it.
            container.Register(
                Component.For<GetParameterTransaction>().Named(typeof(GetParameterTransaction).ComponentName()),
                Component.For<GetParameterStateTransaction>().Named(typeof(GetParameterStateTransaction).ComponentName()));

            // Eval system dump.
            container.Register(
                Component.For<CreateEvalSystemDumpTransaction>().Named(typeof(CreateEvalSystemDumpTransaction).ComponentName()));

            // Calls - Wizard
            container.Register(
                Component.For<ListWizardsTransaction>().Named(typeof(ListWizardsTransaction).ComponentName()),
                Component.For<ListWizardActionsTransaction>().Named(typeof(ListWizardActionsTransaction).ComponentName()),
                Component.For<ListWizardParametersTransaction>().Named(typeof(ListWizardParametersTransaction).ComponentName()),
                Component.For<SetWizardParameterTransaction>().Named(typeof(SetWizardParameterTransaction).ComponentName()),
                Component.For<GetWizardParameterTransaction>().Named(typeof(GetWizardParameterTransaction).ComponentName()),
                Component.For<GetWizardTransaction>().Named(typeof(GetWizardTransaction).ComponentName()),
                Component.For<GetWizardStateTransaction>().Named(typeof(GetWizardStateTransaction).ComponentName()),
                Component.For<ApplyWizardSettingsTransaction>().Named(typeof(ApplyWizardSettingsTransaction).ComponentName()),
                Component.For<ExecuteWizardActionTransaction>().Named(typeof(ExecuteWizardActionTransaction).ComponentName()));

            // Trace message tool tab.
            container.Register(
                Component.For<WriteTraceMessageTransaction>().Named(typeof(WriteTraceMessageTransaction).ComponentName()));

            // Default UI components - like validation message tool window.
            container.Register(
                Component.For<ValidationMessagesViewModel>().ImplementedBy<ValidationMessagesViewModel>().LifestyleSingleton(),
                Component.For<IToolView>().ImplementedBy<ValidationMessagesToolView>().Named("tool.validation")
                    .LifeStyle.Singleton,
                Component.For<IToolView>().ImplementedBy<DeveloperLogToolView>().Named("tool.developerlog")
                    .LifeStyle.Singleton);

            // Macro Editor
            container.Register(
                Component.For<IObjectNodeView>().ImplementedBy<MacroEditorView>()
                    .Named("workview.macroplayer")
                    .LifeStyle.Transient);

            // Script node views.
            container.Register(
                Component.For<IContentViewFactory>().ImplementedBy<ScriptNodeViewFactory>());

            // Diagram tool window - blocks
            container.Register(
                Component.For<IDeviceBlockFactory>().ImplementedBy<DiagramDeviceBlockFactory>().LifeStyle.Singleton);

            // Device view - page with container
            // Also attached to chip name in the eval system tree view
            container.Register(
                Component.For<IObjectNodeView>().ImplementedBy<DeviceView>()
                    .Named(DeviceView.ViewIdentifier).LifeStyle.Transient);

            // Each diagram block is a transient component offered as the Block service and named
            // by ComponentName(). Every lookup therefore builds a new block, and blocks are told
            // apart only by name. Because all of them share the Block service, resolving Block
            // without a name returns NetConnectorBlock, the first one registered, and ResolveAll
            // returns one instance of each. BlockFactory is registered after all of them further
            // down.
            container.Register(
                Component.For<Block>().ImplementedBy<NetConnectorBlock>()
                    .Named(typeof(NetConnectorBlock).ComponentName()).LifeStyle.Transient);
            // Each block has its own Register call. This resolves the same way as one call listing
            // every block, because Windsor keeps registration order across calls.
            container.Register(
                Component.For<Block>().ImplementedBy<InputBlock>()
                    .Named(typeof(InputBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<OutputBlock>()
                    .Named(typeof(OutputBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<LabelBlock>()
                    .Named(typeof(LabelBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<FixedSizeLabelBlock>()
                    .Named(typeof(FixedSizeLabelBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SwitchBlock>()
                    .Named(typeof(SwitchBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<UnSwitchBlock>()
                    .Named(typeof(UnSwitchBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SPDTSwitchBlock>()
                    .Named(typeof(SPDTSwitchBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SPSTSwitchBlock>()
                    .Named(typeof(SPSTSwitchBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<DividerBlock>()
                    .Named(typeof(DividerBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<MultiplierBlock>()
                    .Named(typeof(MultiplierBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<LowPassFilterBlock>()
                    .Named(typeof(LowPassFilterBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<HighPassFilterBlock>()
                    .Named(typeof(HighPassFilterBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<VariableClockSource>()
                    .Named(typeof(VariableClockSource).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<PfdBlock>()
                    .Named(typeof(PfdBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<ChargePumpBlock>()
                    .Named(typeof(ChargePumpBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SysrefGeneratorBlock>()
                    .Named(typeof(SysrefGeneratorBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<RetimingFlipFlopBlock>()
                    .Named(typeof(RetimingFlipFlopBlock).ComponentName()).LifeStyle.Transient);
            // This Block component is distinct from the DiagramDeviceBlockFactory registered above
            // as IDeviceBlockFactory. That factory is one shared singleton, while each
            // DiagramDeviceBlock resolved by name is a new transient instance.
            container.Register(
                Component.For<Block>().ImplementedBy<DiagramDeviceBlock>()
                    .Named(typeof(DiagramDeviceBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<LockDetectBlock>()
                    .Named(typeof(LockDetectBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<ColorBoundLEDBlock>()
                    .Named(typeof(ColorBoundLEDBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<ADCBlock>()
                    .Named(typeof(ADCBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<DACBlock>()
                    .Named(typeof(DACBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<GroundBlock>()
                    .Named(typeof(GroundBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<MixerBlock>()
                    .Named(typeof(MixerBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<VariableResistorBlock>()
                    .Named(typeof(VariableResistorBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<PassthroughBlock>()
                    .Named(typeof(PassthroughBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<MultipleInputsBlock>()
                    .Named(typeof(MultipleInputsBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<OffsetBlock>()
                    .Named(typeof(OffsetBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<NcoBlock>()
                    .Named(typeof(NcoBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<GainBlock>()
                    .Named(typeof(GainBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<HBDecimationBlock>()
                    .Named(typeof(HBDecimationBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<HBInterpolationBlock>()
                    .Named(typeof(HBInterpolationBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<ComplexToRealConverterBlock>()
                    .Named(typeof(ComplexToRealConverterBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<VisualGroupingBlock>()
                    .Named(typeof(VisualGroupingBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<JESDBlock>()
                    .Named(typeof(JESDBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<AMUXBlock>()
                    .Named(typeof(AMUXBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<VariableAttenuatorBlock>()
                    .Named(typeof(VariableAttenuatorBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<ZZBlock>()
                    .Named(typeof(ZZBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<DecimationBlock>()
                    .Named(typeof(DecimationBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<InterpolationBlock>()
                    .Named(typeof(InterpolationBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<RunSequenceBlock>()
                    .Named(typeof(RunSequenceBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<NavigationBlock>()
                    .Named(typeof(NavigationBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<BufferBlock>()
                    .Named(typeof(BufferBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<EdgeConnectorBlock>()
                    .Named(typeof(EdgeConnectorBlock).ComponentName()).LifeStyle.Transient);
            // ChipSelectorBlock and its V2 type below are separate types and so get separate
            // ComponentName() names. Both stay resolvable side by side, and dropping either
            // registration leaves its name without a component.
            container.Register(
                Component.For<Block>().ImplementedBy<ChipSelectorBlock>()
                    .Named(typeof(ChipSelectorBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<ChipSelectorBlockV2>()
                    .Named(typeof(ChipSelectorBlockV2).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<VisibilityGroupSelectorBlock>()
                    .Named(typeof(VisibilityGroupSelectorBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<GaugeBlock>()
                    .Named(typeof(GaugeBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<BatteryBlock>()
                    .Named(typeof(BatteryBlock).ComponentName()).LifeStyle.Transient);
            // TableBlock, TableBlockV2 and TableBlockV3 are registered as three independent
            // components with three names. Any of them can be resolved by name whatever is
            // registered around it. The order among named blocks matters only for an unnamed Block
            // request, which still returns NetConnectorBlock.
            container.Register(
                Component.For<Block>().ImplementedBy<TableBlock>()
                    .Named(typeof(TableBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<TableBlockV2>()
                    .Named(typeof(TableBlockV2).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<TableBlockV3>()
                    .Named(typeof(TableBlockV3).ComponentName()).LifeStyle.Transient);

            // UnboundTableBlock has its own registration and name and shares nothing with the
            // TableBlock components apart from the Block service.
            container.Register(
                Component.For<Block>().ImplementedBy<UnboundTableBlock>()
                    .Named(typeof(UnboundTableBlock).ComponentName()).LifeStyle.Transient);
            // CustomBlockV2 and CustomBlockV3 are listed here, and the base CustomBlock comes
            // later, after the widget blocks. Their relative order has no effect on lookups by
            // name.
            container.Register(
                Component.For<Block>().ImplementedBy<CustomBlockV2>()
                    .Named(typeof(CustomBlockV2).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<CustomBlockV3>()
                    .Named(typeof(CustomBlockV3).ComponentName()).LifeStyle.Transient);
            // The widget blocks are registered newest first: V3, then V2, then WidgetBlock. None
            // of them is the default Block service, because NetConnectorBlock was registered
            // earlier.
            container.Register(
                Component.For<Block>().ImplementedBy<WidgetBlockV3>()
                    .Named(typeof(WidgetBlockV3).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<WidgetBlockV2>()
                    .Named(typeof(WidgetBlockV2).ComponentName()).LifeStyle.Transient);
            container.Register(
                 Component.For<Block>().ImplementedBy<WidgetBlock>()
                     .Named(typeof(WidgetBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                 Component.For<Block>().ImplementedBy<CustomBlock>()
                     .Named(typeof(CustomBlock).ComponentName()).LifeStyle.Transient);
            // The simple shape blocks follow the same transient, named Block pattern. A new shape
            // needs its own registration here, because the container learns each Block
            // implementation individually.
            container.Register(
                Component.For<Block>().ImplementedBy<SimpleRectangleBlock>()
                    .Named(typeof(SimpleRectangleBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SimpleRoundedRectangleBlock>()
                    .Named(typeof(SimpleRoundedRectangleBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SimpleCircleBlock>()
                    .Named(typeof(SimpleCircleBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SimpleTriangleBlock>()
                    .Named(typeof(SimpleTriangleBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SimpleOctagonBlock>()
                    .Named(typeof(SimpleOctagonBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SimplePentagonBlock>()
                    .Named(typeof(SimplePentagonBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SimpleHexagonBlock>()
                    .Named(typeof(SimpleHexagonBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SimpleArrowBlock>()
                    .Named(typeof(SimpleArrowBlock).ComponentName()).LifeStyle.Transient);
            container.Register(
                Component.For<Block>().ImplementedBy<SimpleDoubleArrowBlock>()
                    .Named(typeof(SimpleDoubleArrowBlock).ComponentName()).LifeStyle.Transient);
            // BlockFactory is marked Start(), so Windsor's startable facility creates it as soon
            // as its own dependencies can be satisfied, rather than waiting for someone to resolve
            // it. Because it is registered after every Block, those components are already in the
            // container when that happens. As a singleton, it lives as long as the container.
            container.Register(
                Component.For<BlockFactory>().Start().LifeStyle.Singleton);

            // aka. Commander component.
            container.Register(
                Component.For<DefaultScriptParser>().LifeStyle.Singleton);

            // Used by UI.
            container.Register(
                Component.For<IAutoCompleteListProvider>().ImplementedBy<ContextTransactionAutoCompleteListProvider>().LifeStyle.Singleton);
            // This is the second IAutoCompleteListProvider singleton. A request for a single
            // provider returns ContextTransactionAutoCompleteListProvider, which was registered
            // first, and ResolveAll returns both instances.
            container.Register(
                Component.For<IAutoCompleteListProvider>().ImplementedBy<ContextParameterAutoCompleteListProvider>().LifeStyle.Singleton);

            // Used by Commander.
            container.Register(
                Component.For<IRequestExecutor>().ImplementedBy<RequestExecutor>().LifeStyle.Singleton);

            // This name is a fixed string, unlike the type-derived names used elsewhere. Renaming
            // the class does not change how it is looked up. Recorded macros and scripts name it by
            // its component name, as the navigation transactions of the UI installer.
            container.Register(
                Component.For<NavigateToChipAndMemoryMapTransaction>().Named("navigate.tochipandmm"),
                Component.For<NavigateToChipAndMemoryMapTransaction>().Named(typeof(NavigateToChipAndMemoryMapTransaction).ComponentName()));

            // Code Generator
            container.Register(
                Component.For<ExtensionPoint, ICodeGeneratorFactory>().ImplementedBy<DortaTor.Csa.Evaluation.CodeGeneration.CodeGeneratorFactory>().LifestyleSingleton());
            // Each generator is an ICodeGenerator named by ComponentName() of its implementation
            // type, with no lifestyle call. The six registrations share one service, so an unnamed
            // ICodeGenerator request returns CSharpGenerator, registered first, and ResolveAll
            // returns all six. CodeGeneratorFactory, the singleton extension point above, is
            // registered before them.
            container.Register(Component.For<DortaTor.Csa.Evaluation.CodeGeneration.Interfaces.ICodeGenerator>().ImplementedBy<DortaTor.Csa.Evaluation.CodeGeneration.Generators.CSharpGenerator>().Named(typeof(DortaTor.Csa.Evaluation.CodeGeneration.Generators.CSharpGenerator).ComponentName()));
            container.Register(Component.For<DortaTor.Csa.Evaluation.CodeGeneration.Interfaces.ICodeGenerator>().ImplementedBy<DortaTor.Csa.Evaluation.CodeGeneration.Generators.AceHexGenerator>().Named(typeof(DortaTor.Csa.Evaluation.CodeGeneration.Generators.AceHexGenerator).ComponentName()));
            container.Register(Component.For<DortaTor.Csa.Evaluation.CodeGeneration.Interfaces.ICodeGenerator>().ImplementedBy<DortaTor.Csa.Evaluation.CodeGeneration.Generators.HexGenerator>().Named(typeof(DortaTor.Csa.Evaluation.CodeGeneration.Generators.HexGenerator).ComponentName()));
            container.Register(Component.For<DortaTor.Csa.Evaluation.CodeGeneration.Interfaces.ICodeGenerator>().ImplementedBy<DortaTor.Csa.Evaluation.CodeGeneration.Generators.MacroGenerator>().Named(typeof(DortaTor.Csa.Evaluation.CodeGeneration.Generators.MacroGenerator).ComponentName()));
            container.Register(Component.For<DortaTor.Csa.Evaluation.CodeGeneration.Interfaces.ICodeGenerator>().ImplementedBy<DortaTor.Csa.Evaluation.CodeGeneration.Generators.MatlabGenerator>().Named(typeof(DortaTor.Csa.Evaluation.CodeGeneration.Generators.MatlabGenerator).ComponentName()));
            // Any further generator needs one more line in this form, with a distinct
            // implementation type so that its ComponentName() name does not collide with the names
            // already registered.
            container.Register(Component.For<DortaTor.Csa.Evaluation.CodeGeneration.Interfaces.ICodeGenerator>().ImplementedBy<DortaTor.Csa.Evaluation.CodeGeneration.Generators.PythonGenerator>().Named(typeof(DortaTor.Csa.Evaluation.CodeGeneration.Generators.PythonGenerator).ComponentName()));
        }

        /// <summary>
        /// The capture, data and analysis services that capture chips and their sequences take from the container or
        /// create through the transaction broker (by type, or by name from scripts and remote control). None of them
        /// names a WPF type, so they also install where WPF does not load.
        /// </summary>
        /// <param name="container">The container.</param>
        public static void InstallCapture(IWindsorContainer container)
        {
            // Data file formats: the core formatters, their settings, and the extension point
            // that adds the plug-ins' formatters. Core formatters are named by ComponentName(),
            // the id FileFormatterFactory gives them.
            container.Register(
                Component.For<IFileExporterSettings, FileExporterSettings>().ImplementedBy<FileExporterSettings>().LifestyleSingleton(),
                Component.For<DataSetExporterSettings>().LifestyleSingleton(),
                Component.For<IFileImporterSettings, SampleDataImporterSettings>().ImplementedBy<SampleDataImporterSettings>().LifestyleSingleton(),
                Component.For<IFileFormatter>().ImplementedBy<SampleDataExporter>().Named(typeof(SampleDataExporter).ComponentName()).LifestyleTransient(),
                Component.For<IFileFormatter>().ImplementedBy<DataSetExporter>().Named(typeof(DataSetExporter).ComponentName()).LifestyleTransient(),
                Component.For<IFileFormatter>().ImplementedBy<DataMetaInformationExporter>().Named(typeof(DataMetaInformationExporter).ComponentName()).LifestyleTransient(),
                Component.For<IFileFormatter>().ImplementedBy<SampleDataImporter>().Named(typeof(SampleDataImporter).ComponentName()).LifestyleTransient(),
                Component.For<IFileFormatter>().ImplementedBy<GenericSampleDataImporter>().Named(typeof(GenericSampleDataImporter).ComponentName()).LifestyleTransient(),
                Component.For<IFileFormatter>().ImplementedBy<DataSetImporter>().Named(typeof(DataSetImporter).ComponentName()).LifestyleTransient(),
                Component.For<ExtensionPoint, FileFormatterFactory>().ImplementedBy<FileFormatterFactory>().LifestyleSingleton());

            // Capture temp files: started with the container, so that DeviceDataSource finds
            // TempCaptureFileProvider.Instance.
            container.Register(
                Component.For<ISettingsProvider, ApplicationCaptureSettings>().ImplementedBy<ApplicationCaptureSettings>().LifestyleSingleton(),
                Component.For<TempCaptureFileProvider>().LifestyleSingleton().Start());

            // The analyzer factory, and the analyzers under the ids that the chips' XML and the analyzers ask for:
            // each request gets a new analyzer with its own settings.
            container.Register(
                Component.For<ExtensionPoint, IAnalyzerFactory>().ImplementedBy<SampleAnalyzerExtensionPoint>().LifestyleSingleton(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new CommonFFTAnalyzer(new FFTSettings())).Named("FFT").LifestyleTransient(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new HistogramAnalyzer(new HistogramSettings())).Named("Histogram").LifestyleTransient(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new WaveformAnalyzer(new WaveformSettings())).Named("Waveform").LifestyleTransient(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new INLAnalyzer(new LinearAnalysisSettings())).Named("INL").LifestyleTransient(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new DNLAnalyzer(new LinearAnalysisSettings())).Named("DNL").LifestyleTransient());

            // The capture, data-store and analysis transactions: created by type inside the capture chain and by the
            // results wizard, and by their component name from scripts and the remote-control client. The capture
            // sequence that DataCaptureTransactionBase creates by type stands otherwise only as the chips' manifest
            // extensions.
            container.Register(new[]
            {
                typeof(DataCaptureToStoreTransaction), typeof(PullAllCaptureDataToStoreTransaction), typeof(DataCaptureToFileTransaction),
                typeof(PullAllCaptureDataToFileTransaction), typeof(PullCaptureDataToFileTransaction), typeof(WaitOnRawCaptureToFileTransaction),
                typeof(AsyncRawCaptureToFileTransaction), typeof(StandardAsyncDataCaptureSequence),
                typeof(ClearStoreTransaction), typeof(ListDataSetsTransaction), typeof(RemoveDataSetTransaction), typeof(SetActiveDataTransaction),
                typeof(ExportStoreDataToFileTransaction), typeof(ImportStoreDataFromFileTransaction), typeof(ImportSampleDataTransaction),
                typeof(ImportGenericDataTransaction), // the generic file import that the comparison tool's import (Support.Transactions) creates by type
                typeof(StartAnalysisTransaction), typeof(StopAnalysisTransaction), typeof(WaitOnAnalysisTransaction), typeof(SetAnalysisEnabledTransaction),
                typeof(AddCustomSpurTransaction), typeof(EnableCustomSpurTransaction), typeof(RemoveCustomSpurTransaction),
                typeof(GetDataSeriesTransaction), typeof(GetSeriesTypeIdsTransaction), typeof(GetSourcePathsTransaction),
            }.Select(t => Component.For(t).Named(t.ComponentName())).ToArray<IRegistration>());
        }
    }
}
#pragma warning restore CA1506
