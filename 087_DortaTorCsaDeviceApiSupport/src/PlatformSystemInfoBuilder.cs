using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware;
using DortaTor.EvalClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.DeviceApiSupport
{
    public sealed class PlatformSystemInfoBuilder
    {
        #region Private Fields

        private readonly IEvalComponentRepository componentRepository;

        #endregion

        #region Constructors

        public PlatformSystemInfoBuilder(IEvalComponentRepository componentRepository)
        {
            componentRepository.AssertNotNull(nameof(componentRepository));

            this.componentRepository = componentRepository;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the component list and connector pairing for one platform: the main component,
        /// then each reported board joined to a free main connector.
        /// </summary>
        public IEvalSystemInfo CreateSystemInfo(BasePlatform platform)
        {
            var components = new List<IEvalComponent>();
            var connections = new List<EvalConnection>();

            IEvalComponent mainComponent = null;
            var includeMain = false;

            platform.AssertNotNull(nameof(platform));

            var id = platform.Identify();
            // For this id the main component is fetched directly by component id and added after
            // its daughter board rather than first.
            if (id == "MXFE_GEN1_Platform")
            {
                // This platform combines the controller and the ADS9V2 into a single client, so the
                // ADS9V2 is added to the system info after its daughter board.
                mainComponent = componentRepository.GetComponent("ADS9V2");
                includeMain = true;
            }
            else
            {
                mainComponent = LookupComponent(id);
            }

            if (mainComponent != null)
            {
                // Add the main component to the list of components.
                if (!includeMain)
                {
                    components.Add(mainComponent);
                }

                // Step through the boards being reported by the client.
                var daughters = platform.Boards;

                // Copy of the main connectors; each match is removed so no main connector is
                // paired twice.
                var mainConnectors = mainComponent.Connectors.ToList();

                foreach (var daughter in daughters)
                {
                    var resolved = false;

                    var daughterId = daughter.Identify();

                    // Lookup the daughter componen that was reported by the client.
                    var daughterComponent = LookupDaughterComponent(daughterId);

                    // Lookup the daughter connections and try to connect them together with any
                    // main component connectors.
                    foreach (var daughterConnector in daughterComponent.Connectors)
                    {
                        // Only the first daughter connector that fits a free main connector is
                        // used; the board counts as resolved after a single connection.
                        var connector = mainConnectors.FirstOrDefault(cc => cc.IsConnectable(daughterConnector));
                        if (connector != null)
                        {
                            connections.Add(new EvalConnection(connector, daughterConnector));
                            mainConnectors.Remove(connector);
                            resolved = true;
                            break;
                        }
                    }

                    if (resolved)
                    {
                        // Add the daughter component to the list of components.
                        components.Add(daughterComponent);

                        if (includeMain)
                        {
                            // Add the ADS9V2 component as described above.
                            components.Add(mainComponent);

                            // The client is not expected to report multiple boards for this platform.
                            if (daughters.Count() > 1)
                            {
                                // Thrown after the first board is added when more than one board
                                // is reported, so at most one daughter is ever placed.
                                throw new NotImplementedException($"Contact the ACE team for support {RuntimeEnvironment.SupportEmailAddress}");
                            }
                        }
                    }
                    else
                    {
                        // Every reported board must connect, or the whole build fails and no
                        // partial system info is returned.
                        throw new InvalidOperationException($"Daughter component could not be connected to the controller component.");
                    }
                }
            }
            else
            {
                throw new InvalidOperationException("Controller component could not be found in the repository.");
            }

            return new SimpleEvalSystemInfo(components, connections);
        }

        #endregion

        #region Private Methods

        private IEvalComponent LookupComponent(string hardwareId)
        {
            IEvalComponent result = null;

            var info = componentRepository.FirstOrNullComponentInfo(hardwareId);
            if (info != null)
            {
                result = componentRepository.GetComponent(info.ComponentId);
            }

            return result;
        }

        /// <summary>
        /// Never returns null: an unknown or blank hardware id yields a placeholder component with
        /// one connector of direction Target, which mates with the controller's Source connectors.
        /// </summary>
        private IEvalComponent LookupDaughterComponent(string hardwareId)
        {
            var mainComponent = LookupComponent(hardwareId);
            if (mainComponent == null)
            {
                IEvalUnknownComponent unknownComponent;
                // Null, empty or whitespace ids share the fixed "Invalid" id, so several such
                // boards map to the same placeholder id.
                if (string.IsNullOrWhiteSpace(hardwareId))
                {
                    unknownComponent = componentRepository.CreateUnknownComponentInfo("Invalid", "Invalid hardware id", $"An invalid hardware id (\"{hardwareId}\") was supplied by the client.");
                }
                else
                {
                    unknownComponent = componentRepository.CreateUnknownComponentInfo(hardwareId, hardwareId, $"Unknown board with hardware id = \"{hardwareId}\"");
                }

                var connector = new DigitalConnector
                {
                    ConnectorReferenceId = "unknown",
                    InstanceName = "Unknown",
                    Direction = ConnectorDirection.Source
                };
                unknownComponent.MakeConnector(connector, ConnectorDirection.Target);

                mainComponent = unknownComponent;
            }
            return mainComponent;
        }

        #endregion
    }
}
