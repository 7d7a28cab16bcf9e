using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleDMAChannel
    {
        private string nameField;

        private string sWNameField;

        private string descriptionField;

        private string sWDescriptionField;

        private DocSets docSetsField;

        private string documentationField;

        private string sWDocumentationField;

        private string idField;

        private string instanceRefField;

        private InstanceRef2 instanceRef2Field;

        private string notesField;

        private string portRefField;

        private string uIDField;

        private string userField;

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

        public string SWName
        {
            get
            {
                return this.sWNameField;
            }
            set
            {
                this.sWNameField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public string SWDescription
        {
            get
            {
                return this.sWDescriptionField;
            }
            set
            {
                this.sWDescriptionField = value;
            }
        }

        public DocSets DocSets
        {
            get
            {
                return this.docSetsField;
            }
            set
            {
                this.docSetsField = value;
            }
        }

        public string Documentation
        {
            get
            {
                return this.documentationField;
            }
            set
            {
                this.documentationField = value;
            }
        }

        public string SWDocumentation
        {
            get
            {
                return this.sWDocumentationField;
            }
            set
            {
                this.sWDocumentationField = value;
            }
        }

        public string ID
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public string InstanceRef
        {
            get
            {
                return this.instanceRefField;
            }
            set
            {
                this.instanceRefField = value;
            }
        }

        public InstanceRef2 InstanceRef2
        {
            get
            {
                return this.instanceRef2Field;
            }
            set
            {
                this.instanceRef2Field = value;
            }
        }

        public string Notes
        {
            get
            {
                return this.notesField;
            }
            set
            {
                this.notesField = value;
            }
        }

        public string PortRef
        {
            get
            {
                return this.portRefField;
            }
            set
            {
                this.portRefField = value;
            }
        }

        public string UID
        {
            get
            {
                return this.uIDField;
            }
            set
            {
                this.uIDField = value;
            }
        }

        public string User
        {
            get
            {
                return this.userField;
            }
            set
            {
                this.userField = value;
            }
        }
    }
}
