/*
 * Stores the evaluation system as XML. On save, each subsystem becomes an EvalSubsystemElement
 * whose Any nodes are Component elements followed by Connection elements, and each connection
 * points at its components by their position in that list. On open, a fresh system is built, and
 * each component is fetched by id and given its saved state. Connections are then resolved by
 * index and connector name before the subsystem is created. DoClose undoes DoNew in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Sessions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Sessions;

namespace DortaTor.Csa.App
{
    /// <summary>
    /// Session element that owns the evaluation system of the session: opening or creating a session mounts a new
    /// system as "Root::System" and hands it to the <see cref="EvalSystemManager"/>; closing takes it down again.
    /// Each subsystem is saved with its components (id and saved node) and connections, and opened through the
    /// board repository's loaders, which hand each component its node; the controllers are then restored by
    /// ControllerSessionElement.
    /// </summary>
    public sealed class EvalSystemSessionElement : SessionElementBase
    {
        private readonly EvalSystemManager evalSystemManager;
        private readonly ObjectStore objectStore;
        private readonly IGenericFactory factory;
        /// <summary>
        /// Null before DoNew and after DoClose; DoClose returns at once when it is null.
        /// </summary>
        private EvalSystem system;

        public EvalSystemSessionElement(string uniqueId, int index, EvalSystemManager evalSystemManager, ObjectStore objectStore, IGenericFactory factory)
            : base(uniqueId, index)
        {
            this.evalSystemManager = evalSystemManager;
            this.objectStore = objectStore;
            this.factory = factory;
        }

        protected override void DoClose()
        {
            if (system == null)
            {
                return;
            }

            // The handlers are detached first, so events raised while the system is cleared cannot
            // mark the session as changed.
            system.SubsystemAdded -= SubsystemsChanged;
            system.SubsystemRemoved -= SubsystemsChanged;
            // The manager is cleared before the system is emptied, so SystemChanged listeners see
            // null rather than a half-cleared system.
            evalSystemManager.System = null;
            system.Clear();
            objectStore.RemoveFromChildren(system);
            system = null;
        }

        protected override void DoNew()
        {
            system = new EvalSystem(factory) { Name = "System" };
            objectStore.AddAsChild(system);
            system.SubsystemAdded += SubsystemsChanged;
            system.SubsystemRemoved += SubsystemsChanged;
            evalSystemManager.System = system;
        }

        protected override void DoOpen(XElement element)
        {
            // A fresh system is made even when the element is empty, so an opened session always
            // has one.
            DoNew();
            var root = element.Elements().FirstOrDefault();
            if (root == null)
            {
                return;
            }

            var subsystems = (EvalSubsystemCollection)new XmlSerializer(typeof(EvalSubsystemCollection)).Deserialize(root.CreateReader());
            var repository = factory.Create<IEvalComponentRepository>();
            foreach (var saved in subsystems.Subsystem ?? new EvalSubsystemElement[0])
            {
                // Any holds XmlElement nodes; each one is parsed again as an XElement so the LINQ
                // to XML queries below can read it.
                var nodes = (saved.Any ?? new XmlElement[0]).Select(e => XElement.Parse(e.OuterXml)).ToList();
                var components = new List<IEvalComponent>();
                foreach (var node in nodes.Where(n => n.Name == "Component"))
                {
                    // The repository supplies the component for the saved id; the node's first
                    // child element, if there is one, is the state that SaveComponents stored.
                    var loader = repository.GetComponent((string)node.Attribute("Id"));
                    var state = node.Elements().FirstOrDefault();
                    if (state != null)
                    {
                        (loader as IXElementSerializable)?.DeSerializeNode(state);
                    }

                    // Every Component node adds an entry, even one with no state, so list
                    // positions match the indices stored in the Connection attributes.
                    components.Add(loader);
                }

                var connections = new List<EvalConnection>();
                foreach (var node in nodes.Where(n => n.Name == "Connection"))
                {
                    var source = Connector(components, node, "Source");
                    var target = Connector(components, node, "Target");
                    // A connection is skipped when either index is out of range or either
                    // connector name matches nothing.
                    if (source != null && target != null)
                    {
                        connections.Add(new EvalConnection(source, target));
                    }
                }

                system.CreateSubsystem(new SimpleEvalSystemInfo(components, connections)).Name = saved.Name;
            }
        }

        protected override void DoSave(XElement element)
        {
            var subsystems = new EvalSubsystemCollection
            {
                Subsystem = system.Children.Select(s => new EvalSubsystemElement { Name = s.Name, Any = SaveComponents(s).Select(ToXmlElement).ToArray() }).ToArray()
            };
            var document = new XDocument();
            using (var writer = document.CreateWriter())
            {
                new XmlSerializer(typeof(EvalSubsystemCollection)).Serialize(writer, subsystems);
            }

            var root = document.Root;
            root.Remove();
            element.Add(root);
        }

        /// <summary>
        /// A component's id with its own saved node (a loader the repository gave for an unknown id has
        /// none), then each connection by its components' places and connector names.
        /// </summary>
        private static IEnumerable<XElement> SaveComponents(EvalSubsystem subsystem)
        {
            // Held as a list so that IndexOf gives each connection's component the same position
            // its Component node was written at.
            var components = subsystem.Components.ToList();
            foreach (var component in components)
            {
                var node = new XElement("Component", new XAttribute("Id", component.Info.ComponentId));
                // Loader components are written with their id only, without a state node.
                if (component is IXElementSerializable serializable && !(component is IEvalComponentLoader))
                {
                    node.Add(serializable.SerializeNode());
                }

                yield return node;
            }

            foreach (var connection in subsystem.Connections)
            {
                // Example: a link from the third component's connector "Out" to the first
                // component's "In" is saved as Source=2, SourceConnector=Out, Target=0,
                // TargetConnector=In.
                yield return new XElement("Connection",
                    new XAttribute("Source", components.IndexOf(connection.Source.ParentComponent)), new XAttribute("SourceConnector", connection.Source.InstanceName),
                    new XAttribute("Target", components.IndexOf(connection.Target.ParentComponent)), new XAttribute("TargetConnector", connection.Target.InstanceName));
            }
        }

        private static IEvalConnector Connector(List<IEvalComponent> components, XElement connection, string side)
        {
            var index = (int)connection.Attribute(side);
            // Indices outside 0..Count-1, such as the -1 that IndexOf gives for a component not in
            // the list, return null, as does a connector name that no connector of the component
            // has.
            return index < 0 || index >= components.Count ? null
                : components[index].Connectors.FirstOrDefault(c => c.InstanceName == (string)connection.Attribute(side + "Connector"));
        }

        private static XmlElement ToXmlElement(XElement element)
        {
            var document = new XmlDocument();
            // Goes through a string to produce the XmlElement type that the Any array of
            // XmlSerializer holds.
            document.LoadXml(element.ToString());
            return document.DocumentElement;
        }

        private void SubsystemsChanged(object sender, EventArgs e)
        {
            // Any subsystem added or removed marks the session as changed.
            HasChanged = true;
        }
    }
}
