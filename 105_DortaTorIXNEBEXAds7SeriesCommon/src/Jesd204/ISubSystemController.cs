/*
 * Declares the contract for a JESD204 subsystem controller, with PLL and reference clock enums. It
 * exposes the framer links and lanes, the clocking state and its sub-controllers, plus calls to
 * configure links and clocks and to read and write DDR memory by address.
 */
using System;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public enum PllSelect
    {
        QPll,
        CPll
    }

    /// <summary>
    /// ConfigureClocks and RefClockNum use a plain int for the reference clock rather than this
    /// enum.
    /// </summary>
    public enum RefClk
    {
        RefClk0,
        RefClk1
    }

    /// <summary>
    /// Interface to define the JESD204 subsystem
    /// </summary>
    public interface ISubSystemController : IController
    {
        List<IJESD204CoreFramer> Links { get; }
        List<IJESD204CoreLane> Lanes { get; }
        double LineRate { get; }
        int RefClockNum { get; }
        PllController ActivePll { get; }
        IPllSubSystemController PllSubSystem { get; }
        SerDesController SerDesController { get; }
        ISignalLocationMapController SignalLocationMapController { get; }
        IJesd204ModeController Jesd204ModeController { get; }
        IJesd204TriggerController Jesd204TriggerController { get; }
        IJesd204Params Jesd204ParamsController { get; }

        int DdrSelect { get; set; }
        bool Enable { get; set; }

        void Configure(int numLinks, IJesd204Params jesdParams);
        void ConfigureClocks(int refClockNum, PllSelect pllType);
        void AutoSelectPll(bool forceReset);

        /// <summary>
        /// The parameter set passed here has the same type as the one returned by GetJesd204Params
        /// and Jesd204ParamsController.
        /// </summary>
        void SetJesd204Params(IJesd204Params jesd204Params);
        IJesd204Params GetJesd204Params();

        void EnableAllLinks(bool enable);

        // DDR Memory Calls, for Managing the Ram

        void WriteMemory(uint address, byte[] data);
        /// <summary>
        /// Reads take an explicit byte count, whereas WriteMemory takes its length from the array
        /// it is given.
        /// </summary>
        byte[] ReadMemory(uint address, uint numBytes);
    }    
}
