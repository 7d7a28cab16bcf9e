using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModulePad
    {
        private string nameField;

        private string uIDField;

        private string sWNameField;

        private string bondTypeField;

        private string colorField;

        private string descriptionField;

        private string sWDescriptionField;

        private string documentationField;

        private string sWDocumentationField;

        private string driverTypeField;

        private string hibernateDriveField;

        private string hibernateTerminationField;

        private string internalTerminationField;

        private string jTagIDField;

        private string jTagTypeField;

        private string notesField;

        private string padTypeField;

        private string pkg1PinsField;

        private string pkg2PinsField;

        private string pkg3PinsField;

        private string pkg4PinsField;

        private string powerDomainField;

        private string resetDriveField;

        private string resetTerminationField;

        private string userField;

        private string xCoordinateField;

        private string yCoordinateField;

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

        public string BondType
        {
            get
            {
                return this.bondTypeField;
            }
            set
            {
                this.bondTypeField = value;
            }
        }

        public string Color
        {
            get
            {
                return this.colorField;
            }
            set
            {
                this.colorField = value;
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

        public string DriverType
        {
            get
            {
                return this.driverTypeField;
            }
            set
            {
                this.driverTypeField = value;
            }
        }

        public string HibernateDrive
        {
            get
            {
                return this.hibernateDriveField;
            }
            set
            {
                this.hibernateDriveField = value;
            }
        }

        public string HibernateTermination
        {
            get
            {
                return this.hibernateTerminationField;
            }
            set
            {
                this.hibernateTerminationField = value;
            }
        }

        public string InternalTermination
        {
            get
            {
                return this.internalTerminationField;
            }
            set
            {
                this.internalTerminationField = value;
            }
        }

        public string JTagID
        {
            get
            {
                return this.jTagIDField;
            }
            set
            {
                this.jTagIDField = value;
            }
        }

        public string JTagType
        {
            get
            {
                return this.jTagTypeField;
            }
            set
            {
                this.jTagTypeField = value;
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

        public string PadType
        {
            get
            {
                return this.padTypeField;
            }
            set
            {
                this.padTypeField = value;
            }
        }

        public string Pkg1Pins
        {
            get
            {
                return this.pkg1PinsField;
            }
            set
            {
                this.pkg1PinsField = value;
            }
        }

        public string Pkg2Pins
        {
            get
            {
                return this.pkg2PinsField;
            }
            set
            {
                this.pkg2PinsField = value;
            }
        }

        public string Pkg3Pins
        {
            get
            {
                return this.pkg3PinsField;
            }
            set
            {
                this.pkg3PinsField = value;
            }
        }

        public string Pkg4Pins
        {
            get
            {
                return this.pkg4PinsField;
            }
            set
            {
                this.pkg4PinsField = value;
            }
        }

        public string PowerDomain
        {
            get
            {
                return this.powerDomainField;
            }
            set
            {
                this.powerDomainField = value;
            }
        }

        public string ResetDrive
        {
            get
            {
                return this.resetDriveField;
            }
            set
            {
                this.resetDriveField = value;
            }
        }

        public string ResetTermination
        {
            get
            {
                return this.resetTerminationField;
            }
            set
            {
                this.resetTerminationField = value;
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

        public string XCoordinate
        {
            get
            {
                return this.xCoordinateField;
            }
            set
            {
                this.xCoordinateField = value;
            }
        }

        public string YCoordinate
        {
            get
            {
                return this.yCoordinateField;
            }
            set
            {
                this.yCoordinateField = value;
            }
        }
    }
}
