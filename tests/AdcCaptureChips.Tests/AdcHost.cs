using Boards.Tests;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Chips.Tests;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Events;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.ThreadSafe;
using Xunit;

namespace AdcCaptureChips.Tests
{
    /// <summary>
    /// The board host with what capture chips take from the program's container: the analyzer factory with the
    /// analyzers by their extension ids, the message box service, the parameter and capture transactions.
    /// </summary>
    internal static class AdcHost
    {
        /// <summary>
        /// Installs the plug-ins (the FPGA chip base, chips, then boards) from bin/Plugins.
        /// </summary>
        public static BoardHost Load(params string[] pluginIds) => BoardHost.Load(CaptureServices, pluginIds);

        /// <summary>
        /// A chip that the chip extension point creates by its component id, with access control as a board gives it.
        /// </summary>
        public static ChipBase Chip(this BoardHost host, string componentId)
        {
            var chip = host.Container.Resolve<IChipFactory>().GetChip(componentId);
            Assert.NotNull(chip);
            chip.InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            return chip;
        }

        /// <summary>
        /// Places the chip on the controller of a virtual board (in a subsystem), as ChipHost does.
        /// </summary>
        public static T OnController<T>(this T chip)
            where T : ChipBase
        {
            var controller = new ChipHost.ControllerNode(ChipHost.VirtualController());
            new EvalSubsystem(new EventMediator()).AddComponent(controller);
            chip.Parent = controller;
            return chip;
        }

        private static void CaptureServices(IWindsorContainer container) => container.Register(
            Component.For<ExtensionPoint, IAnalyzerFactory>().ImplementedBy<SampleAnalyzerExtensionPoint>(),
            Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new CommonFFTAnalyzer(new FFTSettings())).Named("FFT").LifestyleTransient(),
            Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new HistogramAnalyzer(new HistogramSettings())).Named("Histogram").LifestyleTransient(),
            Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new WaveformAnalyzer(new WaveformSettings())).Named("Waveform").LifestyleTransient(),
            Component.For<IMessageBoxService>().Instance(new OkMessageBox()),
            Component.For<SetBoolParameterTransaction>().LifestyleTransient(),
            Component.For<SetRegisterTransaction>().LifestyleTransient(),
            Component.For<DataCaptureToStoreTransaction>().LifestyleTransient(),
            Component.For<PullAllCaptureDataToStoreTransaction>().LifestyleTransient());

        /// <summary>
        /// Answers every message box with OK.
        /// </summary>
        private sealed class OkMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.OK;
        }
    }
}
