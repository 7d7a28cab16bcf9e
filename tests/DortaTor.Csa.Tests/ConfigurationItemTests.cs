/*
 * Round-trips a double array through ConfigurationItem's string Value under German culture, where
 * the decimal separator is a comma.
 */
using System.Globalization;
using System.Threading;
using DortaTor.Csa.Config;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class ConfigurationItemTests
    {
        [Fact]
        public void AnArrayValueIsSavedAsAListThatReadsBack()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Culture-bound formatting would give '1,5' here and make the comma list ambiguous, so
            // the expected '1.5,2.5' shows culture-independent formatting.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var saved = new ConfigurationItem("Gains", new[] { 1.5, 2.5 });
                Assert.Equal("1.5,2.5", saved.Value);

                var read = new ConfigurationItem { Name = saved.Name, Type = saved.Type, Value = saved.Value };
                Assert.Equal(new[] { 1.5, 2.5 }, read.GetValue<double[]>());
            }
            finally
            {
                // Restores the thread's culture so that later tests on this thread are unaffected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
