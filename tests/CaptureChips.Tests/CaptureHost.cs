using System;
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
                Component.For<IMessageBoxService>().Instance(new OkMessageBox()),
                Component.For<SetBoolParameterTransaction>().LifestyleTransient(),
                Component.For<SetRegisterTransaction>().LifestyleTransient(),
                Component.For<DataCaptureToStoreTransaction>().LifestyleTransient(),
                Component.For<PullAllCaptureDataToStoreTransaction>().LifestyleTransient());
            return ChipHost.Load(pluginId, chipId);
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
