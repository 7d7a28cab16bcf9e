using System.ComponentModel;

namespace DortaTor.Csa.Evaluation.Enumerations
{
    /// <summary>
    /// The supported enumeration choices for font-weights of controls
    /// </summary>
    public enum FontWeightsEnum
    {
        /// <summary>
        /// ligh font weight
        /// </summary>
        [Description("Light")]
        Light,

        /// <summary>
        /// normal font weight
        /// </summary>
        [Description("Normal")]
        Normal,

        /// <summary>
        /// semibold font weight
        /// </summary>
        [Description("SemiBold")]
        SemiBold,

        /// <summary>
        /// bold font weight
        /// </summary>
        [Description("Bold")]
        Bold,

        /// <summary>
        /// ultra bold font weight
        /// </summary>
        [Description("UltraBold")]
        UltraBold
    }
}
