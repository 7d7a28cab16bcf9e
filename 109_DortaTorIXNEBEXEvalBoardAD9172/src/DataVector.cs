/*
 * Groups data vectors by their DisplayIndex so that vectors sharing an index can be shown as one
 * entry, and flattens such groups back into a plain list. DataVectorCondenser builds the groups in
 * a dictionary that it reuses between calls, then wraps each group in a DataVectorX. DataVectorX
 * implements IDataVector itself by forwarding data, format, index and setting reads and writes to
 * the first vector of its group. It treats a group of more than one vector as complex, and its
 * display text rewrites in-phase and quadrature markers to match that grouping.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Vector.Common;

    public class DataVectorCondenser
    {
        /// <summary>
        /// Reused by every GroupVectors call, which clears it first; GroupVectors returns this same
        /// instance, so a dictionary a caller holds is emptied and refilled by the next grouping or
        /// condensing.
        /// </summary>
        Dictionary<int, List<IDataVector>> groupedDataVectors;

        public DataVectorCondenser()
        {
            groupedDataVectors = new Dictionary<int, List<IDataVector>>();
        }

        /// <summary>
        /// Each group becomes one DataVectorX, and an empty input gives an empty list; vectors with
        /// indices 0, 1, 1 yield two entries, the second of them complex.
        /// </summary>
        public List<DataVectorX> Condense(IDataVector[] dataVectors)
        {
            GroupVectors(dataVectors);
            var condensedDataVectors = new List<DataVectorX>();

            foreach (var vectorGroup in groupedDataVectors.Values)
            {
                condensedDataVectors.Add(new DataVectorX(vectorGroup));
            }
            return condensedDataVectors;
        }

        public Dictionary<int, List<IDataVector>> GroupVectors(IDataVector[]  dataVectors)
        {
            groupedDataVectors.Clear();
            foreach (IDataVector dv in dataVectors)
            {
                int index = dv.DisplayIndex;
                List<IDataVector> vectorGroup;

                // The first vector seen for an index creates that index's list; later vectors with
                // the same index are appended, which keeps input order within the group.
                if (!groupedDataVectors.TryGetValue(index, out vectorGroup))
                {
                    vectorGroup = new List<IDataVector>();
                    groupedDataVectors.Add(index, vectorGroup);
                }
                vectorGroup.Add(dv);
            }
            return groupedDataVectors;
        }

        /// <summary>
        /// Reverses Condense by concatenating each wrapper's members in wrapper order, so a complex
        /// wrapper contributes all of its vectors.
        /// </summary>
        public List<IDataVector> Expand(DataVectorX[] dataVectorsX)
        {
            List<IDataVector> dataVectors = new List<IDataVector>();
            foreach (DataVectorX dvx in dataVectorsX)
            {
                foreach (IDataVector dv in dvx.DataVectors)
                {
                    dataVectors.Add(dv);
                }
            }
            return dataVectors;
        }
    }

    public class DataVectorX : IDataVector
    {
        List<IDataVector> vectorGroup;
        /// <summary>
        /// The first member of the group; every forwarded property and method reads or writes this
        /// vector only.
        /// </summary>
        public IDataVector dv { get; set; }

        public DataVectorX( IDataVector dv)
        {
            this.vectorGroup = new List<IDataVector> { dv};
            this.dv = vectorGroup.First();
        }

        /// <summary>
        /// First() throws InvalidOperationException on an empty list, so a group needs at least one
        /// vector.
        /// </summary>
        public DataVectorX(List<IDataVector> vectorGroup)
        {
            // Keeps the caller's list reference rather than a copy, so later changes to that list
            // alter this wrapper's members.
            this.vectorGroup = vectorGroup;
            this.dv = vectorGroup.First();

        }
        public IDataVector[] DataVectors
        {
            get
            {
                // Returns a new array on each call, so changing the array leaves the group
                // untouched.
                return this.vectorGroup.ToArray();
            }
        }

        public bool IsComplex
        {
            get
            {
                return vectorGroup.Count > 1;
            }
        }

        public event dCountUpdateRequested CountUpdateRequested;
        public event dDataVectorEvent NumberFormatChanged;
        public event dDataVectorEvent ResolutionChanged;

        public double[] Data
        {
            get
            {
                return this.dv.Data;
            }
        }

        public string DataFormat
        {
            get
            {
                return this.dv.DataFormat;
            }
        }

        public int DisplayIndex
        {
            get
            {
                return this.dv.DisplayIndex;
            }
        }

        public string DisplayName
        {
            get
            {
                return this.dv.DisplayName;
            }
        }

        /// <summary>
        /// This setter and the others below change only the first member, not the rest of the
        /// group.
        /// </summary>
        public DataVectorNumberFormat NumberFormat
        {
            get
            {
                return this.dv.NumberFormat;
            }
            set
            {
                this.dv.NumberFormat = value;
            }
        }

        public int Resolution
        {
            get
            {
                return this.dv.Resolution;
            }
            set
            {
                this.dv.Resolution = value;
            }
        }

        public double SampleRate
        {
            get
            {
                return this.dv.SampleRate;
            }
            set
            {
                this.dv.SampleRate = value;
            }
        }

        public string SubIndex
        {
            get
            {
                return this.dv.SubIndex;
            }
        }

        /// <summary>
        /// Returns true when the first member's DataFormat contains "text" in any letter case; a
        /// member that throws NotImplementedException for its format is treated as not coming from
        /// a file.
        /// </summary>
        public bool IsDataFromFile()
        {
            bool result = true;
            try
            {
                result = dv.DataFormat.ToLowerInvariant().Contains("text");
            }
            catch (System.NotImplementedException)
            {
                result = false;
            }
            return result;
        }

        public void Update(DataVectorX v)
        {
            // Takes over v's list by reference, so both wrappers then share the same group.
            this.vectorGroup = v.vectorGroup;
            this.dv = vectorGroup.First();
        }

        public override string ToString()
        {
            return CreateDisplayName();
        }

        public int Count()
        {
            return this.dv.Count();
        }

        public double[] DataChunk(int start, int length)
        {
            return this.dv.DataChunk(start, length);
        }

        private string CreateDisplayName()
        {
            string s;

            // Two grouped vectors with DisplayIndex 3 and first name "Tone (I)" show "3: Tone
            // (C)", while a lone vector named "Tone (In-Phase)" shows "3: Tone (I)".
            if (vectorGroup != null && vectorGroup.Count > 1)
            {
                s = dv.DisplayName.Replace("(In-Phase)", "(C)").Replace("(Quadrature)", "(C)").Replace("(I)", "(C)").Replace("(Q)", "(C)");
                return string.Empty + dv.DisplayIndex + ": " + s;
            }
            else
            {
                s = dv.DisplayName.Replace("(In-Phase)", "(I)").Replace("(Quadrature)", "(Q)");
                return string.Empty + dv.DisplayIndex + ": " + s;
            }
        }
    }

}
