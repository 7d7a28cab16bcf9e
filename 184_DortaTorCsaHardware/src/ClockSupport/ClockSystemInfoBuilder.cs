using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Hardware.ClockSupport
{
    /// <summary>
    /// Build evaluation board system information
    /// </summary>
    internal partial class ClockSystemInfoBuilder
    {
        /// <summary>
        /// Single shared instance, so SetComponentRepo affects every BuildSystemInfo call.
        /// </summary>
        private static ClockSystemInfoBuilder builder = new ClockSystemInfoBuilder();
        /// <summary>
        /// EmptyInfo returns this same instance every time.
        /// </summary>
        private static SimpleEvalSystemInfo empty = new SimpleEvalSystemInfo();
        private IEvalComponentRepository repo;

        private ClockSystemInfoBuilder() { }

        /// <summary>
        /// Static return for empty systems
        /// </summary>
        public static IEvalSystemInfo EmptyInfo
        {
            get
            {
                return empty;
            }
        }

        /// <summary>
        /// Builder component repo is set separately
        /// </summary>
        /// <param name="repoTgt">The component repository to look products up in</param>
        public static void SetComponentRepo(IEvalComponentRepository repoTgt)
        {
            builder.repo = repoTgt;
        }

        /// <summary>
        /// Static function to build the system information
        /// </summary>
        /// <param name="vid">The evaluation board Vendor ID</param>
        /// <param name="pid">The evaluation board Product ID</param>
        /// <param name="boardId">The evaluation board ID</param>
        /// <returns>The system information</returns>
        public static IEvalSystemInfo BuildSystemInfo(int vid, int pid, String boardId)
        {
            // Example: vid 0x456, pid 0xEE25 and boardId "  0042" give "0456#EE25#42". A null or
            // blank boardId gives "0456#EE25". X4 pads to at least four digits but does not cut
            // wider values.
            String siPid = (String.IsNullOrWhiteSpace(boardId)) ? String.Format("{0:X4}#{1:X4}", vid, pid) : String.Format("{0:X4}#{1:X4}#{2}", vid, pid, boardId.TrimStart(' ', '\t', '0'));

            // build the hardware system info and return it
            List<IEvalComponent> components = new List<IEvalComponent>();
            List<EvalConnection> connections = new List<EvalConnection>();
            SimpleEvalSystemInfo info = new SimpleEvalSystemInfo(components, connections);
            IEvalComponent controller;

            // The lookup uses the repository passed to SetComponentRepo.
            controller = builder.LookupProduct(siPid);
            components.Add(controller);

            return info;
        }

        /// <summary>
        /// Build the evaluation system information, or return false if an exception occurs.
        /// </summary>
        /// <param name="vid">The evaluation board Vendor ID</param>
        /// <param name="pid">The evaluation board Product ID</param>
        /// <param name="info">The system information</param>
        /// <returns>Status of the build process</returns>
        public static bool TryBuildSystemInfo(int vid, int pid, String boardId, out IEvalSystemInfo info)
        {
            // On failure the caller gets a new empty info, not the EmptyInfo instance.
            info = new SimpleEvalSystemInfo();
            try
            {
                info = BuildSystemInfo(vid, pid, boardId);
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine("Exception while creating Clock SystemInfo:\n\t{0}", ex);
                return false;
            }

            return true;
        }


    }
}
