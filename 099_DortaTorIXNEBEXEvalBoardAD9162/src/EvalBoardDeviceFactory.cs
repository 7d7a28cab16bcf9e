using System;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    /// <summary>
    /// Return an instance of a class with features corresponding to the evaluation board.
    /// </summary>
    public class EvalBoardDeviceFactory
    {
        /// <summary>
        /// The lazily created single instance is not locked, so two threads calling GetInstance for
        /// the first time at once could each build a factory. The factory holds no state, so this
        /// only matters if state is ever added.
        /// </summary>
        private static EvalBoardDeviceFactory instance;

        private EvalBoardDeviceFactory() { }

        /// <summary>
        /// Gets an instance of eval board device factory.
        /// </summary>
        /// <returns>An instance of eval board device factory.</returns>
        public static EvalBoardDeviceFactory GetInstance()
        {
            // The first call creates the instance and every later call returns that same object.
            if (instance == null)
            {
                instance = new EvalBoardDeviceFactory();
            }
            return instance;
        }

        /// <summary>
        /// Creates an EvalBoardDevice with features corresponding to the evaluation board.
        /// </summary>
        /// <param name="evalBoard">EvalBoardRef instance for eval board</param>
        public EvalBoardDevice CreateEvalBoardDevice(EvalBoardRef evalBoard)
        {
            // Both names are read without a null check, so a board reference with either name null
            // throws NullReferenceException here, before any matching is done.
            var displayName = evalBoard.DisplayName;
            var resourceName = evalBoard.ResourceName;

            // Remove the Platform Designer *
            if ((displayName.Length > 1) && displayName.StartsWithOrdinal("*", true))
                displayName = displayName.Substring(1);

            // If it's a somewhat old board with an ID EEPROM, simply check its type
            if (resourceName.Contains("AD9162-FMC-EBZ", true))
                return new EvalBoardDeviceAD9162FmcEbz();
            else if (resourceName.Contains("AD9161-FMCC-EBZ", true) ||
                     resourceName.Contains("AD9162-FMCA-EBZ", true) ||
                     resourceName.Contains("AD9162-FMCB-EBZ", true) ||
                     resourceName.Contains("AD9162-FMCC-EBZ", true) ||
                     resourceName.Contains("AD9163-FMCC-EBZ", true) ||
                     resourceName.Contains("AD9164-FMCA-EBZ", true) ||
                     resourceName.Contains("AD9164-FMCB-EBZ", true) ||
                     resourceName.Contains("AD9164-FMCC-EBZ", true) ||
                     displayName.ToUpperInvariant().Contains("AD9161", true) ||
                     displayName.ToUpperInvariant().Contains("AD9162", true) ||
                     displayName.ToUpperInvariant().Contains("AD9163", true) ||
                     displayName.ToUpperInvariant().Contains("AD9164", true))
            {
                // Unfortunately, it was decided that the AD9162-FMC-EBZ happens to have the same EEPROM as
                // what the AD9161/2/3/4 boards were expecting, meaning we can't necessarily know
                // which one we're talking with unless the board name contains something useful...
                return new EvalBoardDeviceAD9162ADF4355FmcEbz();
            }
            else if (resourceName.Contains("AD9166", true) ||
                     displayName.ToUpperInvariant().Contains("AD9166", true))
            {
                // The AD9166 check is only reached after all the AD9161 to AD9164 checks fail. A
                // name that contains both an AD9166 part and one of those parts resolves to the
                // ADF4355 board instead.
                return new EvalBoardDeviceAD9166();
            }
            else if (resourceName.Contains("DRFv1", true))
            {
                // DRFv1, DRF3 and ADEXR are matched only against the resource name, never the
                // display name. "DRFv1" and "DRF3" do not overlap, so their order does not matter.
                return new EvalBoardDeviceDRFV1();
            }
            else if (resourceName.Contains("DRF3", true))
            {
                return new EvalBoardDeviceDRFV3();
            }
            else if (resourceName.Contains("ADEXR", true))
            {
                return new EvalBoardDeviceADEXR();
            }
            else
            {
                // The message includes only the resource name, even when the display name was also
                // checked.
                throw new ArgumentException("Unknown eval board: " + resourceName);
            }
        }
    }
}
