using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Validation;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DortaTor.Csa.Scripting.Sessions
{
    public sealed class ScriptManagerSessionElement : SessionElementBase
    {
        #region Private Members
        private const string ScriptManagerElementName = "ScriptManager";
        private ObjectStore objectStore;
        private IScriptManager scriptManager;
        private readonly XNamespace xmlNameSpace = "DortaTor/Csa/Scripting/Sessions/ScriptManagerSessionElement.Schema.xsd";
        #endregion

        #region Construction
        public ScriptManagerSessionElement(string uniqueId, int index, ObjectStore objectStore, IScriptManager scriptManager)
            : base(uniqueId, index)
        {            
            this.objectStore = objectStore;
            this.scriptManager = scriptManager;
        }
        #endregion

        #region SessionElementBase Overrides
        protected override void DoClose()
        {
            if (scriptManager == null)
            {
                return;
            }

            var scriptList = scriptManager?.Scripts?.ToList();
            bool? unsavedScripts = scriptList?.Any(s =>
            {
                if (scriptManager.TryCloseScriptTab(s))
                {
                    if (!scriptManager.RecentScripts.Contains(s))
                    {
                        scriptManager.RemoveScript(s);                        
                    }
                    return false;
                }
                return true;
            });
			if (unsavedScripts.HasValue && unsavedScripts.Value)
			{
                // cancel session closure
				throw new OperationCanceledException();
			}

            scriptManager.IsEnabled = false;
            objectStore.RemoveFromChildren(scriptManager);
        }

        protected override void DoNew()
        {
            InitializeScriptManager();
        }

        protected override void DoOpen(XElement element)
        {
            var scriptManagerElement = element?.Element(xmlNameSpace + ScriptManagerElementName);
            if (scriptManagerElement == null)
            {
                return;
            }

            InitializeScriptManager();

            var serializer = new XmlSerializer(typeof(ScriptManagerElement));

            using (var reader = scriptManagerElement.CreateReader())
            {
                var subelement = serializer.Deserialize(reader) as ScriptManagerElement;
                if (subelement == null)
                {
                    return;
                }

                foreach (var script in subelement.Scripts)
                {
                    if (string.IsNullOrEmpty(script.FilePath))
                    {
                        scriptManager.AddScript(script.Name, script.Lines, script.ScriptTypeId, script.ScriptLanguage);
                    }
                    else
                    {
                        try
                        {
                            IScriptNode addedScript;
                            scriptManager.TryAddScript(new Uri(script.FilePath), script.ScriptTypeId, script.ScriptLanguage, out addedScript);
                        }
                        catch (InvalidOperationException)
                        {
                            var msg = new ValidationMessage(scriptManager.GetPath(), scriptManager, script.Name, ValidationMessageType.Error, ValidationMessageCode.DeserializationError, $"Failed to open script with Name={ script.Name } and Path={ script.FilePath}");
                            LoadErrors.Add(msg);
                        }
                    }
                }
            }
        }

        protected override void DoSave(XElement element)
        {
            var scriptManagerElement = new ScriptManagerElement();
            var scriptElements = new List<ScriptElement>();

            foreach (var script in scriptManager.Scripts)
            {
                var scriptElement = new ScriptElement
                {
                    FilePath = script.FilePath?.ToString() ?? string.Empty,
                    Lines = script.ReadScript(),
                    Name = script.Name,
                    ScriptTypeId = script.ScriptTypeId,
                    ScriptLanguage = script.ScriptLanguage,
                };

                scriptElements.Add(scriptElement);
            }

            scriptManagerElement.Scripts = scriptElements.ToArray();

            var scriptManagerSerializer = new XmlSerializer(typeof(ScriptManagerElement));

            var subDocument = new XDocument();
            using (var writer = subDocument.CreateWriter())
            {                
                scriptManagerSerializer.Serialize(writer, scriptManagerElement);
            }

            var subElement = subDocument.Root;
            subElement.Remove();

            element.Add(subElement);
        }
        #endregion

        #region Private Methods
        private void InitializeScriptManager()
        {
            objectStore.AddAsChild(scriptManager);
            scriptManager.IsEnabled = true;
        }
        #endregion
    }

    #region ScriptManagerElement
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Scripting/Sessions/ScriptManagerSessionElement.Schema.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ScriptManager", Namespace = "DortaTor/Csa/Scripting/Sessions/ScriptManagerSessionElement.Schema.xsd", IsNullable = false)]
    public class ScriptManagerElement
    {

        private ScriptElement[] scriptsField;

        [System.Xml.Serialization.XmlArrayItemAttribute("Script", IsNullable = false)]
        public ScriptElement[] Scripts
        {
            get
            {
                return this.scriptsField;
            }
            set
            {
                this.scriptsField = value;
            }
        }
    }
	#endregion
}
