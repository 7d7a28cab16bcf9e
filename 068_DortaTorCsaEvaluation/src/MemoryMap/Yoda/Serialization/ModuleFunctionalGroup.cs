using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleFunctionalGroup : IUIDProvider {
        private string nameField;
    
        private string uIDField;
    
        private string sWNameField;
    
        private string descriptionField;
    
        private string sWDescriptionField;
    
        private string documentationField;
    
        private string sWDocumentationField;
    
        private string groupTypeField;
    
        private string notesField;
    
        private string userField;
    
        private ModuleFunctionalGroupFG_FieldRef[] fG_FieldRefField;
    
        private ModuleFunctionalGroupFG_GroupRef[] fG_GroupRefField;
    
        private ModuleFunctionalGroupFG_RegisterRef[] fG_RegisterRefField;

        public string GenerateUID(Dictionary<string, int> names, string prefix)
        {
            return UIDHelper.GenerateUID(names, Name, SWName, UID, prefix);
        }

        public ModuleFunctionalGroup ShallowCopy()
        {
            return (ModuleFunctionalGroup)this.MemberwiseClone();
        }
        public ModuleFunctionalGroup DeepCopy(string uid, string[] regUIDs, string[] fieldUIDs, string[] grpUIDs)
        {
            if(regUIDs.Length != (this.FG_RegisterRef?.Length ?? 0))
            {
                throw new System.ArgumentOutOfRangeException(regUIDs.ToString(), regUIDs.Length, "regUID.Length != " + (this.FG_RegisterRef?.Length ?? 0));
            }
            var copy = this.ShallowCopy();
            copy.UID = uid;
            if(this.FG_RegisterRef != null && this.FG_RegisterRef.Length != 0)
            {
                var rrefs = new ModuleFunctionalGroupFG_RegisterRef[this.FG_RegisterRef.Length];
                int index = 0;
                foreach(var entry in this.FG_RegisterRef)
                {
                    rrefs[index] = entry.DeepCopy(regUIDs[index]);
                    index++;
                }
                copy.FG_RegisterRef = rrefs;
            }
            if (this.FG_FieldRef != null && this.FG_FieldRef.Length != 0)
            {
                var frefs = new ModuleFunctionalGroupFG_FieldRef[this.FG_FieldRef.Length];
                int index = 0;
                foreach (var entry in this.FG_FieldRef)
                {
                    frefs[index] = entry.DeepCopy(fieldUIDs[index]);
                    index++;
                }
                copy.FG_FieldRef = frefs;
            }
            if (this.FG_GroupRef != null && this.FG_GroupRef.Length != 0)
            {
                var grefs = new ModuleFunctionalGroupFG_GroupRef[this.FG_GroupRef.Length];
                int index = 0;
                foreach (var entry in this.FG_GroupRef)
                {
                    grefs[index] = entry.DeepCopy(grpUIDs[index]);
                    index++;
                }
                copy.FG_GroupRef = grefs;
            }
            return copy;
        }

        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    
        public string UID {
            get {
                return this.uIDField;
            }
            set {
                this.uIDField = value;
            }
        }
    
        public string SWName {
            get {
                return this.sWNameField;
            }
            set {
                this.sWNameField = value;
            }
        }
    
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    
        public string SWDescription {
            get {
                return this.sWDescriptionField;
            }
            set {
                this.sWDescriptionField = value;
            }
        }
    
        public string Documentation {
            get {
                return this.documentationField;
            }
            set {
                this.documentationField = value;
            }
        }
    
        public string SWDocumentation {
            get {
                return this.sWDocumentationField;
            }
            set {
                this.sWDocumentationField = value;
            }
        }
    
        public string GroupType {
            get {
                return this.groupTypeField;
            }
            set {
                this.groupTypeField = value;
            }
        }
    
        public string Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
    
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
    
        [System.Xml.Serialization.XmlElementAttribute("FG_FieldRef")]
        public ModuleFunctionalGroupFG_FieldRef[] FG_FieldRef {
            get {
                return this.fG_FieldRefField;
            }
            set {
                this.fG_FieldRefField = value;
            }
        }
    
        [System.Xml.Serialization.XmlElementAttribute("FG_GroupRef")]
        public ModuleFunctionalGroupFG_GroupRef[] FG_GroupRef {
            get {
                return this.fG_GroupRefField;
            }
            set {
                this.fG_GroupRefField = value;
            }
        }
    
        [System.Xml.Serialization.XmlElementAttribute("FG_RegisterRef")]
        public ModuleFunctionalGroupFG_RegisterRef[] FG_RegisterRef {
            get {
                return this.fG_RegisterRefField;
            }
            set {
                this.fG_RegisterRefField = value;
            }
        }
    }
}
