using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Tests;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;
using DortaTor.Csa.VectorGenerator.Transactions;
using Hardware.IIOSupport;
using Support.IIO.Chips;
using Support.IIO.Controllers;
using Vector.Tests;
using Xunit;

namespace Support.IIO.Tests
{
    public sealed class DefaultVectorTests
    {
        [Fact]
        public void AnIIOChipMakesItsDefaultToneWithItsOverrides_AndTheChannelsVectorSelectorTakesIt()
        {
            // The vector generator with the shipped common vector types; its transactions and the set-parameter
            // transactions under the names that the vector generator and evaluation installers give them.
            var host = new VectorHost("Vector.Common", c => c.Register(
                Component.For<ListVectorExtensionIdsTransaction>().Named(typeof(ListVectorExtensionIdsTransaction).ComponentName()),
                Component.For<AddVectorTransaction>().Named(typeof(AddVectorTransaction).ComponentName()),
                Component.For<AddVectorParameterOverrideTransaction>().Named(typeof(AddVectorParameterOverrideTransaction).ComponentName()),
                Component.For<ApplyVectorParameterOverridesTransaction>().Named(typeof(ApplyVectorParameterOverridesTransaction).ComponentName()),
                Component.For<SetDoubleParameterTransaction>().Named(typeof(SetDoubleParameterTransaction).ComponentName()),
                Component.For<SetBoolParameterTransaction>().Named(typeof(SetBoolParameterTransaction).ComponentName()),
                Component.For<SetIntEnumParameterTransaction>().Named(typeof(SetIntEnumParameterTransaction).ComponentName()),
                Component.For<SetStringEnumParameterTransaction>().Named(typeof(SetStringEnumParameterTransaction).ComponentName())));
            var factory = host.Container.Resolve<IGenericFactory>();
            new TransactionManager(new TransactionBroker(factory, null, new TransactionPropertyParser()), new NoPolling());

            // An IIO chip for the context's DAC on the program's object store, as an IIO board plug-in makes it (none is in
            // this commit), with its channels and vector parameters as its sequences set them up.
            var xml = Path.GetTempFileName();
            File.WriteAllText(xml, IIOTargetTests.ContextXml);
            var chip = new IIOCaptureChip(new SampleAnalyzerExtensionPoint(factory), new IIORegisterController(), "dac", host.Container.Resolve<ObjectStore>());
            chip.InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            chip.ContextInformation = IIOContextScanner.CreateContext("xml:" + xml);
            File.Delete(xml);
            chip.SetUpChannels();
            chip.CreateVectorGenParameters();

            // The default tone, with the chip's settings and the overrides that the chip gives the vector generator.
            var tone = host.Manager.VectorGenerator.VectorBuilders.Single();
            Assert.Equal("DefaultSingleTone", tone.Name);
            Assert.Equal(500.0, Parameter(tone, "Desired Frequency").Data);
            Assert.Equal(false, Parameter(tone, "Quantize Data").Data);
            Assert.Equal(true, Parameter(tone, "Minimize Record Length").Data);

            // The output channel's vector selector finds the tone's samples in the vector generator's data and takes them.
            var selector = chip.VectorSelectorLookup.Values.Single();
            selector.Data = tone.GetPath();
            Assert.Equal(tone.GetPath(), selector.Data);
            Assert.True(selector.TryGetSeriesData<ISampleData>(out var samples));
            Assert.Same(tone.VectorData, samples);
        }

        private static IDeviceParameter Parameter(IVectorBuilder vector, string name) =>
            vector.Parameters.Single(p => p.Name == name);
    }
}
