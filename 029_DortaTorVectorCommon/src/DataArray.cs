/*
 * Holds a named series of doubles with an optional sample rate and implements DataVector, so code
 * written against that interface can read the values, count them and show a label. The display
 * index, sub index and display name only feed ToString, which builds the label shown for the
 * series. Data, DisplayName, DisplayIndex, SubIndex and SampleRate are plain stored fields with no
 * checks.
 */
using System;

namespace DortaTor.Vector.Common
{
    public class DataArray : DataVector
    {
        /// <summary>
        /// -1 means no index; ToString then shows only the name.
        /// </summary>
        private int displayIndex = -1;
        public int DisplayIndex
        {
            get { return displayIndex; }
            set { displayIndex = value; }
        }

        public event dDataVectorEvent NumberFormatChanged;
        public event dDataVectorEvent ResolutionChanged;
        public event dCountUpdateRequested CountUpdateRequested;

        private string displayName = "Data Vector";
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// NaN until set, meaning the rate is unknown; NaN equals nothing, not even itself, so test
        /// it with Double.IsNaN.
        /// </summary>
        private Double samplerate = Double.NaN;
        private string subIndex = "";
        private Double[] data = new double[0];
        public Double[] Data
        {
            get { return data; }
            set { data = value; }
        }
        public Double[] DataChunk(int start, int len)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Data setter accepts null, so this returns 0 in that case instead of throwing.
        /// </summary>
        public Int32 Count()
        {
            if (data != null)
                return data.Length;
            return 0;
        }

        public string DataFormat
        {
            get { return "Unknown Format"; }
        }

        public Int32 Resolution
        {
            get { return Int32.MaxValue; }
            set { throw new NotImplementedException(); }
        }
        public DataVectorNumberFormat NumberFormat
        {
            get { return DataVectorNumberFormat.Unknown; }
            set { throw new NotImplementedException(); }
        }

        public Double SampleRate
        {
            get { return samplerate; }
            set { samplerate = value; }
        }

        public string SubIndex
        {
            get { return subIndex; }
            set { subIndex = value; }
        }

        /// <summary>
        /// Example: index 3, sub index "b" and name "Voltage" give "3b: Voltage"; index -1 gives
        /// just "Voltage".
        /// </summary>
        public override string ToString()
        {
            if (displayIndex > -1)
                return displayIndex + subIndex + ": " + displayName;
            else
                return displayName;

        }
    }
}
