using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Sessions;

using static System.Diagnostics.Trace;
using static DortaTor.Csa.EnumerationExtensions;
using static DortaTor.Csa.XmlExtensions;

namespace DortaTor.Csa.Evaluation.UI
{
    /// <summary>
    /// Class that handles opening and saving the controllers that are in use for the session.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Sessions.SessionElementBase" />
    public sealed class ControllerSessionElement : SessionElementBase
    {
        private readonly Dictionary<string, string> ctrlPaths;



        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerSessionElement"/> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier of this session element.</param>
        /// <param name="index">The expected position of this session element in its section.</param>
        /// <param name="evalSystemManager">Evaluation system manager.</param>
        public ControllerSessionElement(string uniqueId, int index, IEvalSystemManager evalSystemManager)
            : base(uniqueId, index)
        {
            EvalSystemManager = evalSystemManager;
            Controllers = new Dictionary<string, string>();
            ctrlPaths = new Dictionary<string, string>();
        }



        /// <summary>
        /// Reference for the evaluation system manager
        /// </summary>
        public IEvalSystemManager EvalSystemManager { get; }



        /// <summary>
        /// Reference for the controllers.
        /// </summary>
        public Dictionary<string, string> Controllers { get; }



        /// <summary>
        /// Gets the hardware ID for the specified path.
        /// </summary>
        /// <param name="path">The specified path.</param>
        /// <returns>System.String.</returns>
        public string this[string path] => ctrlPaths.TryGetValue(path, out var id) ? id : null;


        /// <summary>
        /// Closes this session content; invoked by the manager.
        /// </summary>
        /// <remarks>
        /// Here since its a required method, there are no actions.  Since the device element occurs earlier in the manager
        /// than this (and other) elements, the most appropriate action would be to release the board/chip connections.  BUT
        /// the chip connectors will do just that and we cannot manage the order to close them in.
        /// </remarks>
        protected override void DoClose()
        {
        }



        /// <summary>
        /// Creates new session content; invoked by the manager.
        /// </summary>
        protected override void DoNew()
        {
        }



        /// <summary>
        /// Updates session content from element read from persistence file; invoked by the manager.
        /// </summary>
        /// <param name="element">Root element, stored in persistence file, pertaining to this session element.</param>
        protected override void DoOpen(XElement element)
        {
            var controllers = element.Elements("Controller");
            Controllers.Clear();
            ctrlPaths.Clear();

            foreach (var controller in controllers)
            {
                var name = controller.AttributeValue("Name", string.Empty);
                var hardwareId = controller.AttributeValue("HardwareID", string.Empty);
                var path = controller.AttributeValue("Path", string.Empty);

                // Each hardware ID and each path may appear only once. A later duplicate is logged
                // and dropped, and the first entry wins.
                var hardWareIdFound = Controllers.ContainsKey(hardwareId);
                var pathFound = ctrlPaths.ContainsKey(path);

                if (hardWareIdFound)
                {
                    WriteLine($"Issue found in session element. Controller with the hardware ID {hardwareId} has already been added, this entry will not be loaded!");
                }
                else if (!string.IsNullOrWhiteSpace(path))
                {
                    if (pathFound)
                    {
                        WriteLine($"Issue found in session element. Controller with the path {path} has already been added, this entry will not be loaded!");
                    }
                    else
                    {
                        // The two maps are filled together, so every stored path has a hardware ID
                        // that is also a key in Controllers.
                        Controllers.Add(hardwareId, name);
                        ctrlPaths.Add(path, hardwareId);
                    }
                }
            }
        }



        /// <summary>
        /// Persists session content to element to be written to persistence file; invoked by the manager.
        /// </summary>
        /// <param name="element">Element, to be appended to the persistence file, pertaining to this session element.</param>
        protected override void DoSave(XElement element)
        {
            // Writes one Controller element for each controller component in every subsystem.
            // DoOpen reads these back by the same attribute names.
            EvalSystemManager.System.Children.SelectMany(c => c.Components.OfType<IControllerComponent>()).ForEach(ctrlComp =>
            {
                var controllerElement = new XElement("Controller");
                controllerElement.SetAttributeValue("Name", ctrlComp.Controller.ControllerComponentInfo.Name);
                controllerElement.SetAttributeValue("HardwareID", ctrlComp.Controller.HardwareId);
                controllerElement.SetAttributeValue("Path", ctrlComp.GetPath());

                element.Add(controllerElement);
            }, null);
        }
    }
}
