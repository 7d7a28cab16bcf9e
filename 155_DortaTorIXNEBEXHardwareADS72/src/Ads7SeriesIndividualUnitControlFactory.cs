using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Hardware.ADS72.Utils;

namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    /// <summary>
    /// This class represents a factory to create the individual unit control interface based on device
    /// </summary>
    public class Ads7SeriesIndividualUnitControlFactory
    {
        /// <summary>
        /// Lazy singleton without locking; concurrent first calls could each create an instance.
        /// </summary>
        private static Ads7SeriesIndividualUnitControlFactory uniqueInstance;

        /// <summary>
        /// Constructor for the <see cref="Ads7SeriesIndividualUnitControlFactory"/>
        /// </summary>
        private Ads7SeriesIndividualUnitControlFactory()
        {

        }

        /// <summary>
        /// This method returns an instance of the <see cref="Ads7SeriesIndividualUnitControlFactory"/>
        /// </summary>
        /// <returns></returns>
        public static Ads7SeriesIndividualUnitControlFactory GetInstance()
        {
            if (uniqueInstance == null)
                uniqueInstance = new Ads7SeriesIndividualUnitControlFactory();

            return uniqueInstance;
        }

        /// <summary>
        /// This method returns an instance of the <see cref="IndividualUnitControl"/>
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public IndividualUnitControl Create(Ads7SeriesDevice device)
        {
            // Each panel gets a freshly read exclude list from the relative file name.
            var evalBoardCollection = new FileBasedEvalBoardExcludeCollection(@"IxnebexEvalBoardExclude.txt");
            // "ads8-v1" is tested before "v1" because it also contains "v1"; all known names
            // currently yield the same panel type.
            if (device.FriendlyName.ToLowerInvariant().Contains("ads8-v1"))
            {
                return new IndividualUnitPlugin(device, evalBoardCollection);
            }
            else if (device.FriendlyName.ToLowerInvariant().Contains("v1"))
            {
                return new IndividualUnitPlugin(device, evalBoardCollection);
            }
            else if (device.FriendlyName.ToLowerInvariant().Contains("v2"))
            {
                return new IndividualUnitPlugin(device, evalBoardCollection);
            }
            else
            {
                // A friendly name with none of these markers has no panel.
                throw new System.Exception("Unknown device!");
            }
        }
    }
}
