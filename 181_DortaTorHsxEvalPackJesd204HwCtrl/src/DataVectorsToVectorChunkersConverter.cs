using DortaTor.Vector.Common;
using DortaTor.Vector.Common.DataVectorExtension;
using DortaTor.Vector.Common.VectorChunker;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.HsxEvalPack.Jesd204HwCtrl
{
    /// <summary>
    /// Splits the input vectors into one chunker array per link, in link order, so the caller can
    /// flatten them into one array where link 0's channels come first.
    /// </summary>
    public class DataVectorsToVectorChunkersConverter : IConverter<IDataVector[], IList<IVectorChunker[]>>
    {
        private bool isComplex;
        private bool isDualLink;

        // Cached parameters necessary for data conversion
        private uint m;

        public DataVectorsToVectorChunkersConverter(uint m, bool isComplex, bool isDualLink)
        {
            this.m = m;
            this.isComplex = isComplex;
            this.isDualLink = isDualLink;
        }

        public IList<IVectorChunker[]> Convert(IDataVector[] sourceObject)
        {
            return GetDataToDownloadInChunks(sourceObject, m, isComplex, isDualLink);
        }

        /// <summary>
        /// Divide and return a list of vector chunkers.  The list of vector chunkers can support up to 2 links, where
        /// link 0's chunker vector are at list index 0 followed by link 1's chunker vector at list index 1.  The list
        /// has a maximum size of 2 for up to 2 links.
        /// </summary>
        /// <param name="vectors"></param>
        /// <param name="m"></param>
        /// <param name="isComplex"></param>
        /// <param name="isDualLink"></param>
        /// <returns></returns>
        private List<IVectorChunker[]> GetDataToDownloadInChunks(IDataVector[] vectors, uint m, bool isComplex, bool isDualLink)
        {
            List<IVectorChunker[]> chunkersPerLink = new List<IVectorChunker[]>();

            if (isComplex)
            {
                uint linkMask = m;

                uint numDacsPerLink = linkMask / 2;  // DAC Indices 0 to (M/2) - 1
 
                // Get the data for link 0.  Data vectors I and Q are paired.
                IDataVector[] dataVectorLink0 = new IDataVector[numDacsPerLink];
                // Link 0 always takes the first vectors of the input, so the input must hold at
                // least numDacsPerLink entries or Array.Copy throws.
                Array.Copy(vectors, 0, dataVectorLink0, 0, numDacsPerLink);

                var chunkerLink0 = CreateDataArrayComplexChunker(dataVectorLink0);
                chunkersPerLink.Add(chunkerLink0);

                if (isDualLink)
                {
                    IDataVector[] dataVectorLink1 = new IDataVector[numDacsPerLink];
                    // Link 1 takes the next block right after link 0's, so a dual link needs twice
                    // numDacsPerLink input vectors.
                    Array.Copy(vectors, numDacsPerLink, dataVectorLink1, 0, numDacsPerLink);

                    var chunkerLink1 = CreateDataArrayComplexChunker(dataVectorLink1);
                    chunkersPerLink.Add(chunkerLink1);
                }
            }
            else
            {
                // Get the data for link 0.
                uint linkMask = m;
                // For real data each vector drives one channel, so a link takes M vectors.
                uint numDacsPerLink = linkMask;  // DAC Indices 0 to M - 1

                IDataVector[] dataVectorLink0 = new IDataVector[numDacsPerLink];
                Array.Copy(vectors, 0, dataVectorLink0, 0, numDacsPerLink);

                var chunkerLink0 = CreateDataArrayRealChunker(dataVectorLink0);
                chunkersPerLink.Add(chunkerLink0);

                if (isDualLink)
                {
                    IDataVector[] dataVectorLink1 = new IDataVector[numDacsPerLink];
                    Array.Copy(vectors, numDacsPerLink, dataVectorLink1, 0, numDacsPerLink);

                    var chunkerLink1 = CreateDataArrayRealChunker(dataVectorLink1);
                    chunkersPerLink.Add(chunkerLink1);
                }
            }

            return chunkersPerLink;
        }

        /// <summary>
        /// Create a vector chunkers according to the number of dac channels. 
        /// A null vector channel will result in injecting some zero padding to the sample stream.  
        /// You need to inject a null vector channel for each dataVectorLink if any of that dataVectorLink dacs are not in use.
        /// Add null vector channels to both true dacs and dummy dacs.
        /// </summary>
        /// <param name="dataVectorXs"></param>
        /// <returns></returns>
        private IVectorChunker[] CreateDataArrayComplexChunker(IDataVector[] dataVectorXs)
        {
            // The result holds two chunkers per input vector, written in I, Q order, so its length
            // is always twice the input length.
            IVectorChunker[] vectorChunkers = new IVectorChunker[dataVectorXs.Length * 2];  // drive 2x dac channels since it's complex
            uint count = 0;
            foreach (var dataVector in dataVectorXs)
            {
                if (dataVector is NullVector)
                {
                    vectorChunkers[count] = new DataChunker(0, 1) { SampleResolution = dataVector.Resolution };
                    count++;
                    vectorChunkers[count] = new DataChunker(0, 1) { SampleResolution = dataVector.Resolution };
                    count++;
                }
                else
                {
                    DataVectorX dataVectorX = (DataVectorX)dataVector;
                    if (dataVectorX.IsDataFromFile())
                    {
                        int numSampsPerDac = dataVector.Count() / 2;
                        vectorChunkers[count] = new FileChunker(dataVectorX.FilePath, 0, numSampsPerDac) { SampleResolution = dataVectorX.Resolution };
                        count++;
                        vectorChunkers[count] = new FileChunker(dataVectorX.FilePath, numSampsPerDac, numSampsPerDac) { SampleResolution = dataVectorX.Resolution };
                        count++;
                    }
                    else
                    {
                        vectorChunkers[count] = new DataChunker(dataVectorX.DataVectors[0].Data) { SampleResolution = dataVectorX.DataVectors[0].Resolution };
                        count++;
                        if (dataVectorX.IsComplex)
                            vectorChunkers[count] = new DataChunker(dataVectorX.DataVectors[1].Data) { SampleResolution = dataVectorX.DataVectors[1].Resolution };
                        else
                            vectorChunkers[count] = new DataChunker(dataVectorX.DataVectors[0].Data) { SampleResolution = dataVectorX.DataVectors[0].Resolution };
                        count++;
                    }
                }
            }
            return vectorChunkers;
        }

        /// <summary>
        /// Builds one chunker per input vector, keeping the input order, with an unused channel
        /// given a zero-length data chunker.
        /// </summary>
        private IVectorChunker[] CreateDataArrayRealChunker(IDataVector[] dataVectorXs)
        {
            IVectorChunker[] vectorChunkers = new IVectorChunker[dataVectorXs.Length];
            uint count = 0;
            foreach (var dataVector in dataVectorXs)
            {
                if (dataVector is NullVector)
                {
                    vectorChunkers[count] = new DataChunker(0, 1);
                    count++;
                }
                else
                {
                    DataVectorX dataVectorX = (DataVectorX)dataVector;
                    if (dataVectorX.IsDataFromFile())
                    {
                        vectorChunkers[count] = new FileChunker(dataVectorX.FilePath) { SampleResolution = dataVectorX.Resolution };
                        count++;
                    }
                    else
                    {
                        vectorChunkers[count] = new DataChunker(dataVectorX.DataVectors[0].Data) { SampleResolution = dataVectorX.Resolution };
                        count++;
                    }
                    
                }
            }
            return vectorChunkers;
        }
    }
}
