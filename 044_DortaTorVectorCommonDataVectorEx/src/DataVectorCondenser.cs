/*
 * Groups data vectors that share a DisplayIndex and wraps each group in one DataVectorX. It can
 * also flatten such wrappers back into a plain list of vectors. Condense calls GroupVectors, which
 * refills a dictionary held by the instance, so each call discards the grouping from the call
 * before. Expand concatenates each wrapper's vectors in the order the wrappers are given.
 */
using System.Collections.Generic;

namespace DortaTor.Vector.Common.DataVectorExtension
{
    public class DataVectorCondenser
    {
        private Dictionary<int, List<IDataVector>> groupedDataVectors;
        public DataVectorCondenser()
        {
            groupedDataVectors = new Dictionary<int, List<IDataVector>>();
        }
        public List<DataVectorX> Condense(IDataVector[] dataVectors)
        {
            GroupVectors(dataVectors);
            List<DataVectorX> dataVectorXs = new List<DataVectorX>();
            foreach (var g in groupedDataVectors.Values)
            {
                dataVectorXs.Add(new DataVectorX(g));
            }
           return dataVectorXs;
        }

        /// <summary>
        /// Returns the instance's own dictionary, not a copy, so a later Condense or GroupVectors
        /// call clears and refills what a caller holds. Example: vectors with indices 1, 1 and 2
        /// give key 1 holding two vectors in input order, and key 2 holding one.
        /// </summary>
        public Dictionary<int, List<IDataVector>> GroupVectors(IDataVector[] dataVectors)
        {
            groupedDataVectors.Clear();

            foreach (var dv in dataVectors)
            {
                int key = dv.DisplayIndex;

                List<IDataVector> vectorGroup;
                if (!groupedDataVectors.TryGetValue(key, out vectorGroup))
                {
                    vectorGroup = new List<IDataVector>();
                    groupedDataVectors.Add(key, vectorGroup);
                }
                vectorGroup.Add(dv);
            }
            return groupedDataVectors;
        }
        public List<IDataVector> Expand(DataVectorX[] dataVectorsX)
        {
            List<IDataVector> dataVectors = new List<IDataVector>();

            foreach (var dvX in dataVectorsX)
            {
                foreach(IDataVector dv in dvX.DataVectors)
                {
                    dataVectors.Add(dv);
                }
            }
            return dataVectors;
        }
    }
}
