/*
 * Builds busy indicators on request. Whatever BusyIndicatorType is passed, the result is a new
 * AceFluentBusyIndicator, so callers always get a fresh, non-null instance.
 */
using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa.Enumerations;
using DortaTor.Csa.UI.Interfaces;

namespace DortaTor.Csa.Evaluation.UI.Controls.Busy
{
    public class BusyIndicatorFactory : IBusyIndicatorFactory
    {
        public IBusyIndicator CreateBusyIndicator(BusyIndicatorType busyIndicatorType)
        {
            IBusyIndicator busyIndicator = null;

            switch (busyIndicatorType)
            {
                case BusyIndicatorType.AceFluentIndicator:
                    busyIndicator = new AceFluentBusyIndicator();
                    break;
                // Unrecognised enum values land here and still get the same indicator instead of
                // null.
                default:
                    // default to ace fluent busy indicator
                    busyIndicator = new AceFluentBusyIndicator();
                    break;
            }

            return busyIndicator;
        }
    }
}
