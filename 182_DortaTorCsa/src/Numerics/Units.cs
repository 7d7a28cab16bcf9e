using System;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Specifies the unit for a number.
    /// </summary>
#pragma warning disable 612
    public enum Units
#pragma warning restore 612
    {
        /// <summary>
        /// No unit.
        /// </summary>
        [UnitsAttributes(Abbreviation = "")]
        None = 0,

        /// <summary>
        /// The ampere unit of electric current, which is a fundamental unit of the SI system.
        /// </summary>
        [UnitsAttributes(Abbreviation = "A")]
        Amps = 1,

        /// <summary>
        /// The bit unit of information.
        /// </summary>
        [UnitsAttributes(Abbreviation = "b")]
        Bits = 2,

        /// <summary>
        /// The byte unit of information.
        /// </summary>
        [UnitsAttributes(Abbreviation = "B")]
        Bytes,

        /// <summary>
        /// The coulomb unit of electric charge.
        /// </summary>
        [UnitsAttributes(Abbreviation = "C")]
        Coulombs,

        /// <summary>
        /// The decibel unit for expressing logarithmic voltage ratios.
        /// </summary>
        [UnitsAttributes(Abbreviation = "dB")]
        dB,

        /// <summary>
        /// The decibel unit for expressing power ratio of a signal to full scale.
        /// </summary>
        [UnitsAttributes(Abbreviation = "dBFS")]
        dBFS,

        /// <summary>
        /// The decibel unit for expressing logarithmic ratios.
        /// </summary>
        [UnitsAttributes(Abbreviation="dBc")] 
        dBc,

        /// <summary>
        /// The decibel unit for expressing logarithmic power ratios.
        /// </summary>
        [UnitsAttributes(Abbreviation = "dBV")] 
        dBV,

        /// <summary>
        /// The Celsius unit of temperature.
        /// </summary>
        [UnitsAttributes(Abbreviation = "°C")]
        DegC,

        /// <summary>
        /// The Fahrenheit unit of temperature.
        /// </summary>
        [UnitsAttributes(Abbreviation = "°F")]
        DegF,

        /// <summary>
        /// The Kelvin scale of thermodynamic temperature, which is a fundamental unit of the SI system.
        /// </summary>
        [UnitsAttributes(Abbreviation = "°K")]
        DegK,

        /// <summary>
        /// The degree unit for angle measurement.
        /// </summary>
        [UnitsAttributes(Abbreviation = "°")]
        Degrees,

        /// <summary>
        /// The farad unit of electric capacitance.
        /// </summary>
        [UnitsAttributes(Abbreviation = "F")]
        Farads,

        /// <summary>
        /// The gram unit of mass.
        /// </summary>
        [UnitsAttributes(Abbreviation = "g")]
        Grams,

        /// <summary>
        /// The henry unit of electric inductance.
        /// </summary>
        [UnitsAttributes(Abbreviation = "H")]
        Henrys,

        /// <summary>
        /// The hertz unit of frequency.
        /// </summary>
        [UnitsAttributes(Abbreviation = "Hz")]
        Hz,

        /// <summary>
        /// The meter unit of length, which is a fundamental unit of the SI system.
        /// </summary>
        [UnitsAttributes(Abbreviation = "m")]
        Meters,

        /// <summary>
        /// The newton unit of force.
        /// </summary>
        [UnitsAttributes(Abbreviation = "N")]
        Newtons,

        /// <summary>
        /// The ohm unit of electrical resistance.
        /// </summary>
        [UnitsAttributes(Abbreviation = "Ω")]
        Ohms,

        /// <summary>
        /// The radian unit for angle measurement.
        /// </summary>
        [UnitsAttributes(Abbreviation = "rad")]
        Radians,

        /// <summary>
        /// The sample unit of information.
        /// </summary>
        [UnitsAttributes(Abbreviation = "Samp")]
        Samples,

        /// <summary>
        /// The second unit of time, which is a fundamental unit of the SI system.
        /// </summary>
        [UnitsAttributes(Abbreviation = "s")]
        Seconds,

        /// <summary>
        /// The volt unit of electric potential.
        /// </summary>
        [UnitsAttributes(Abbreviation = "V")]
        Volts,

        /// <summary>
        /// The watt unit of power.
        /// </summary>
        [UnitsAttributes(Abbreviation = "W")]
        Watts,

        /// <summary>
        /// The decibel unit per Hz for expressing power ratio of a signal to full scale.
        /// </summary>
        [UnitsAttributes(Abbreviation = "dBFSPerHz")] 
        dBFSPerHz,

        /// <summary>
        /// The codes unit of digital to analog conversion.
        /// </summary>
        [UnitsAttributes(Abbreviation = "LSBs")]
        Codes,

        /// <summary>
        /// The hex unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "0x")]
        Hex,

        /// <summary>
        /// ppm unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "ppm")]
        ppm,

        /// <summary>
        /// ppb unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "ppb")]
        ppb,

        /// <summary>
        /// ppt unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "ppt")]
        ppt,

        /// <summary>
        /// ppq unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "ppq")]
        ppq,

        /// <summary>
        /// bps unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "bps")]
        bps,

        /// <summary>
        /// Bps unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "Bps")]
        Bps,

        /// <summary>
        /// bars unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "bar")]
        Bars,

        /// <summary>
        /// relative acceleration unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "g")]
        AccelerationGs,

        /// <summary>
        /// lux unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "lux")]
        Lux,

        /// <summary>
        /// psi unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "psi")]
        Psi,

        /// <summary>
        /// relative humidity unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "%RH")]
        RelativeHumidity,

        /// <summary>
        /// Sps unit of a number.
        /// </summary>
		[Obsolete("Use sps instead")]
        [UnitsAttributes(Abbreviation = "Sps")]
        Sps,

        /// <summary>
        /// sps unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "sps")]
        sps,

        /// <summary>
        /// Decibel scale for power relative to 1 mw.
        /// </summary>
        [UnitsAttributes(Abbreviation = "dBm")]
        dBm,

        /// <summary>
        /// Decibel scale for power relative to 1 W.
        /// </summary>
        [UnitsAttributes(Abbreviation = "dBW")]
        dBW,

        /// <summary>
        /// Least significant bit unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "LSB")]
        LSB,

        /// <summary>
        /// percent unit of a number.
        /// </summary>
        [UnitsAttributes(Abbreviation = "%")]
        Percent
    }
}
