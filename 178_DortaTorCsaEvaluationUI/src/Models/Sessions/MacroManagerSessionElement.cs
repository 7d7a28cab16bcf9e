using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.Models.Sessions
{
    public sealed class MacroManagerSessionElement : SessionElementBase
    {
        private ObjectStore objectStore;
        private MacroManager macroManager;

        public MacroManagerSessionElement(string uniqueId, int index, ObjectStore objectStore, MacroManager macroManager)
            : base(uniqueId, index)
        {
            this.objectStore = objectStore;
            this.macroManager = macroManager;
        }

        protected override void DoClose()
        {
            var macros = macroManager?.Macros?.ToArray();
            if (macros != null)
            {
                foreach (var macro in macros)
                {
                    macroManager.RemoveMacro(macro);
                }
            }

            if (macroManager == null)
            {
                return;
            }

            macroManager.IsEnabled = false;
            objectStore.RemoveFromChildren(macroManager);
        }

        protected override void DoNew()
        {
            InitializeMacroManager();
        }

        protected override void DoOpen(XElement element)
        {
            InitializeMacroManager();

            XNamespace ns = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd";
            var macroManagerElement = element.Element(ns + "MacroManager");
            if (macroManagerElement == null)
            {
                return;
            }

            var serializer = new XmlSerializer(typeof(MacroManagerElement));
            using (var reader = macroManagerElement.CreateReader())
            {
                var item = serializer.Deserialize(reader) as MacroManagerElement;
                if (item == null)
                {
                    return;
                }

                foreach (var macro in item.Macros)
                {
                    TransactionPropertyParserV1 parser = string.IsNullOrEmpty(macro.Extension) || macro.Extension.EqualsOrdinal("adimacro") ? new TransactionPropertyParserV1() : null;
                    IEnumerable<Models.MacroCommand> realCommands = macro.MacroCommands.Select(c => new Models.MacroCommand(c.Command, parser));
                    macroManager.AddMacro(new Macro(macro.Name, macro.FilePath, realCommands.ToArray()));
                }
            }
        }

        protected override void DoSave(XElement element)
        {
            MacroElement[] macros = macroManager.Macros.Select(m => new MacroElement
            {
                Name = m.Name,
                FilePath = m.Path,
                MacroCommands = m.MacroCommands.Select(c => new MacroCommand
                {
                    Command = c.Command
                }).ToArray(),
                Extension = ".acemacro"
            }).ToArray();

            var macroManagerElement = new MacroManagerElement { Macros = macros };
            var serializer = new XmlSerializer(typeof(MacroManagerElement));
            var document = new XDocument();
            using (var writer = document.CreateWriter())
            {
                serializer.Serialize(writer, macroManagerElement);
            }

            var root = document.Root;
            root.Remove();
            element.Add(root);
        }

        private void InitializeMacroManager()
        {
            objectStore.AddAsChild(macroManager);
            macroManager.IsEnabled = true;
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd")]
    [XmlRootAttribute("MacroManager", Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd", IsNullable = false)]
    public partial class MacroManagerElement
    {
        private MacroElement[] macrosField;

        [XmlArrayItemAttribute("Macro", IsNullable = false)]
        public MacroElement[] Macros
        {
            get
            {
                return this.macrosField;
            }
            set
            {
                this.macrosField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd")]
    [XmlRootAttribute("Macro", Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd", IsNullable = false)]
    public partial class MacroElement
    {
        private MacroCommand[] macroCommandsField;

        private string nameField;

        private string filePathField;

        private string extensionField;

        [XmlArrayItemAttribute(IsNullable = false)]
        public MacroCommand[] MacroCommands
        {
            get
            {
                return this.macroCommandsField;
            }
            set
            {
                this.macroCommandsField = value;
            }
        }

        [XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [XmlAttributeAttribute()]
        public string FilePath
        {
            get
            {
                return this.filePathField;
            }
            set
            {
                this.filePathField = value;
            }
        }

        [XmlAttributeAttribute()]
        public string Extension
        {
            get
            {
                return this.extensionField;
            }
            set
            {
                this.extensionField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd")]
    [XmlRootAttribute(Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd", IsNullable = false)]
    public partial class MacroCommand
    {
        private string commandField;

        [XmlAttributeAttribute()]
        public string Command
        {
            get
            {
                return this.commandField;
            }
            set
            {
                this.commandField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd")]
    [XmlRootAttribute("Macros", Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd", IsNullable = false)]
    public partial class MacroCollection
    {
        private MacroElement[] macroField;

        [XmlElementAttribute("Macro")]
        public MacroElement[] Macro
        {
            get
            {
                return this.macroField;
            }
            set
            {
                this.macroField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.6.1055.0")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute()]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd")]
    [XmlRootAttribute(Namespace = "DortaTor/Csa/Evaluation/UI/Models/Sessions/MacroManagerSessionElement.Schema.xsd", IsNullable = false)]
    public partial class MacroCommands
    {
        private MacroCommand[] macroCommandField;

        [XmlElementAttribute("MacroCommand")]
        public MacroCommand[] MacroCommand
        {
            get
            {
                return this.macroCommandField;
            }
            set
            {
                this.macroCommandField = value;
            }
        }
    }
}
