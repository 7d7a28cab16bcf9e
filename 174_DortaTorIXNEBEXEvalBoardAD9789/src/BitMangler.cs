#region Using directives

using System;
using System.Collections.Generic;

#endregion

namespace DortaTor.IXNEBEX.EvalBoard.AD9789
{
    internal abstract class BitManglerBase : IBitMangler
    {
        public abstract double[,] Mangle(uint[] raw_output);

        public abstract double[,] Mangle(double[] DataI, double[] DataQ);

        protected virtual Tuple<ulong, ulong> RemapBits(ulong Rsample)
        {
            long Ri = 0;
            ulong Rq = 0;

            Ri |= (((long)Rsample & 0x0001) << 11);
            Rq |= ((Rsample & 0x0002) << 10);

            Ri |= (((long)Rsample & 0x0004) << 8);
            Rq |= ((Rsample & 0x0008) << 7);

            Ri |= (((long)Rsample & 0x0010) << 5);
            Rq |= ((Rsample & 0x0020) << 4);

            Ri |= (((long)Rsample & 0x0040) << 2);
            Rq |= ((Rsample & 0x0080) << 1);

            Ri |= (((long)Rsample & 0x0100) >> 3);
            Rq |= ((Rsample & 0x0200) >> 5);

            Ri |= (((long)Rsample & 0x0400) >> 6);
            Rq |= ((Rsample & 0x0800) >> 8);

            Ri |= (((long)Rsample & 0x1000) >> 9);
            Rq |= ((Rsample & 0x2000) >> 11);

            Ri |= (((long)Rsample & 0x4000) >> 12);
            Rq |= ((Rsample & 0x8000) >> 14);

            return new Tuple<ulong, ulong>((ulong)Ri, Rq);
        }
    }

    internal class LowSpeedBitMangler : BitManglerBase
    {
        private readonly int busWidth;

        public LowSpeedBitMangler(int busWidth)
        {
            this.busWidth = busWidth;
        }

        public override double[,] Mangle(uint[] raw_output)
        {
            List<double> I_data = new List<double>();
            List<double> Q_data = new List<double>();

            for (int i = 0; i < raw_output.Length; ++i)
            {
                ulong Rsample = raw_output[i];

                var d = RemapBits(Rsample);

                if (busWidth != 3)
                {
                    I_data.Add(Convert.ToDouble(d.Item1));
                    I_data.Add(Convert.ToDouble(0));
                    Q_data.Add(Convert.ToDouble(d.Item2));
                    Q_data.Add(Convert.ToDouble(0));
                }
                else
                {
                    Q_data.Add(Convert.ToDouble(d.Item2));
                    I_data.Add(Convert.ToDouble(d.Item1));
                }
            }

            // Both lists always grow by the same amount, so the Max is just their shared count;
            // empty input gives a 2-by-0 array.
            var tmp_arr = new double[2, Math.Max(I_data.Count, Q_data.Count)];

            for (int i = 0; i < tmp_arr.GetLength(1); ++i)
            {
                tmp_arr[0, i] = I_data[i];
                tmp_arr[1, i] = Q_data[i];
            }

            return tmp_arr;
        }

        public override double[,] Mangle(double[] DataI, double[] DataQ)
        {
            throw new NotSupportedException();
        }
    }
}
