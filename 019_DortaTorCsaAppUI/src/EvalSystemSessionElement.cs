using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Sessions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Sessions;

namespace DortaTor.Csa.App
{
    /// <summary>
    /// Session element that owns the evaluation system of the session: opening or creating a session mounts a new
    /// system as "Root::System" and hands it to the <see cref="EvalSystemManager"/>; closing takes it down again.
    /// The subsystems themselves come back as their controllers are restored (ControllerSessionElement).
    /// </summary>
    public sealed class EvalSystemSessionElement : SessionElementBase
    {
        private readonly EvalSystemManager evalSystemManager;
        private readonly ObjectStore objectStore;
        private readonly IGenericFactory factory;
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

            system.SubsystemAdded -= SubsystemsChanged;
            system.SubsystemRemoved -= SubsystemsChanged;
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
            DoNew();
        }

        protected override void DoSave(XElement element)
        {
            var subsystems = new EvalSubsystemCollection
            {
                Subsystem = system.Children.Select(s => new EvalSubsystemElement { Name = s.Name }).ToArray()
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

        private void SubsystemsChanged(object sender, EventArgs e)
        {
            HasChanged = true;
        }
    }
}
