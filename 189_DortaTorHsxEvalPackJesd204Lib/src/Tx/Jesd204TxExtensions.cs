/*
 * Turns per-converter 16-bit sample vectors into per-lane octet streams for a JESD204 transmit
 * link. Transport chains three steps: LinearMapping packs the samples into one octet sequence
 * interleaved frame by frame, Frames cuts that sequence into F-octet frames, and Lanes deals the
 * frames to L lanes in turn. Each step reads the same parameter object and returns a fully built
 * array rather than a deferred sequence, so argument errors surface as soon as the call is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Numerics;
using DortaTor.HsxEvalPack.Jesd204Lib;

namespace DortaTor.HsxEvalPack.Jesd204Lib.Tx
{
    public static class Jesd204TxExtensions
    {
        /// <summary>
        /// The result holds one byte array per lane, from lane 0 to lane L-1.
        /// </summary>
        public static IEnumerable<byte[]> Transport(
           this IEnumerable<ushort[]> dacVectors,
           IJesd204LinkParams jesd204Params
           )
        {
            return dacVectors.LinearMapping(jesd204Params)
                .Frames(jesd204Params)
                .Lanes(jesd204Params);
        }

        public static IEnumerable<byte> LinearMapping(
           this IEnumerable<ushort[]> dacVectors,
           IJesd204LinkParams jesd204Params)
        {
            ushort[][] dac = dacVectors.ToArray();

            // Octets per sample, which can be fractional: Np = 12 gives 1.5 and Np = 16 gives 2.
            double minimumOctetsPerSample = jesd204Params.Np / (double)8;
            uint samplePerFrame = jesd204Params.S;
            // Counts the 4-bit nibbles per sample, the unit the packing loop works in: Np = 12
            // gives 3 and Np = 16 gives 4.
            int octetsPerSample = (int)(2 * minimumOctetsPerSample);

            int numVects = dac.GetLength(0);
            int vectLength = dac[0].Length;
            // The total packed length is truncated. For example, 2 vectors of 3 samples at Np = 12
            // need 2*3*1.5 = 9 octets.
            int octetLength = (int)(numVects * vectLength * minimumOctetsPerSample);

            byte[] octets = new byte[octetLength];

            int octetIdx = 0;
            int octetNibbleIdx = 0;

            if (numVects != jesd204Params.M)
            {
                throw new ArgumentException("Vector dac dimension doesn't agree with JESD M");
            }

            ushort sample = 0;
            // Each outer step covers one frame of S samples, and within it each converter adds its
            // S samples in turn. With M = 2 and S = 2 the order is v0[0], v0[1], v1[0], v1[1],
            // then v0[2].
            for (uint sampleIdx = 0; sampleIdx < vectLength; sampleIdx += samplePerFrame)
            {
                for (int vectIndx = 0; vectIndx < numVects; vectIndx++)
                {
                    for (int sampleStepIdx = 0; sampleStepIdx < samplePerFrame; sampleStepIdx++)
                    {
                        // A vector that runs out before the frame grid does ends its part of this
                        // frame early.
                        if (sampleIdx + sampleStepIdx > dac[vectIndx].Length - 1)
                        {
                            break;
                        }

                        sample = dac[vectIndx][sampleIdx + sampleStepIdx];

                        for (int i = 0; i < octetsPerSample; i++)
                        {
                            // Bit offset of the nibble to take, highest first. For Np = 12 the
                            // offsets are 8, 4 and 0, so only the low 12 bits of each sample are
                            // sent.
                            int byte3Offset = 4 * ((octetsPerSample - i) - 1);

                            // Writing stops once the truncated octet length is reached.
                            if (octetIdx >= octets.Length)
                            {
                                break;
                            }

                            // Even nibble positions are ORed into the upper half of a zeroed octet
                            // and odd ones into the lower half, so nibbles pack with no gaps: the
                            // 12-bit samples 0xABC and 0xDEF give 0xAB, 0xCD, 0xEF.
                            octets[octetIdx] |= (byte)(((sample >> byte3Offset) & 0xF) << (4 - ((octetNibbleIdx % 2) * 4)));
                            octetNibbleIdx++;

                            if (octetNibbleIdx % 2 == 0)
                            {
                                octetIdx++;
                            }
                        }
                    }
                }
            }
            return octets;
        }

        public static IEnumerable<byte[]> Frames(this IEnumerable<byte> octets,
           IJesd204LinkParams jesd204Params)
        {
            byte[] octs = octets.ToArray(octets.Count());
            int octsPerFramerClock = (int)jesd204Params.F;

            // The length must divide evenly by F, and the message gives the padding needed: 10
            // octets with F = 4 need 2 more.
            if (octs.Length % octsPerFramerClock != 0)
            {
                throw new ArgumentException(String.Format("Octet array length must be a multiple of F. Requires padding of {0} octets", (octsPerFramerClock - octs.Length % octsPerFramerClock)));
            }

            // Frames are consecutive F-octet slices taken in the original order.
            int numFrames = octs.Length / octsPerFramerClock;

            int idx = 0;
            byte[][] outFrames = new byte[numFrames][];
            for (int f = 0; f < numFrames; f++)
            {
                outFrames[f] = new byte[octsPerFramerClock];
                for (int octIdx = 0; octIdx < octsPerFramerClock; octIdx++)
                {
                    outFrames[f][octIdx] = octs[idx++];
                }
            }

            return outFrames;
        }

        public static IEnumerable<byte[]> Lanes(this IEnumerable<byte[]> octets, IJesd204LinkParams jesd204Params)
        {
            byte[][] frames = octets.ToArray();
            int framesLength = frames.Length;
            uint numLanes = jesd204Params.L;
            uint octsPerFramerClock = jesd204Params.F;

            // Octets per lane are whole frames per lane times F, and integer division drops
            // leftover frames. For example, 5 frames with L = 2 and F = 4 give 5/2*4 = 8 octets
            // per lane.
            long octsPerLane = framesLength / numLanes * octsPerFramerClock;

            byte[][] linearizedLanes = new byte[numLanes][];
            for (uint laneIdx = 0; laneIdx < numLanes; laneIdx++)
            {
                linearizedLanes[laneIdx] = new byte[octsPerLane];
                int octIdx = 0;
                // Frame i goes to lane i mod L, so with L = 2 lane 0 takes frames 0, 2 and 4.
                for (uint i = laneIdx; i < frames.Length; i += numLanes)
                {
                    for (int j = 0; j < octsPerFramerClock; j++)
                    {
                        // Once a lane is full, its remaining frames are skipped. In the 5-frame
                        // example, frame 4 never reaches lane 0.
                        if (octIdx > octsPerLane - 1)
                        {
                            break;
                        }

                        linearizedLanes[laneIdx][octIdx++] = frames[i][j];
                    }
                }
            }
            return linearizedLanes;
        }

    }
}
