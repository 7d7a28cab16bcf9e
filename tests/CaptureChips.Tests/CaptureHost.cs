using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport;
using DortaTor.Csa.Hardware.SdpSupport.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Events;
using Castle.MicroKernel.Registration;
using Chips.Tests;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Plugins.Extensions;

namespace CaptureChips.Tests
{
    /// <summary>
    /// What capture chips take from the program's container beside ChipHost's services: the analyzer factory with
    /// the analyzers by their extension ids, the message box service, the parameter and capture transactions.
    /// </summary>
    internal static class CaptureHost
    {
        public static ChipHost Load(string pluginId, string chipId)
        {
            ChipHost.Services = container => container.Register(
                Component.For<ExtensionPoint, IAnalyzerFactory>().ImplementedBy<SampleAnalyzerExtensionPoint>(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new CommonFFTAnalyzer(new FFTSettings())).Named("FFT").LifestyleTransient(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new HistogramAnalyzer(new HistogramSettings())).Named("Histogram").LifestyleTransient(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new INLAnalyzer(new LinearAnalysisSettings())).Named("INL").LifestyleTransient(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new DNLAnalyzer(new LinearAnalysisSettings())).Named("DNL").LifestyleTransient(),
                Component.For<ISampleAnalyzer>().UsingFactoryMethod(() => new WaveformAnalyzer(new WaveformSettings())).Named("Waveform").LifestyleTransient(),
                Component.For<ProtocolHandler>().ImplementedBy<CsaCustomCommandHandler>().Named("CsaController." + typeof(CsaCustomCommandHandler).ComponentName()).LifestyleTransient(),
                Component.For<IMessageBoxService>().Instance(new OkMessageBox()),
                Component.For<SetBoolParameterTransaction>().LifestyleTransient(),
                Component.For<SetRegisterTransaction>().LifestyleTransient(),
                Component.For<DataCaptureToStoreTransaction>().LifestyleTransient(),
                Component.For<PullAllCaptureDataToStoreTransaction>().LifestyleTransient());
            return ChipHost.Load(pluginId, chipId);
        }

        /// <summary>
        /// Loads the chip as <see cref="Load"/> does, on the SDP controller that 161's finder gives for the unit the
        /// sdpApi1 stand-in lists (an SDP-H1), with the handlers that the SDP installer registers.
        /// </summary>
        public static ChipHost LoadOnSdp(string pluginId, string chipId)
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "SDPH1");
            var host = Load(pluginId, chipId);
            using (var finder = new CsaControllerFinder(new ControllerRepository(), TransactionManager.TransactionBroker))
            {
                finder.Refresh();
                // The finder lists the controller wrapped until a controller board acquires it (ControllerManager
                // with the board's acquirer); the chip here takes the wrapped SDP controller as acquired.
                var item = finder.ControllerList.Single();
                var real = (IController)item.GetType().GetProperty("RealController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
                var controller = new ChipHost.ControllerNode(real);
                new EvalSubsystem(new EventMediator()).AddComponent(controller);
                host.Chip.Parent = controller;
            }

            return host;
        }

        /// <summary>
        /// The controller board of the SDP-H1, as the board repository hands it out.
        /// </summary>
        private sealed class ControllerRepository : IEvalComponentRepository
        {
            public IEnumerable<IComponentInfo> ComponentInfoCollection => Enumerable.Empty<IComponentInfo>();

            public IEvalComponentLoader GetComponent(string componentId) => new ControllerBoard(componentId);
        }

        private sealed class ControllerBoard : EvalComponentBase, IEvalComponentLoader
        {
            public ControllerBoard(string componentId)
                : base(new BoardInfo { ComponentId = componentId, Name = componentId, IsInstalled = true })
            {
                this.SetName(componentId);
            }

            public IEvalComponentLoader Clone() => this;

            public IEvalComponent Load() => this;

            protected override void InitializeParameters()
            {
            }

            protected override void GenerateWizards()
            {
            }
        }

        /// <summary>
        /// Answers every message box with OK.
        /// </summary>
        private sealed class OkMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.OK;
        }
    }
}
