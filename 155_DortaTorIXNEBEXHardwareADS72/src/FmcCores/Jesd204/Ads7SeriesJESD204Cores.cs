/*
 * Adapts link and lane controllers to the core framer and lane interfaces. The receive and
 * transmit wrappers are identical: each copies the framer index once at construction and forwards
 * SyncState, IsEnabled and ActiveLanes live to its controller on every read. The lane wrapper
 * exposes the controller's inversion flag and physical lane number under two pairs of names, and
 * both pairs reach the same controller state. LaneIndex is the only value the lane keeps itself.
 */
using System.Collections.Generic;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204
{
    /// <summary>
    /// Xilinx PJEDS204 Core Rx
    /// </summary>
    public class XilinxJESD204IPRx : IJESD204CoreFramer
    {
        /// <summary>
        /// Jesd204 link controller
        /// </summary>
        private IJesd204LinkController linkController;

        /// <summary>
        ///  Constructor of core framer
        /// </summary>
        public XilinxJESD204IPRx(IJesd204LinkController linkController)
        {
            // The index is copied once, so a later change to the controller's FramerIndex is not
            // seen here; a null controller fails on this line.
            this.FramerIndex = linkController.FramerIndex;
            this.linkController = linkController;
        }

        /// <inheritdoc />
        public SyncState SyncState => this.linkController.SyncState;

        /// <inheritdoc />
        public bool IsEnabled => this.linkController.IsEnabled;

        /// <inheritdoc />
        public int FramerIndex { get; }

        /// <inheritdoc />
        public List<IJESD204CoreLane> ActiveLanes => this.linkController.ActiveLanes;
    }

    /// <summary>
    /// Xilinx PJEDS204 Core Tx
    /// </summary>
    public class XilinxJESD204IPTx : IJESD204CoreFramer
    {
        /// <summary>
        /// Jesd204 link controller
        /// </summary>
        private IJesd204LinkController linkController;

        /// <summary>
        ///  Constructor of core framer
        /// </summary>
        public XilinxJESD204IPTx(IJesd204LinkController linkController)
        {
            // Same one-time copy of the framer index as the receive wrapper; the other three
            // properties stay live.
            this.FramerIndex = linkController.FramerIndex;
            this.linkController = linkController;
        }

        /// <inheritdoc />
        public SyncState SyncState => this.linkController.SyncState;

        /// <inheritdoc />
        public bool IsEnabled => this.linkController.IsEnabled;

        /// <inheritdoc />
        public int FramerIndex { get; }

        /// <inheritdoc />
        public List<IJESD204CoreLane> ActiveLanes => this.linkController.ActiveLanes;
    }

    /// <summary>
    /// Xilinx PJEDS204 Core Lane
    /// </summary>
    public class Ads7SeriesJesd204CoreLane : IJESD204CoreLane
    {
        /// <summary>
        /// Holds all lane state except LaneIndex; every property below reads or writes through it.
        /// </summary>
        private IJesd204LaneController jesd204LaneController;

        /// <summary>
        /// The index is stored as given and is not checked against the controller.
        /// </summary>
        public Ads7SeriesJesd204CoreLane(IJesd204LaneController jesd204LaneController, int index)
        {
            this.LaneIndex = index;
            this.jesd204LaneController = jesd204LaneController;
        }

        /// <inheritdoc />
        public bool InvertPolarity
        {
            get
            {
                // Reads the controller flag directly, so IsInverted and InvertPolarity always
                // agree.
                return this.jesd204LaneController.IsInverted;
            }
            set
            {
                this.jesd204LaneController.IsInverted = value;
            }
        }

        /// <inheritdoc />
        public int LogicalLane
        {
            get
            {
                // The logical lane is the controller's PhysicalLaneNum itself, cast from uint to
                // int, not a separate mapping.
                return (int)this.jesd204LaneController.PhysicalLaneNum;
            }
            set
            {
                // Setting the logical lane rewrites the controller's physical lane number.
                this.jesd204LaneController.PhysicalLaneNum = (uint)value;
            }
        }

        /// <inheritdoc />
        public int LaneIndex { get; set; }

        /// <inheritdoc />
        public bool IsInverted
        {
            // Goes through InvertPolarity, so both names end at the controller's IsInverted.
            get { return this.InvertPolarity; }
            set { this.InvertPolarity = value; }
        }

        /// <inheritdoc />
        public uint LaneNumber
        {
            // Round-trips uint to int to uint through LogicalLane, ending at PhysicalLaneNum.
            get { return (uint)this.LogicalLane; }
            set { this.LogicalLane = (int)value; }
        }
    }
}
