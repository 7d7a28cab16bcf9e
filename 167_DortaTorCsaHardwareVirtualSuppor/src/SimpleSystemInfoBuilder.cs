/*
 * Turns a comma-separated list of board IDs into an evaluation system. The first ID is looked up
 * as the controller and the rest as daughter boards, and then each daughter's target connector is
 * wired to an unused source connector on another component. All lookups go through one shared
 * static instance, so SetComponentRepo must be called before any build; without a repository the
 * build logs a validation message and returns false. An ID that is missing from the repository
 * still yields a component, an unknown placeholder from the repository plus a validation message.
 * A daughter that cannot be wired is reported but does not fail the build.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Hardware.VirtualSupport {
    internal class SimpleSystemInfoBuilder {
        /// <summary>
        /// One shared empty system info, exposed through EmptyInfo.
        /// </summary>
        private static readonly SimpleEvalSystemInfo empty = new SimpleEvalSystemInfo();
        private IEvalComponentRepository repo;
        public static IEvalSystemInfo EmptyInfo { get { return empty; } }
#pragma warning disable CA1805 // Do not initialize unnecessarily
        /// <summary>
        /// The repo field of this single instance serves every static call, so the last
        /// SetComponentRepo call applies to all later builds.
        /// </summary>
        private static SimpleSystemInfoBuilder builder = new SimpleSystemInfoBuilder();
#pragma warning restore CA1805 // Do not initialize unnecessarily

        public static bool TryBuildSystemInfo(string systemInfo, out IEvalSystemInfo info) {
            var connections = new List<EvalConnection>();
            List<string> ids = new List<string>();
            List<IEvalComponent> components = new List<IEvalComponent>();

            
            // Assigned before the checks so the out parameter is set even on the false path.
            info = new SimpleEvalSystemInfo(components, connections);

            if (builder.repo == null || string.IsNullOrWhiteSpace(systemInfo)) {
                LoadPluginValidationProvider.AddMessage(@"Hardware.VirtualSupport", ValidationMessageType.MissingKey, ValidationMessageCode.InconsistentSoftwareState, @"System Info was not specified or the Board Repository was not available.");
                return false;
            }

            // For "CTRL, DB1" this yields "CTRL" and " DB1"; the whitespace is trimmed at lookup
            // time, not here.
            ids.AddRange(systemInfo.Split(','));

            IEvalComponent ctrllerLoader = builder.LookupController(ids.First().Trim());
            components.Add(ctrllerLoader);
            ids.RemoveAt(0);

            // The connections list is still empty here, so the Any check excludes nothing and this
            // is simply the controller's first source connector.
            IEvalConnector src = ctrllerLoader.Connectors.FirstOrDefault(c => c.Direction == ConnectorDirection.Source && !connections.Any(ct => ct.Source == c));

            foreach (string id in ids) {
                // Every daughter gets the same controller source; only an unknown daughter uses
                // it, to create a matching target connector.
                IEvalComponent dgtrLoader = builder.LookupDaughter(src, id.Trim());
                components.Add(dgtrLoader);
            }

            // Components are searched in list order and the controller is first, so controller
            // sources are preferred. Example: controller sources S1 and S2 with daughters D1 and
            // D2 give D1 to S1 and D2 to S2 when connectable, because S1 is already in connections
            // by the time D2 is handled.
            foreach (IEvalComponent evalDgtrLoader in components.Where(c => c != ctrllerLoader)) {
                IEvalConnector tgtConn = evalDgtrLoader.Connectors.FirstOrDefault(dgtrC => dgtrC.Direction == ConnectorDirection.Target);
                src = components.Where(c => c != evalDgtrLoader).SelectMany(c => c.Connectors).FirstOrDefault(dgtrC => dgtrC.Direction == ConnectorDirection.Source && !connections.Any(ct => ct.Source == dgtrC) && dgtrC.IsConnectable(tgtConn));

                if (src != null && tgtConn != null) {
                    connections.Add(new EvalConnection(src, tgtConn));
                }
                else {
                    // The message is keyed by the controller's ID, and the daughter stays in the
                    // component list without a connection.
                    LoadPluginValidationProvider.AddMessage(ctrllerLoader.Info.ComponentId, ValidationMessageType.MissingKey, default(ValidationMessageCode), @"Could not create a connection between Controller Board " + ctrllerLoader.Info.ComponentId + " and Daughter Board " + evalDgtrLoader.Info.ComponentId);
                }
            }

            // info was assigned a new object above, so once past the guard this returns true.
            return info != null;
        }

        public static void SetComponentRepo(IEvalComponentRepository repoTgt) {
            ExceptionHelpers.AssertParameterNotNull(repoTgt, "repoTgt");
            builder.repo = repoTgt;
        }

        /// <summary>
        /// Matches ComponentId case-insensitively and fetches by the repository's own spelling. For
        /// an unmatched ID, the else branch expects GetComponent to return an IEvalUnknownComponent
        /// for the raw ID.
        /// </summary>
        private IEvalComponent LookupController(string ctrlId) {
            IEvalComponent retVal = null;
            IComponentInfo info = null;

            info = repo.ComponentInfoCollection.FirstOrDefault(c => c.ComponentId.Equals(ctrlId, StringComparison.InvariantCultureIgnoreCase));

            if (info != null) {
                retVal = repo.GetComponent(info.ComponentId);
            }
            else {
                retVal = repo.GetComponent(ctrlId);
                (retVal as IEvalUnknownComponent).SetInfoName(ctrlId);
                LoadPluginValidationProvider.AddMessage(ctrlId, ValidationMessageType.MissingKey, ValidationMessageCode.MissingRequiredItem, @"Controller Board with ID " + ctrlId + " could not be found in the Board Repository");
            }

            return retVal;
        }

        /// <summary>
        /// Unlike the controller lookup, a match must also be installed. Any other board becomes an
        /// unknown component, and when src exists it is given a target connector built from src so
        /// the wiring loop can connect it. The message is keyed by src's parent component ID when
        /// there is one.
        /// </summary>
        private IEvalComponent LookupDaughter(IEvalConnector src, string dgtrId) {
            IEvalComponent retVal = null;
            IComponentInfo info = null;

            info = repo.ComponentInfoCollection.FirstOrDefault(c => c.ComponentId.Equals(dgtrId, StringComparison.InvariantCultureIgnoreCase));

            if (info != null && info.IsInstalled) {
                retVal = repo.GetComponent(info.ComponentId);
            }
            else {
                IEvalUnknownComponent unk = (IEvalUnknownComponent)repo.GetComponent(dgtrId);
                unk.SetInfoName(dgtrId);
                unk.SetInfoDescription(@"Unknown Daughterboard, plugin not found!");
                if (src != null) {
                    unk.MakeConnector(src, ConnectorDirection.Target);
                }

                retVal = unk;
                LoadPluginValidationProvider.AddMessage(src != null ? src.ParentComponent.Info.ComponentId : dgtrId, ValidationMessageType.MissingKey, ValidationMessageCode.MissingRequiredItem, @"Daughter Board with ID " + dgtrId + " could not be found in the Board Repository");
            }

            return retVal;
        }
    }
}
