/*
 * Tests the Vector.Common plugin's vector builders through VectorHost. Each test adds a vector by
 * component id, sets its parameters by their display names, and reads the built samples or their
 * meta info from VectorData. Parameters are set while DeferBuild is true, and the checks expect
 * the built vector once DeferBuild goes back to false. One test saves the session to XML, closes
 * it and reopens it, and expects the same vector back.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.VectorGenerator.Interfaces;
using Vector.Tests;
using Xunit;

namespace Vector.Common.Tests
{
    public class VectorTypeTests
    {
        /// <summary>
        /// T must match the parameter's own type, for example int for "Record Length" and double
        /// for "Data Rate", or the cast throws InvalidCastException. A name that is missing or
        /// appears twice makes Single throw.
        /// </summary>
        private static void Set<T>(IVectorBuilder vector, string name, T value) =>
            ((IDeviceParameter<T>)vector.Parameters.Single(p => p.Name == name)).Data = value;

        private static double[] Samples(IVectorBuilder vector)
        {
            // This copies every built sample into a new array, so the returned array does not
            // share storage with VectorData.
            var data = (ISampleData)vector.VectorData;
            var samples = new double[data.SampleCount];
            data.CopyTo(0, samples, 0, samples.Length);
            return samples;
        }

        private static double Meta(IVectorBuilder vector, string name)
        {
            // The meta value is read from the first history entry, and the test fails if that
            // entry lacks it.
            Assert.True(((ISampleData)vector.VectorData).DataHistory.First().TryGetMetaInfo(name, out double value));
            return value;
        }

        [Fact]
        public void ToneOfThePluginIsBuiltFromItsParametersAndKeepsThemThroughASavedSession()
        {
            var host = new VectorHost("Vector.Common");
            Assert.Contains("Common.SingleToneVector", host.Repository.VectorInfoCollection.Select(i => i.ComponentId));

            var tone = host.Add("Common.SingleToneVector", "Tone");
            tone.DeferBuild = true;
            Set(tone, "Data Rate", 1e6);
            Set(tone, "Desired Frequency", 3e3);
            Set(tone, "Record Length", 1000);
            Set(tone, "Quantize Data", false);
            Set(tone, "Attenuation", 6.0);
            tone.DeferBuild = false;

            // Three whole cycles in 1000 samples at 1 MHz, 6 dB below the 16-bit full scale.
            var amplitude = 32767 * Math.Pow(10, -6.0 / 20);
            var samples = Samples(tone);
            Assert.False(tone.HasBuildError);
            Assert.Equal(1000, samples.Length);
            // The actual frequency equals the desired one, because 3 kHz fits a whole number of
            // cycles into the record.
            Assert.Equal(3e3, (double)tone.Parameters.Single(p => p.Name == "Actual Frequency").Data);
            // Every 37th sample is compared with the ideal sine to 6 decimal places.
            for (var k = 0; k < samples.Length; k += 37)
            {
                Assert.Equal(amplitude * Math.Sin(2 * Math.PI * 3e3 * k / 1e6), samples[k], 6);
            }

            // The record length's validator refuses 0: the parameter and the vector stay as they were.
            Set(tone, "Record Length", 0);
            // The refused value leaves the parameter at 1000, and the samples stay at the same
            // length.
            Assert.Equal(1000, (int)tone.Parameters.Single(p => p.Name == "Record Length").Data);
            Assert.Equal(1000, Samples(tone).Length);

            var session = new XElement("Session");
            host.Session.Save(session);
            host.Session.Close();
            host.Session.Open(session);
            // After reopening there is exactly one builder, restored with its name and its
            // samples.
            var restored = host.Manager.VectorGenerator.VectorBuilders.Single();
            Assert.Equal("Tone", restored.Name);
            Assert.Equal(samples, Samples(restored));
        }

        [Fact]
        public void AMultiToneAtZeroHertzShowsTheToneItBuildsAndAViewOfTheRecord()
        {
            var host = new VectorHost("Vector.Common");
            var tones = host.Add("Common.MultiToneVector", "Tones");
            tones.DeferBuild = true;
            Set(tones, "Data Rate", 1e6);
            Set(tones, "Record Length", 1000);
            Set(tones, "Quantize Data", false);
            Set(tones, "Frequency 1", 0.0);
            tones.DeferBuild = false;

            // Odd cycle counts raise the 0 Hz tone to one cycle in the record: 1 kHz, shown as built.
            Assert.Equal(1e3, (double)tones.Parameters.Single(p => p.Name == "Actual Frequency 1").Data);
            // With one cycle in 1000 samples, sample 250 is a quarter cycle in, so sin = 1 and the
            // value is full scale, 32767, with no attenuation.
            Assert.Equal(32767, Samples(tones)[250], 6);

            // With even counts allowed it stays at 0 Hz, and the default view spans the record.
            Set(tones, "Allow even cycle count", true);
            Assert.Equal(0.0, (double)tones.Parameters.Single(p => p.Name == "Actual Frequency 1").Data);
            // 1000 samples at 1 MHz last 1 ms, so the X zoom ends at 0.001 s.
            Assert.Equal(1000 / 1e6, Meta(tones, "DefaultXZoomEnd"), 9);
        }

        [Fact]
        public void TheDefaultViewOfAnUnsignedChirpHoldsItsSamples()
        {
            var host = new VectorHost("Vector.Common");
            var chirp = host.Add("Common.ChirpVector", "Chirp");
            // No DeferBuild is used here, so the chirp is built with its defaults plus unsigned
            // data.
            Set(chirp, "Unsigned Data", true);

            var samples = Samples(chirp);
            // The default Y zoom must enclose both the lowest and the highest sample.
            Assert.InRange(samples.Min(), Meta(chirp, "DefaultYZoomStart"), Meta(chirp, "DefaultYZoomEnd"));
            Assert.InRange(samples.Max(), Meta(chirp, "DefaultYZoomStart"), Meta(chirp, "DefaultYZoomEnd"));
        }

        // A complex sawtooth's Q channel lags I by a quarter cycle: at the first sample, where I is zero, Q is at
        // half the negative amplitude.
        [Fact]
        public void ComplexSawtoothQuadratureLagsAQuarterCycle()
        {
            var host = new VectorHost("Vector.Common");
            var saw = host.Add("Common.SawtoothVector", "Saw");
            saw.DeferBuild = true;
            Set(saw, "Data Rate", 1e6);
            Set(saw, "Desired Frequency", 3e3);
            Set(saw, "Record Length", 1000);
            Set(saw, "Quantize Data", false);
            // Complex data makes VectorData an IComplexSampleData, which the cast below relies on.
            Set(saw, "Generate Complex Data", true);
            saw.DeferBuild = false;

            var data = (IComplexSampleData)saw.VectorData;
            Assert.False(saw.HasBuildError);
            Assert.Equal(0, data.GetData(0, ComplexSample.InPhase), 6);
            Assert.Equal(-32767 / 2.0, data.GetData(0, ComplexSample.Quadrature), 6);
        }
    }
}
