/*
 * Checks how a chip's global capture settings are filled from a channel definition. Each parameter
 * is found by its lowercase id and takes the definition's default value. A decimal written with a
 * dot reads the same on a machine whose culture uses a comma. A factory that only creates types
 * with a parameterless constructor serves as the analyzer factory.
 */
using DortaTor.Csa.Evaluation.Chips.Channels;
using DortaTor.Csa.Evaluation.Chips.Data.Extensions;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Factories;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Xunit;

namespace DortaTor.Csa.Evaluation.Chips.Data.Tests
{
    public class CaptureSettingsTests
    {
        // The channel definition's global parameters are parsed by their id into the chip's global capture settings.
        [Fact]
        public void GlobalCaptureParametersSetTheChipsDefaults()
        {
            // The chip gets an analyzer extension point over NoFactory; these tests never ask it
            // for an analyzer.
            var chip = new StandardCaptureChip(new SampleAnalyzerExtensionPoint(new NoFactory()));
            var definitions = new DeviceChannelDefinitions
            {
                GlobalCaptureParameters = new CaptureParamsDef
                {
                    CaptureParameters = new[]
                    {
                        new CaptureParamsDefCaptureParameters { Id = CaptureParameterOptions.SampleFreq, DefaultValue = "1000" },
                        new CaptureParamsDefCaptureParameters { Id = CaptureParameterOptions.IsComplex, DefaultValue = "true" },
                    }
                }
            };

            definitions.ConfigureGlobalCaptureSettings(chip);

            var settings = chip.GlobalCaptureSettings;
            // "1000" comes back as 1000m at the user-default level, and "true" comes back as true
            // at the factory-default level.
            Assert.Equal(1000m, ((IDeviceParameter<decimal>)settings["samplefreq"]).GetData(DeviceDataLevel.UserDefault));
            Assert.True(((IDeviceParameter<bool>)settings["iscomplex"]).GetData(DeviceDataLevel.FactoryDefault));
        }

        // The configuration writes decimals with a dot, whatever the machine's culture.
        [Fact]
        public void GlobalCaptureParametersReadDotDecimalsOnACommaCultureMachine()
        {
            var chip = new StandardCaptureChip(new SampleAnalyzerExtensionPoint(new NoFactory()));
            var definitions = new DeviceChannelDefinitions
            {
                GlobalCaptureParameters = new CaptureParamsDef
                {
                    CaptureParameters = new[] { new CaptureParamsDefCaptureParameters { Id = CaptureParameterOptions.DisplayScale, DefaultValue = "0.5" } }
                }
            };
            // The current culture is saved and restored in finally, so a failing parse does not
            // leave de-DE on the thread for later tests.
            var culture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the dot is the group separator, so a culture-dependent parse would not read
            // "0.5" as one half.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                definitions.ConfigureGlobalCaptureSettings(chip);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(0.5, ((IDeviceParameter<double>)chip.GlobalCaptureSettings["displayscale"]).GetData(DeviceDataLevel.UserDefault));
        }
    }

    /// <summary>
    /// No analyzers are asked for here.
    /// </summary>
    internal sealed class NoFactory : IGenericFactory
    {
        /// <summary>
        /// Creates through Activator, so it works only for types with a public parameterless
        /// constructor.
        /// </summary>
        public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

        /// <summary>
        /// Any lookup by id fails with KeyNotFoundException carrying the id.
        /// </summary>
        public TService GetById<TService>(string id) => throw new KeyNotFoundException(id);

        /// <summary>
        /// Nothing is tracked, so releasing does nothing.
        /// </summary>
        public void Release<TService>(TService instance)
        {
        }
    }
}
