using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModulePackage
    {
        private string nameField;

        private string uIDField;

        private string sWNameField;

        private string raldaRenDesignatorField;

        private string descriptionField;

        private string sWDescriptionField;

        private string dimensionsField;

        private string documentationField;

        private string sWDocumentationField;

        private string notesField;

        private string pinCountField;

        private string pkgNumberField;

        private string pkgTypeField;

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

        public string RALDARENDesignator
        {
            get
            {
                return this.raldaRenDesignatorField;
            }
            set
            {
                this.raldaRenDesignatorField = value;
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

        public string Dimensions
        {
            get
            {
                return this.dimensionsField;
            }
            set
            {
                this.dimensionsField = value;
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

        public string PinCount
        {
            get
            {
                return this.pinCountField;
            }
            set
            {
                this.pinCountField = value;
            }
        }

        public string PkgNumber
        {
            get
            {
                return this.pkgNumberField;
            }
            set
            {
                this.pkgNumberField = value;
            }
        }

        public string PkgType
        {
            get
            {
                return this.pkgTypeField;
            }
            set
            {
                this.pkgTypeField = value;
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
