using SciChart.Charting.Visuals.Axes.LabelProviders;
using System;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing
{
    /// <summary> A data labeling provider for logic analysis labels. </summary>
    public class LogicAnalysisLabelProvider : NumericLabelProvider
    {
        /// <summary> Formats the label. </summary>
        ///
        /// <param name="dataValue"> The data value. </param>
        ///
        /// <returns> A string. </returns>
        public override string FormatLabel(IComparable dataValue)
        {
            int intVal = Convert.ToInt32(dataValue);

            // Negative values all label as "0".
            if (intVal < 0)
            {
                return "0";
            }

            // Each bit occupies two axis units; odd values carry the bit label and even values
            // stay blank, e.g. 5 gives "Bit No 2" and 4 gives an empty string.
            int bitNumber = intVal / 2;

            return (intVal & 1) == 1 ? string.Format("Bit No {0}", bitNumber) : string.Empty;
        }

        /// <summary> Formats the cursor label. </summary>
        ///
        /// <param name="dataValue"> The data value. </param>
        ///
        /// <returns> A string. </returns>
        public override string FormatCursorLabel(IComparable dataValue)
        {
            int intVal = Convert.ToInt32(dataValue);
            int bitNumber = intVal / 2;

            // Even values read as the bit's low level and odd as high, e.g. 7 gives "B3 High" and
            // 6 gives "B3 Low"; negatives are not clamped here.
            return (intVal & 1) != 1 ? string.Format("B{0} Low", bitNumber) : string.Format("B{0} High", bitNumber);
        }
    }
}
