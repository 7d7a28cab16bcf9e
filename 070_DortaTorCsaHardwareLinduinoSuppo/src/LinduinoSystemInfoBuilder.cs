/*
 * Assembles an evaluation-system description for a Linduino controller and the daughter boards
 * reported to it, returning the components together with the connections wired between them.
 * BuildSystemInfo resolves the controller and every board through the repository held by one
 * static instance, so SetComponentRepo must be called first or each lookup throws
 * InvalidOperationException. QuikEval boards are attached first at the controller's QuikEval
 * connector, with pass-through boards (those having a Source connector) placed ahead of terminal
 * ones so later boards can chain behind them. Other boards then go to the QuikEval chain, to a
 * matching controller connector or to another one, depending on whether a terminal QuikEval board
 * already occupies that port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using sdpApi1.Descriptor;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Hardware.LinduinoSupport
{
    public sealed class LinduinoSystemInfoBuilder
    {
        /// <summary>
        /// Single private instance that carries the repository; every static entry point reaches
        /// the repository through it.
        /// </summary>
        private static LinduinoSystemInfoBuilder builder = new LinduinoSystemInfoBuilder(); //Singleton Pattern
        /// <summary>
        /// Shared info object with no components, handed out by EmptyInfo; the same instance is
        /// returned on each call.
        /// </summary>
        private static SimpleEvalSystemInfo empty = new SimpleEvalSystemInfo();
        private static string foundComPort = string.Empty;
        private IEvalComponentRepository repo;
        private LinduinoSystemInfoBuilder()
        {
        }
        public static IEvalSystemInfo EmptyInfo
        {
            get
            {
                return empty;
            }
        }
        /// <summary>
        /// Stores the repository on the shared instance, replacing any earlier one for every later
        /// BuildSystemInfo call.
        /// </summary>
        public static void SetComponentRepo(IEvalComponentRepository repoTgt)
        {
            builder.repo = repoTgt;
        }
        public static IEvalSystemInfo BuildSystemInfo(string hardwareId
                                                      , IEnumerable<object> quikEvalBoards
                                                      , IEnumerable<object> otherBoards
                                                      , ActiveSketch currectSketch)
        {
            IEvalConnector defaultConn = null;
            IEvalComponent controllerInfo = null;
            IEvalConnector quikConn = null;
            List<IEvalComponent> components = new List<IEvalComponent>();
            List<EvalConnection> connections = new List<EvalConnection>();
            LinduinoEvalSystemInfo info = new LinduinoEvalSystemInfo(components, connections, currectSketch);

            controllerInfo = builder.LookupController(hardwareId);


            components.Add(controllerInfo);

            // Null when the controller has no QuikEval connector; QuikEval boards are then still
            // added as components but get no connection.
            defaultConn = quikConn = controllerInfo.Connectors.FirstOrDefault(c => c.Info.ConnectorTypeId.EqualsOrdinal("connector.quikeval", true));
            IEvalConnector shield = controllerInfo.Connectors.FirstOrDefault(c => c.Info.ConnectorTypeId.EqualsOrdinal("connector.shield", true));

            // Sorting on 0/1 puts boards with a Source connector first, and OrderBy is stable, so
            // boards keep their reported order within each group. A pass-through board A goes
            // ahead of a terminal board B, so B ends up chained behind A rather than both
            // competing for the controller port.
            foreach (IEvalComponent board in quikEvalBoards.Select(b => builder.LookupBoard(defaultConn, b)).OrderBy(c => c.Connectors.Any(con => con.Direction == ConnectorDirection.Source) ? 0 : 1))
            {
                MakeConnection(components, connections, board, quikConn);
            }

            // True only when at least one QuikEval board was added and none of them offers a
            // Source connector, meaning the QuikEval port ends at a terminal board; with no
            // QuikEval boards this is false.
            bool quikBoardConnected = components.Any(c => c != controllerInfo) && !components.Where(c => c != controllerInfo).Any(c => c.Connectors.Any(conn => conn.Direction == ConnectorDirection.Source));
            // Unknown other boards are built against the shield connector, or the controller's
            // first connector if there is no shield.
            defaultConn = shield ?? controllerInfo.Connectors.First();


            foreach (IEvalComponent board in otherBoards.Select(b => builder.LookupBoard(defaultConn, b)).OrderBy(c => c.Connectors.Any(con => con.Direction == ConnectorDirection.Source) ? 0 : 1))
            {
                // Starting from the QuikEval connector lets a board that has its own QuikEval
                // connector join the end of the existing chain through MakeConnection.
                IEvalConnector srcConn = quikConn; //Smart Default
                if (srcConn != null && !quikBoardConnected)
                {
                    if (!board.Connectors.Any( c => c.Info.ConnectorTypeId.EqualsOrdinal("connector.quikeval", true)))
                    {
                        // The board has no QuikEval connector, so prefer the first controller
                        // connector whose type id also appears on the board; if none match, this
                        // is simply the controller's first connector.
                        srcConn = controllerInfo.Connectors.OrderBy(c => board.Connectors.Any(c2 => c2.Info.ConnectorTypeId.EqualsOrdinal(c.Info.ConnectorTypeId, true)) ? 0 : 1).FirstOrDefault();
                    }
                }
                else
                {
                    // Either there is no QuikEval connector or a terminal board holds it, so take
                    // the first other controller connector; null when the controller has only that
                    // one, which leaves the board unconnected.
                    srcConn = controllerInfo.Connectors.FirstOrDefault(c => c != quikConn);
                }
                MakeConnection(components, connections, board, srcConn);
            }
            return info;
        }
        /// <summary>
        /// Walks the chain from srcConn: while a connection already leaves the current source, it
        /// moves on to the first Source connector of the component that connection reaches. At the
        /// first free source it links the board's connectable connector, preferring one with the
        /// same type id, and stops. Example: controller QuikEval to pass-through board A already
        /// exists, so board B is tried against A's Source connector instead. The board is added to
        /// components even when no connector fits or the chain ends at a terminal board.
        /// </summary>
        private static void MakeConnection(List<IEvalComponent> components, List<EvalConnection> connections, IEvalComponent board, IEvalConnector srcConn)
        {
            while (srcConn != null)
            {
                EvalConnection conToDest = connections.FirstOrDefault(ec => ec.Source == srcConn);

                if (conToDest == null)
                {
                    IEvalConnector destConn = board.Connectors.Where(c => c.IsConnectable(srcConn)).OrderBy(c => c.Info.ConnectorTypeId.EqualsIgnoreCase(srcConn.Info.ConnectorTypeId) ? 0 : 1).FirstOrDefault();
                    if (destConn == null)
                    {
                        break;
                    }
                    connections.Add(new EvalConnection(srcConn, destConn));

                    break;
                }
                srcConn = conToDest.Target.ParentComponent.Connectors.FirstOrDefault(pc => pc.Direction == ConnectorDirection.Source);
            }
            components.Add(board);
        }

        /// <summary>
        /// Picks the first hardware entry where one of its comma-separated ids, trimmed, is a
        /// prefix of hardwareId, so a listed id also covers any longer reported id that begins with
        /// it. With no match it falls back to the component whose id ends with ArduinoUnoBoard.
        /// </summary>
        private IEvalComponent LookupController(string hardwareId)
        {
            IComponentInfo compInfoObj = null;
            if (repo == null)
            {
                throw new InvalidOperationException("Linduino Products cannot be identified without an IEvalComponentRepository");
            }
            compInfoObj = (IComponentInfo)repo.ComponentInfoCollection.OfType<IHardwareInfo>().FirstOrDefault(hw => hw.HardwareId.GetFlatCsvValues().Select(id => id.Trim()).Any(id => hardwareId.StartsWithOrdinal(id, true)));

            if (compInfoObj == null)
            {
                compInfoObj = repo.ComponentInfoCollection.FirstOrDefault(c => c.ComponentId.EndsWithOrdinal("ArduinoUnoBoard", true));
            }
            return repo.GetComponent(compInfoObj.ComponentId);
        }

        /// <summary>
        /// Resolves one reported board to a component; demoBoard is either an SdpEepromDesc or an
        /// EEPROM id string, and any other type fails the string cast.
        /// </summary>
        private IEvalComponent LookupBoard(IEvalConnector src, object demoBoard)
        {
            string hardwareId;
            IEvalComponent result = null;
            IComponentInfo compInfoObj = null;
            if (repo == null)
            {
                throw new InvalidOperationException("Cannot create Linduino Boards without an IEvalComponentRepository");
            }
            string productName;
            string partNum;
            bool usePreferred;
            SdpEepromDesc desc = demoBoard as SdpEepromDesc;

            if(desc == null)
            {
                hardwareId = (string)demoBoard;
                // Parsing throws on a blank or malformed id string, so one bad board string aborts
                // the whole BuildSystemInfo call.
                QuikEvalEepromIdFields fields = QuikEvalEepromIdFields.FromIdString(hardwareId);
                partNum = fields.PartNumber;
                productName = fields.DcNumber;
                usePreferred = true;
            }
            else
            {
                hardwareId = desc.HardwareID;
                // A missing description or name falls back to the hardware id.
                productName = desc.Description ?? hardwareId;
                partNum = desc.Name ?? hardwareId;
                usePreferred = false;
            }


            // Unlike the controller lookup, a listed id must equal the board's hardware id
            // exactly; a match that is not installed is handled like no match.
            compInfoObj = (IComponentInfo)repo.ComponentInfoCollection.OfType<IHardwareInfo>().FirstOrDefault(c => c.HardwareId.GetFlatCsvValues().Any(id => id.Trim().EqualsOrdinal(hardwareId, true)));
            if (compInfoObj != null && compInfoObj.IsInstalled)
            {
                result = repo.GetComponent(compInfoObj.ComponentId);
            }
            else
            {
                IEvalUnknownComponent unknown;
                // Blank ids, or ids beginning with four question marks, are reported as a board
                // with an invalid EEPROM.
                if (string.IsNullOrWhiteSpace(hardwareId) || hardwareId.StartsWithOrdinal("????"))
                {
                    unknown = (IEvalUnknownComponent)repo.GetComponent("Invalid");
                    unknown.SetInfoName("Unknown");
                    unknown.SetInfoDescription("This DaughterBoard has an Invalid EEPROM");
                }
                else
                {
                    unknown = (IEvalUnknownComponent)repo.GetComponent(hardwareId);

                    unknown.SetInfoName(partNum);
                    unknown.SetInfoDescription(productName);
                }
                // Unknown components get a Target connector built against src, which is the
                // QuikEval connector for QuikEval boards and the shield or first connector for the
                // rest.
                unknown.MakeConnector(src, ConnectorDirection.Target);
                result = unknown;
            }
            // When the component's info accepts reported values, the EEPROM-derived name, id and
            // description overwrite it; PreferReportedInfo is set only for boards parsed from an
            // id string.
            var info = result.Info as IHardwareReportedInfo;
            if (info != null)
            {
                info.Name = partNum;
                info.HardwareId = hardwareId;
                info.Description = productName;
                info.PreferReportedInfo = usePreferred;
            }
            return result;
        }
    }
}
