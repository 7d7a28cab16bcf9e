/*
 * Checks CalculationFormatter as an ICustomFormatter: string.Format renders SpurExclude as "Spur,
 * Exclude", while a string argument, even a mode's name, throws ArgumentException and a null
 * argument throws ArgumentNullException.
 */
using System;
using DortaTor.Csa.Analysis.Enumerations;
using Xunit;

namespace DortaTor.Csa.Analysis.Tests
{
    public class CalculationFormatterTests
    {
        [Fact]
        public void FormatsCalculationModesOnly()
        {
            var formatter = new CalculationFormatter();

            Assert.Equal("Spur, Exclude", string.Format(formatter, "{0}", PowerCalculationMode.SpurExclude));
            Assert.Throws<ArgumentException>(() => formatter.Format(null, "Reference", formatter));
            Assert.Throws<ArgumentNullException>(() => formatter.Format(null, null, formatter));
        }
    }
}
