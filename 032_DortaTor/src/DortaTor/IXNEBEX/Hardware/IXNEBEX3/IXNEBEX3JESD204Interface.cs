/*
 * Builds the JESD204 view of a controller. The constructor creates one framer at index 0 and eight
 * lanes for indices 0–7, all sharing the same device. FramerCount grows the framer list with
 * consecutive indices or trims it from the end. Framers and Lanes return new arrays, so changing
 * them does not alter the lists.
 */
using DortaTor.IXNEBEX.Interfaces;

using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    public class IXNEBEX3JESD204Interface : IxnebexControllerInterfaceBase, IJESD204Interface
    {
        IXNEBEX3Device controller;
        readonly List<IJESD204Framer> framers = new List<IJESD204Framer>();
        readonly List<IJESD204CoreLane> lanes = new List<IJESD204CoreLane>();

        public IXNEBEX3JESD204Interface(IXNEBEX3Device controller)
            :base(controller)
        {
            this.controller = controller;
            //We always add one QBF
            this.framers.Add(new QBF(this.controller, 0));

            for (uint i = 0; i < 8; i++)
            {
                this.lanes.Add(new AlteraLane(this.controller, i));
            }
        }

        public int FramerCount 
        { 
            get { return this.framers.Count; }
            set 
            {
                if (value > this.framers.Count)
                {
                    for (int i = this.framers.Count; i < value; i++)
                    {
                        this.framers.Add(new QBF(this.controller, i));
                    }
                }
                else if (value < this.framers.Count)
                {
                    // Removes from the last index down to value, so any negative count empties the
                    // list. For example, 3 framers set to 1 removes indices 2 and 1.
                    for (int i = this.framers.Count - 1; i >= Math.Max(value, 0); i--)
                    {
                        this.framers.Remove(this.framers[i]);
                    }
                }
            }
        }

        public IJESD204Framer[] Framers { get { return this.framers.ToArray(); } }
        public IJESD204CoreLane[] Lanes { get { return this.lanes.ToArray(); } }
    }
}
