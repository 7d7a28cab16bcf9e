/*
 * Calibrates four DAC channels of a chip through its register interface, then writes averaged
 * calibration codes back. The constructor drives the whole process. For each channel it repeatedly
 * calls calEnableRoutine and reads status bits to judge the run. On a valid run it reads the codes
 * with saveCalCodes and groups them by the value read at index 0x10. Invalid runs adjust that
 * channel's useInit entry before retrying. Once one group holds sixteen readings per code, each
 * code is averaged and written back with writeCalCodesFromArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{
    public class AD9144Calibrate
    {
        private static ushort calsToAverage = 16;
        private static ushort dacs = 4;
        private Chip c;
        /// <summary>
        /// One entry per DAC, keyed by the majority value, then by code index; each list gets one
        /// reading per valid run in that group.
        /// </summary>
        private Dictionary<ushort, Dictionary<ushort, List<ushort>>>[] codes = new Dictionary<ushort, Dictionary<ushort, List<ushort>>>[dacs];
        private ushort[] majorityIsbRefs = new ushort[4];
        /// <summary>
        /// Per-DAC starting value passed to calEnableRoutine; the constructor adjusts it between
        /// retries.
        /// </summary>
        private ushort[] useInit = new ushort[4] { 38, 38, 38, 38 };

        
        public AD9144Calibrate(Chip chip)
        {
            c = chip;

            for (int i = 0; i < dacs; i++)
            {
                codes[i] = new Dictionary<ushort, Dictionary<ushort, List<ushort>>>();
                
                ushort majority = 0;
                Dictionary<ushort, List<ushort>> dataDict = new Dictionary<ushort, List<ushort>>();

                
                // Loops until the group for the latest majority value holds calsToAverage readings
                // per code. Each valid run adds one reading to every list, so checking the first
                // list is enough. A run that is invalid but sets neither highZone nor lowEdge
                // retries with the same value.
                do
                {
                    calEnableRoutine(dacs, useInit[i]);
                    bool lowZone = false;
                    bool highZone = false;
                    bool lowEdge = false;
                    bool highEdge = false;
                    bool validCal = false;

                    // Math.Pow(2, i) selects one channel as a single bit; for example, i = 2
                    // writes 4.
                    c.WriteAddress(0xe8, (ulong)Math.Pow(2, i));
                    if ((c.ReadAddress(0xE9) & 0x80) >> 7 == 1)
                        lowZone = true;
                    if ((c.ReadAddress(0xE9) & 0x20) >> 5 == 1)
                        highZone = true;
                    if ((c.ReadAddress(0xE9) & 0x10) >> 4 == 1)
                        lowEdge = true;

                    c.WriteAddress(0xea, 0x11);
                    ushort polarityBit = c.ReadAddress(0xeb);

                    if (polarityBit == 0x3F || polarityBit == 0x00)
                        highEdge = true;


                    // A run counts as valid only when lowZone is set and highZone, lowEdge and
                    // highEdge are all clear.
                    if (lowZone && !highZone && !lowEdge && !highEdge)
                        validCal = true;


                    if (validCal)
                    {
                        c.WriteAddress(0xe8, (ulong)Math.Pow(2, i));
                        c.WriteAddress(0xea, 0x10);
                        majority = c.ReadAddress(0xeb);

                        // TryGetValue leaves dataDict null when this majority value has not been
                        // seen, which the check below handles.
                        codes[i].TryGetValue(majority, out dataDict);

                        if (dataDict == null || dataDict.Count == 0)
                        {
                            dataDict = saveCalCodes(i);
                            codes[i].Add(majority, dataDict);

                        }
                        else
                            foreach (KeyValuePair<ushort, List<ushort>> reading in saveCalCodes(i))
                                dataDict[reading.Key].AddRange(reading.Value);
                    }
                    else if (highZone == true)
                    {
                        // highZone lowers the value and lowEdge raises it; for example, 38 becomes
                        // 37, so the next call writes 0x80 + 37 to 0xed.
                        useInit[i]--;
                    }
                    else if (lowEdge == true)
                    {
                        useInit[i]++;
                    }
                }
                while (dataDict.Count == 0 || dataDict.Values.First().Count < calsToAverage);

                majorityIsbRefs[i] = majority;


                Dictionary<ushort, ushort> averages = new Dictionary<ushort, ushort>();

                foreach (KeyValuePair<ushort, List<ushort>> code in dataDict)
                {
                    int sum = 0;
                    foreach (ushort b in code.Value)
                    {
                        sum += b;
                    }
                    // Integer division truncates: readings 10, 11 and 11 sum to 32, and 32 / 3
                    // gives 10. An empty list averages to 0.
                    ushort avg = (ushort)(code.Value.Count == 0 ? 0 : sum / code.Value.Count);
                    averages.Add(code.Key, avg);
                }
                writeCalCodesFromArray(averages, i);


            }
        }



        /// <summary>
        /// The parameters shadow the fields of the same names; dacs sets how many single-bit values
        /// are written to 0xe8 before 0x0f is written. With useInit 38, 0xed receives 0x80 + 38 =
        /// 166.
        /// </summary>
        private void calEnableRoutine(ushort dacs, ushort useInit)
        {
            //EnableCal for ALL

            c.WriteAddress(0xef, 0xe0);
            c.WriteAddress(0x1d1, 0xf);
            c.WriteAddress(0x1c6, 2);
            c.WriteAddress(0xed, (ulong)(0x80 + useInit));
            c.WriteAddress(0xee, 0x80);
            c.WriteAddress(0xe7, 0x3a);

            //Power Manage
            c.WriteAddress(0xe8, 0x00);
            for (ushort i = 0; i < dacs; i++)
                c.WriteAddress(0xe8, (ulong)(1 << i));

            c.WriteAddress(0xe9, 0x01);
            // The two pauses make every call take at least one second, which adds up over the
            // repeated runs in the constructor.
            Thread.Sleep(500);
            c.WriteAddress(0xe9, 0x03);
            Thread.Sleep(500);
            c.WriteAddress(0xe9, 0x01);

            c.WriteAddress(0xe8, 0x0f);
            c.WriteAddress(0xe9, 0x01);

            c.WriteAddress(0xe7, 0x00);




            c.WriteAddress(0xea, 0x63);

        }


        /// <summary>
        /// Applies the same validity test as the constructor to one channel, without reading or
        /// storing any codes.
        /// </summary>
        private bool checkCalStatus(int dac)
        {
            bool validCal = false;

            bool lowZone = false;
            bool highZone = false;
            bool lowEdge = false;
            bool highEdge = false;

            c.WriteAddress(0xe8, (ulong)Math.Pow(2, dac));
            if ((c.ReadAddress(0xE9) & 0x80) >> 7 == 1)
                lowZone = true;
            if ((c.ReadAddress(0xE9) & 0x20) >> 5 == 1)
                highZone = true;
            if ((c.ReadAddress(0xE9) & 0x10) >> 4 == 1)
                lowEdge = true;

            c.WriteAddress(0xea, 0x11);
            ushort polarityBit = c.ReadAddress(0xeb);

            if (polarityBit == 0x3F || polarityBit == 0x00)
                highEdge = true;


            if (lowZone && !highZone && !lowEdge && !highEdge)
                validCal = true;

            return validCal;


        }


        /// <summary>
        /// Reads indices 0–17 and 31–63, which is 51 indices and matches the capacity. Each read
        /// writes the index to 0xea and reads 0xeb. Every list in a fresh dictionary holds exactly
        /// one reading.
        /// </summary>
        private Dictionary<ushort, List<ushort>> saveCalCodes(int dac)
        {
            Dictionary<ushort, List<ushort>> data = new Dictionary<ushort, List<ushort>>(51);
            c.WriteAddress(0xe8, (ulong)Math.Pow(2, dac));
            List<ushort> mydata;
            for (ushort i = 0; i < 18; i++)
            {

                c.WriteAddress(0xea, i);
                if (data.TryGetValue(i, out mydata)) { }
                else
                    mydata = new List<ushort>();
                mydata.Add(c.ReadAddress(0xeb));
                data[i] = mydata;
            }
            for (ushort i = 31; i < 64; i++)
            {

                c.WriteAddress(0xea, i);
                if (data.TryGetValue(i, out mydata)) { }
                else
                    mydata = new List<ushort>();
                mydata.Add(c.ReadAddress(0xeb));
                data[i] = mydata;
            }

            
            return data;
        }


        /// <summary>
        /// For each index it writes 0xea and then the averaged value to 0xeb, then sets 0xec to
        /// 0x80 and clears it back to 0x00.
        /// </summary>
        private void writeCalCodesFromArray(Dictionary<ushort, ushort> averages, int dac)
        {
            c.WriteAddress(0xef, 0xe0);
            c.WriteAddress(0xe8, (ulong)Math.Pow(2, dac));
            foreach (KeyValuePair<ushort, ushort> code in averages)
            {
                c.WriteAddress(0xea, code.Key);
                c.WriteAddress(0xeb, code.Value);
                c.WriteAddress(0xec, 0x80);
                c.WriteAddress(0xec, 0x00);

            }

        }
    }
}
