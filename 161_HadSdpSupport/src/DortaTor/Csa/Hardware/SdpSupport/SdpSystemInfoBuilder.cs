/*
 * Maps an SDP's USB product id to a controller component from a shared repository. It then adds
 * each installed daughter board that the repository names, and links the board's first target
 * connector to the controller connector whose name ends in the board's connector path.
 * SetComponentRepo must run before BuildSystemInfo, which throws when there is no repository or
 * the product id is unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation;

using sdpApi1;

namespace DortaTor.Csa.Hardware.SdpSupport
{
    /// <summary>
    /// Builds the <see cref="IEvalSystemInfo"/> of an SDP controller: the controller board named by
    /// its USB product id, and each daughter board of its system description that a plug-in knows,
    /// joined to the controller connector the board sits on.
    /// </summary>
    public static class SdpSystemInfoBuilder
    {
        /// <summary>
        /// Controller component ids by USB product id.
        /// </summary>
        private static readonly Dictionary<int, string> ControllerIds = new Dictionary<int, string>
        {
            { 46635, "SDPH1" },
            { 46636, "ADS7V1" },
            { 46637, "ADS7V2" },
            { 46673, "ADS8V1" },
            { 46691, "ADS8V1" },
            { 46638, "ADS8V2" },
            { 46639, "ADS9V1" },
            { 46694, "ADS9V2" },
        };

        /// <summary>
        /// Shared by all callers and set by SetComponentRepo; null until then.
        /// </summary>
        private static IEvalComponentRepository repo;

        public static IEvalSystemInfo EmptyInfo { get; } = new SimpleEvalSystemInfo();

        public static void SetComponentRepo(IEvalComponentRepository repoTgt)
        {
            repo = repoTgt;
        }

        public static IEvalSystemInfo BuildSystemInfo(SdpBase sdp)
        {
            if (repo == null)
                throw new InvalidOperationException("Cannot create SDP controllers without an IEvalComponentRepository");

            string controllerId;
            if (!ControllerIds.TryGetValue(sdp.Pid, out controllerId))
                throw new NotSupportedException($"Unsupported SDP controller (PID {sdp.Pid}).");

            var controller = repo.GetComponent(controllerId);
            var components = new List<IEvalComponent> { controller };
            var connections = new List<EvalConnection>();
            foreach (var daughter in sdp.SystemDescription.DaughterBoards)
            {
                // Matches the board name against the component id or name, ignoring case; the
                // first installed match wins, and boards with no match are skipped.
                var info = repo.ComponentInfoCollection.FirstOrDefault(c => c.IsInstalled && (c.ComponentId.EqualsIgnoreCase(daughter.Name) || c.Name.EqualsIgnoreCase(daughter.Name)));
                if (info == null)
                    continue;

                var board = repo.GetComponent(info.ComponentId);
                components.Add(board);
                var target = board.Connectors.FirstOrDefault(c => c.Direction == ConnectorDirection.Target);
                // With every "-P" removed from the instance name, the name's end must match the
                // connector path text, ignoring case.
                var source = controller.Connectors.FirstOrDefault(c => c.InstanceName.Replace("-P", string.Empty).EndsWith(daughter.ConnectorPath.ToString(), StringComparison.OrdinalIgnoreCase));
                // A board with no matching connector, or a pair that cannot connect, is still
                // listed as a component but gets no connection.
                if (target != null && source != null && source.IsConnectable(target))
                    connections.Add(new EvalConnection(source, target));
            }

            return new SimpleEvalSystemInfo(components, connections);
        }
    }
}
