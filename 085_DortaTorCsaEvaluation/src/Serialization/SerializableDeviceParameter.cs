namespace DortaTor.Csa.Evaluation.Serialization {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    using Devices.Parameters;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Serialization/DeviceParameter.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("Parameter", Namespace="DortaTor/Csa/Evaluation/Serialization/DeviceParameter.xsd", IsNullable=false)]
    public class SerializableDeviceParameter {

        private static readonly Dictionary<DeviceDataLevel, DataLevel> LevelLookup = new Dictionary<DeviceDataLevel, DataLevel> {
            { DeviceDataLevel.Software, DataLevel.Software },
            { DeviceDataLevel.Device, DataLevel.Device },
            { DeviceDataLevel.Default, DataLevel.Default }
        };

        private SerializableValidation validationField;
        
        private DataValue[] dataValuesField;
        
        private string uniqueIdField;
        
        private string nameField;
        
        private string dataTypeField;
        
        private bool isPagedField;

        private string pageGroupNameField;

        public SerializableDeviceParameter() {
            this.isPagedField = false;
        }
        
        public SerializableValidation Validation {
            get {
                return this.validationField;
            }
            set {
                this.validationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Data", IsNullable=false)]
        public DataValue[] DataValues {
            get {
                return this.dataValuesField;
            }
            set {
                this.dataValuesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UniqueId {
            get {
                return this.uniqueIdField;
            }
            set {
                this.uniqueIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsPaged {
            get {
                return this.isPagedField;
            }
            set {
                this.isPagedField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PageGroupName {
            get {
                return this.pageGroupNameField;
            }
            set {
                this.pageGroupNameField = value;
            }
        }

        public SerializableDeviceParameter(IDeviceParameter parameter) {
            parameter.AssertNotNull(nameof(parameter));
            var paged = parameter as IPagedDeviceParameter;

            UniqueId = parameter.UniqueId;
            Name = parameter.Name;
            DataType = parameter.DataType.FullName;
            IsPaged = paged != null;
            PageGroupName = paged?.PageGroupInfo?.PageGroupName ?? string.Empty;

            DataValues = GetValues(parameter).ToArray();

            Validation = new SerializableValidation(parameter);
        }

        private static IEnumerable<DataValue> GetValues(IDeviceParameter parameter) {
            var paged = parameter as IPagedDeviceParameter;
            var levels = new[] { DeviceDataLevel.Software, DeviceDataLevel.Device, DeviceDataLevel.Default };
            foreach (var level in levels) {
                if (paged?.PageGroupInfo != null) {
                    for (var i = 0; i < paged.PageGroupInfo.PageGroupPageCount; i++) {
                        yield return new DataValue {
                            Level = LevelLookup[level],
                            PageIndex = i,
                            PageName = paged.PageGroupInfo.PageGroupPageNames.ElementAt(i),
                            Value = paged.Wrappers[i].GetData(level).ToString()
                        };
                    }
                } else {
                    yield return new DataValue {
                        Level = LevelLookup[level],
                        Value = parameter.GetData(level).ToString()
                    };
                }
            }
        }
    }
}
