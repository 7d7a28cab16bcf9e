namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Specifies the prefix for a number.
    /// </summary>
    public enum Prefixes
    {
        /// <summary>
        /// Specifies the prefix should be automatically determined.
        /// </summary>
        Auto = 0x7fffffff,

        /// <summary>
        /// Specifies no prefix.
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies a y- prefix, which is equal to 10^-24
        /// </summary>
        Yocto = -24,

        /// <summary>
        /// Specifies a z- prefix, which is equal to 10^-21
        /// </summary>
        Zepto = -21,

        /// <summary>
        /// Specifies a a- prefix, which is equal to 10^-18
        /// </summary>
        Atto = -18,

        /// <summary>
        /// Specifies a f- prefix, which is equal to 10^-15
        /// </summary>
        Femto = -15,

        /// <summary>
        /// Specifies a p- prefix, which is equal to 10^-12
        /// </summary>
        Pico = -12,

        /// <summary>
        /// Specifies a n- prefix, which is equal to 10^-9
        /// </summary>
        Nano = -9,

        /// <summary>
        /// Specifies a u- prefix, which is equal to 10^-6
        /// </summary>
        Micro = -6,

        /// <summary>
        /// Specifies a m- prefix, which is equal to 10^-3
        /// </summary>
        Milli = -3,

        /// <summary>
        /// Specifies a c- prefix, which is equal to 10^-2
        /// </summary>
        Centi = -2,

        /// <summary>
        /// Specifies a d- prefix, which is equal to 10^-1
        /// </summary>
        Deci = -1,

        /// <summary>
        /// Specifies a da prefix, which is equal to 10^1
        /// </summary>
        Deca = 1,

        /// <summary>
        /// Specifies a h- prefix, which is equal to 10^2
        /// </summary>
        Hecto = 2,

        /// <summary>
        /// Specifies a k- prefix, which is equal to 10^3
        /// </summary>
        Kilo = 3,

        /// <summary>
        /// Specifies a M- prefix, which is equal to 10^6
        /// </summary>
        Mega = 6,

        /// <summary>
        /// Specifies a g- prefix, which is equal to 10^9
        /// </summary>
        Giga = 9,

        /// <summary>
        /// Specifies a T- prefix, which is equal to 10^12
        /// </summary>
        Tera = 12,

        /// <summary>
        /// Specifies a P- prefix, which is equal to 10^15
        /// </summary>
        Peta = 15,

        /// <summary>
        /// Specifies a E- prefix, which is equal to 10^18
        /// </summary>
        Exa = 18,

        /// <summary>
        /// Specifies a Z- prefix, which is equal to 10^21
        /// </summary>
        Zetta = 21,

        /// <summary>
        /// Specifies a Y- prefix, which is equal to 10^24
        /// </summary>
        Yotta = 24,
        NA = 0x7ffffffe,
        NotAssigned = 0x7ffffffd,
    }
}
