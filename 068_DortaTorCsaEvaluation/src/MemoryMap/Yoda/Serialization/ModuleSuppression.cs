using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleSuppression
    {
        private string uIDField;

        private string scopeField;

        private string errorNumberField;

        private string propertyField;

        private int hitCountField;

        private string notesField;

        private string targetTypeField;

        private string objectUIDField;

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

        public string Scope
        {
            get
            {
                return this.scopeField;
            }
            set
            {
                this.scopeField = value;
            }
        }

        public string ErrorNumber
        {
            get
            {
                return this.errorNumberField;
            }
            set
            {
                this.errorNumberField = value;
            }
        }

        public string Property
        {
            get
            {
                return this.propertyField;
            }
            set
            {
                this.propertyField = value;
            }
        }

        public int HitCount
        {
            get
            {
                return this.hitCountField;
            }
            set
            {
                this.hitCountField = value;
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

        public string TargetType
        {
            get
            {
                return this.targetTypeField;
            }
            set
            {
                this.targetTypeField = value;
            }
        }

        public string ObjectUID
        {
            get
            {
                return this.objectUIDField;
            }
            set
            {
                this.objectUIDField = value;
            }
        }
    }
}
