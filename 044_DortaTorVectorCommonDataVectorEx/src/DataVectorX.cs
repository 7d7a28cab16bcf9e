/*
 * Wraps a group of one or more data vectors as a single IDataVector. Data, format and property
 * access are forwarded to the group's first vector, held in dv. A group of two or more counts as
 * complex, and its display name tags the channel (C) in place of an in-phase or quadrature tag.
 * Both constructors and Update set dv from the group, so the group must not be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Vector.Common.DataVectorExtension
{
    public class DataVectorX : IDataVector
    {
        public event dCountUpdateRequested CountUpdateRequested;
        public event dDataVectorEvent NumberFormatChanged;
        public event dDataVectorEvent ResolutionChanged;

        private List<IDataVector> vectorGroup;

        public DataVectorX(IDataVector dv)
        {
            this.vectorGroup = new List<IDataVector> { dv };
            this.dv = vectorGroup.First();
        }

        /// <summary>
        /// Keeps the caller's list by reference; First throws on an empty list.
        /// </summary>
        public DataVectorX(List<IDataVector> vectorGroup)
        {
            this.vectorGroup = vectorGroup;
            this.dv = vectorGroup.First();
        }

        /// <summary>
        /// Adopts the other wrapper's list by reference, so both then share one group, and dv is
        /// refreshed to that group's first vector.
        /// </summary>
        public void Update (DataVectorX v)
        {
            vectorGroup = v.vectorGroup;
            this.dv = vectorGroup.First();
        }

        /// <summary>
        /// Builds a new array on each call, so changing the array does not change the group.
        /// </summary>
        public IDataVector[] DataVectors { get { return vectorGroup.ToArray(); } }
        public bool IsComplex { get { return vectorGroup.Count > 1; }   }


        public override string ToString()
        {
            return CreateDisplayName();
        }

        private string CreateDisplayName()
        {
            string name;
            /* create the ID name for the X-vector */
            if (vectorGroup != null && vectorGroup.Count > 1)
            {
                // Example: a first vector named "Ch1 (Quadrature)" with DisplayIndex 3 in a group
                // of two gives "3: Ch1 (C)".
                name = dv.DisplayName.Replace("(In-Phase)", "(C)").
                                      Replace("(Quadrature)", "(C)").
                                      Replace("(I)", "(C)").
                                      Replace("(Q)", "(C)");
                return string.Empty + dv.DisplayIndex + ": " + name;
            }
            // A lone vector only has its long tags shortened, so "Ch1 (In-Phase)" at index 3
            // becomes "3: Ch1 (I)".
            name = dv.DisplayName.Replace("(In-Phase)", "(I)").Replace("(Quadrature)", "(Q)");
            return string.Empty + dv.DisplayIndex + ": " + name;
        }

        public IDataVector dv
        {
            get; set;
        }

        /// <summary>
        /// The file that the first vector reads from, or null when it is not a data file.
        /// </summary>
        public string FilePath
        {
            get
            {
                return (dv as DataFile)?.FilePath;
            }
        }

        /// <summary>
        /// This member and those below it answer only from the first vector; other vectors in the
        /// group are not consulted.
        /// </summary>
        public int Count()
        {
            return dv.Count();
        }

        public double[] Data
        {
            get
            {
                return dv.Data;
            }
        }

        public double[] DataChunk(int start, int length)
        {
            return dv.DataChunk(start, length);
        }

        public string DataFormat
        {
            get
            {
                return dv.DataFormat;
            }
        }

        public int DisplayIndex
        {
            get
            {
                return dv.DisplayIndex;
            }
        }

        public string DisplayName
        {
            get
            {
                return dv.DisplayName;
            }
        }

        public DataVectorNumberFormat NumberFormat
        {
            get
            {
                return dv.NumberFormat;
            }
            set
            {
                // Setters change only the first vector and leave the rest of the group unchanged.
                dv.NumberFormat = value;
            }
        }

        public int Resolution
        {
            get
            {
                return dv.Resolution;
            }
            set
            {
                dv.Resolution = value;
            }
        }

        public double SampleRate
        {
            get
            {
                return dv.SampleRate;
            }
            set
            {
                dv.SampleRate = value;
            }
        }

        public string SubIndex
        {
            get
            {
                return dv.SubIndex;
            }
        }

        /// <summary>
        /// Returns true when the first vector's DataFormat contains "text" in any letter case.
        /// Returns false when reading the format throws NotImplementedException; any other
        /// exception propagates.
        /// </summary>
        public bool IsDataFromFile()
        {
            bool res = true;
            try
            {
                res = dv.DataFormat.ToLowerInvariant().Contains("text");
            }
            catch (NotImplementedException)
            {
                res = false;
            }
            return res;


        }

    }
}
