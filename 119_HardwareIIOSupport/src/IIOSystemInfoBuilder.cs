/*
 * Turns a controller board ID and a list of EEPROM IDs into an IIOSystemInfo, using a repository
 * held in a static field that every call shares. The controller is added first. For each ID, the
 * code takes the controller's next unused connector, resolves the board through LookupBoard, and
 * links the two only when one of the board's connectors accepts that connector. Any exception,
 * including a missing repository, is logged with the identifier and returns false.
 */
namespace Hardware.IIOSupport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Logging;

    /// <summary>
    /// Builds the component and connection model of an IIO controller: its controller board (by
    /// component ID) and one board per EEPROM ID, each on the first free controller connector it
    /// fits. Unknown IDs become unknown components. SetComponentRepo must be called first.
    /// </summary>
    public static class IIOSystemInfoBuilder
    {
        private static IEvalComponentRepository repo;

        public static void SetComponentRepo(IEvalComponentRepository repository)
        {
            repo = repository;
        }

        public static bool TryBuildSystemInfo(IEnumerable<string> eepromIds, string controllerBoardId, string identifier, out IEvalSystemInfo systemInfo)
        {
            systemInfo = null;
            try
            {
                if (repo == null)
                {
                    throw new InvalidOperationException("IIO Products cannot be identified without an IEvalComponentRepository");
                }

                var components = new List<IEvalComponent>();
                var connections = new List<EvalConnection>();
                IEvalComponent controller = repo.GetComponent(controllerBoardId);
                components.Add(controller);

                foreach (string id in eepromIds)
                {
                    // A connector is free while no earlier connection uses it as source. With two
                    // controller connectors and three IDs, the third board finds none, so source
                    // is null and that board is added unconnected.
                    var source = controller.Connectors.FirstOrDefault(c => !connections.Any(ec => ec.Source == c));
                    IEvalComponent board = LookupBoard(source, id);
                    // A board with no fitting connector is still added to the components, just
                    // without a connection.
                    var target = source == null ? null : board.Connectors.FirstOrDefault(c => c.IsConnectable(source));
                    if (target != null)
                    {
                        connections.Add(new EvalConnection(source, target));
                    }

                    components.Add(board);
                }

                systemInfo = new IIOSystemInfo(components, connections);
                return true;
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine($"Failed to build IIO system info for {identifier}: {e.Message}");
                return false;
            }
        }

        private static IEvalComponent LookupBoard(IEvalConnector source, string hardwareId)
        {
            // The first info whose HardwareId values, trimmed, include the ID wins.
            var info = repo.ComponentInfoCollection.FirstOrDefault(c => c is IHardwareInfo hw && hw.HardwareId.GetFlatCsvValues().Any(id => id.Trim().EqualsOrdinal(hardwareId, true)));
            // A matching but uninstalled info takes the unknown path, as an unmatched ID does.
            if (info != null && info.IsInstalled)
            {
                return repo.GetComponent(info.ComponentId);
            }

            // If the repository returns anything else, the cast throws and the whole build returns
            // false.
            var unknown = (IEvalUnknownComponent)repo.GetComponent(hardwareId);
            unknown.SetInfoName(hardwareId);
            if (source != null)
            {
                // Gives the unknown board a target connector for the free controller connector, so
                // it can be wired to it.
                unknown.MakeConnector(source, ConnectorDirection.Target);
            }

            return unknown;
        }
    }
}
