/*
 * Represents a data vector that holds no samples of its own and pulls them from the DataNeeded
 * callback on every read of Data or DataChunk. The point count is cached separately: Count raises
 * CountUpdateRequested first, so a handler can call SetCount before the stored value is returned.
 * Setting Resolution or NumberFormat notifies subscribers through events. ToString builds a
 * display label from the index, sub-index and name.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Schema;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

using DortaTor.Csa.Evaluation;
using DortaTor.Vector.Common;

namespace DortaTor.Vector.Common
{
    public class DataGenerated : IDataVector
    {
        public event dDataVectorEvent NumberFormatChanged;
        public event dDataVectorEvent ResolutionChanged;
        public event dCountUpdateRequested CountUpdateRequested;
        private string displayName = "Generated Vector";
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public delegate double[] DataNeededDelegate();

        public double[] Data
        {
            get
            {
                // Data is regenerated on every read, so callers that use it repeatedly should keep
                // the returned array.
                if (DataNeeded != null)
                    return DataNeeded();
                else throw new ArgumentException("No callback for data generation was specified");
            }
        }

        public double[] DataChunk(int start, int length)
        {
            if (DataNeeded != null)
            {
                // The whole series is generated even when only a slice is wanted.
                double[] data = DataNeeded();
                // With 10 samples, start 8 and length 5, the chunk has 5 slots but the loop fills
                // only indices 8 and 9, so the last 3 slots stay 0. A negative start throws inside
                // the loop.
                double[] chunk = new double[Math.Min(length, data.Length)];
                int j = 0;
                for (int i = start; i < Math.Min(start + length, data.Length); i++)
                {
                    chunk[j++] = data[i];
                }
                return chunk;
            }
            else throw new NotImplementedException();
        }

        private string subIndex = string.Empty;
        private int displayIndex = -1;
        //When reporting number of points, if we have to generate all that data, anyway,  
        //we can do that.  Set this value when we have the points easily available.
        private int count;
        public void SetCount(int count)
        {
            this.count = count;
        }

        public int Count()
        {
            // The event is raised synchronously, so a handler that calls SetCount changes the
            // value returned on the next line.
            if (CountUpdateRequested != null)
                CountUpdateRequested(this);

            return count;
        }

        private int resolution;

        public int Resolution
        {
            get { return resolution; }
            set
            {
                resolution = value;
                // Raised on every assignment, even when the value is unchanged.
                if (ResolutionChanged != null)
                    ResolutionChanged(this);
            }
        }

        /// <summary>
        /// Starts as NaN until a caller assigns a rate.
        /// </summary>
        private double samplerate = double.NaN;
        private DataVectorNumberFormat numberFormat
            = DataVectorNumberFormat.Unknown;

        public DataVectorNumberFormat NumberFormat
        {
            get { return numberFormat; }
            set
            {
                // The new format is stored only when a handler exists. Without one the setter
                // throws and the old format is kept.
                if (NumberFormatChanged != null)
                {
                    numberFormat = value;
                    NumberFormatChanged(this);
                }
                else throw new NotImplementedException();
            }
        }

        public double SampleRate
        {
            get { return samplerate; }
            set { samplerate = value; }
        }

        public string DataFormat
        {
            get { return "Unknown Format"; }
        }

        public event DataNeededDelegate DataNeeded;

        public int DisplayIndex
        {
            get { return this.displayIndex; }
            set { this.displayIndex = value; }
        }

        public string SubIndex
        {
            get { return this.subIndex; }
            set { this.subIndex = value; }
        }

        public override string ToString()
        {
            // Index 3, sub-index "b" and the default name give "3b: Generated Vector". Any index
            // below 0 shows only the name.
            if (this.displayIndex > -1)
                return this.displayIndex.ToString() + this.subIndex + ": " + this.displayName;
            else
                return this.displayName;
        }
    }
}
