/*
 * Presents one hardware device as a JESD204 interface made of framers and lanes, each built on
 * that same parent device and given its own index. The constructor creates one framer and a fixed
 * set of eight lanes, and callers can later grow or shrink the framer list through FramerCount.
 * The Framers and Lanes properties hand out array snapshots, so callers cannot change the internal
 * lists. A small helper class also pairs a board interface with a board reference for display in a
 * list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    /// <summary>
    /// Couples an evaluation board interface with one of its device references, so a selected entry
    /// gives back both objects.
    /// </summary>
    internal class EvalBoardComboBoxItem
    {
        EvalBoardRef dev;
        IEvalBoardInterface ifce;
        public EvalBoardComboBoxItem(IEvalBoardInterface iface, EvalBoardRef device)
        {
            dev = device;
            ifce = iface;
        }

        /// <summary>
        /// The text shown for this item is the referenced device's display name.
        /// </summary>
        public override string ToString()
        {
            return dev.DisplayName;
        }

        public IEvalBoardInterface Interface { get { return ifce; } }
        public EvalBoardRef Device { get { return dev; } }
    }


    public class IXNEBEX3_JESD204Interface: JESD204Interface {
        IHardwareDevice device;

        List<JESD204Framer> framers = new List<JESD204Framer>();
        List<JESD204Lane> lanes = new List<JESD204Lane>();

        /// <summary>
        /// Starts with a single framer at index 0 and lanes 0 through 7, all sharing the parent
        /// device.
        /// </summary>
        public IXNEBEX3_JESD204Interface(IHardwareDevice parent) {
            device = parent;
            framers.Add(new QBF(device, 0));
            for (int i = 0; i < 8; ++i) {
                lanes.Add(new AlteraLane(device, i));
            }
        }

        public int FramerCount {
            get {
                return framers.Count();
            }
            // New framers are appended with indices that continue from the current count, and
            // framers are removed from the end. For example, going from 1 to 3 adds framers 1 and
            // 2, and going back to 1 removes index 2 and then index 1. Setting the count to 0
            // removes every framer.
            set {
                if (value > framers.Count) {
                    for (int i = framers.Count; i < value; ++i) {
                        framers.Add(new QBF(device, i));
                    }
                } else if (value < framers.Count) {
                    for (int i = framers.Count - 1; i >= value; --i) {
                        framers.Remove(framers[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Each call builds a new array, so reordering or replacing its entries does not affect the
        /// stored list, although the framer objects themselves are shared.
        /// </summary>
        public JESD204Framer[] Framers {
            get {
                return framers.ToArray();
            }
        }

        public int LaneCount {
            get {
                return lanes.Count;
            }
            set {
                throw new NotImplementedException("Lane count is read-only");
            }
        }

        public JESD204Lane[] Lanes {
            get {
                return lanes.ToArray();
            }
        }

        public void SetSignalLAPort(string signal, int location) {
            throw new NotImplementedException();
        }

        public int GetSignalLAPort(string signal) {
            throw new NotImplementedException();
        }

        public bool SyncClocks(bool forceReset) {
            throw new NotImplementedException();
        }

        public bool SyncClocks() {
            throw new NotImplementedException();
        }

        public string GetStatus() {
            throw new NotImplementedException();
        }

        public bool EnableTx {
            get {
                throw new NotImplementedException();
            }
            set {
                throw new NotImplementedException();
            }
        }

        public void SoftReset() {
        }

        public bool EnableSysRefSourcing {
            get {
                throw new NotImplementedException();
            }
            set {
                throw new NotImplementedException();
            }
        }

        public bool EnableSyncSourcing {
            get {
                throw new NotImplementedException();
            }
            set {
                throw new NotImplementedException();
            }
        }

        public void DownloadData(ushort[][] dataVectorsLink1) {
            throw new NotImplementedException();
        }

        public void DownloadData(ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2) {
            throw new NotImplementedException();
        }

        public PRBSMode PRBSMode {
            get {
                throw new NotImplementedException();
            }
            set {
                throw new NotImplementedException();
            }
        }
    }
}
