using System;
using DortaTor.Csa.Numerics;
using System.Numerics;

namespace DortaTor.Vector.Common.VectorChunker
{
    public class DataChunker : VectorChunker, IVectorChunker
    {
        public DataChunker(double[] data)
        {
            // The lambda reads sourceData only when it is called, so it works once ClassInit has
            // stored the array.
            sampleTypeConverter = (i) => Convert.ToDouble(((double[])sourceData)[i]);
            this.ClassInit(data, data.Length);
        }

        public DataChunker(ushort[] data)
        {
            sampleTypeConverter = (i) => Convert.ToDouble(((ushort[])sourceData)[i]);
            this.ClassInit(data, data.Length);
        }

        public DataChunker(int[] data)
        {
            sampleTypeConverter = (i) => Convert.ToDouble(((int[])sourceData)[i]);
            this.ClassInit(data, data.Length);
        }

        public DataChunker(string[] data)
        {
            sampleTypeConverter = (i) => Convert.ToDouble(((string[])sourceData)[i]);
            this.ClassInit(data, data.Length);
        }

        public DataChunker(double data, int length)
        {
            sampleTypeConverter = (i) => data;
            this.ClassInit(data, length);
            // For the constant form the pad value equals the constant, so samples beyond length
            // just continue it.
            PadValue = data;
        }

        #region IVectorChunker
        public override void Close()
        {
            base.Close();
        }
        #endregion
        
        #region IBaseVector
        public int SampleResolution { get; set; }
        #endregion

        protected override void ClassInit(object data, int length)
        {
            base.ClassInit(data, length);
            SampleResolution = 0;
        }

    }
}
