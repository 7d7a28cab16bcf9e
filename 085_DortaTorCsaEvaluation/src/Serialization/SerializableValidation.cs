namespace DortaTor.Csa.Evaluation.Serialization {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Devices.Parameters;
    using Validation;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Serialization/DeviceParameter.xsd")]
    public class SerializableValidation {
        
        private object itemField;

        [System.Xml.Serialization.XmlElementAttribute("Enumeration", typeof(EnumerationValidatorType))]
        [System.Xml.Serialization.XmlElementAttribute("FilePath", typeof(FilePathValidatorType))]
        [System.Xml.Serialization.XmlElementAttribute("Function", typeof(ActionValidatorType))]
        [System.Xml.Serialization.XmlElementAttribute("None", typeof(EmptyValidatorType))]
        [System.Xml.Serialization.XmlElementAttribute("Range", typeof(RangeValidatorType))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }

        public SerializableValidation(IDeviceParameter parameter) {
            parameter.AssertNotNull(nameof(parameter));

            switch (parameter.Validator.Type) {
                case ValidatorType.Action:
                    Item = new ActionValidatorType();
                    break;
                case ValidatorType.File:
                    Item = new FilePathValidatorType();
                    break;
                case ValidatorType.Range:
                    Item = GetRangeValidator(parameter);
                    break;
                case ValidatorType.Enumeration:
                    Item = GetEnumerationValidator(parameter);
                    break;
                default:
                    Item = new EmptyValidatorType();
                    break;
            }
        }

        private SerializableValidation() {}

        private static readonly Dictionary<Type, System.Reflection.PropertyInfo[]> Properties = new Dictionary<Type, System.Reflection.PropertyInfo[]>();

        private static RangeValidatorType GetRangeValidator(IDeviceParameter parameter) {
            var datatype = ((object)parameter.Data)?.GetType() ?? typeof(object);
            var validatortype = parameter.Validator.GetType();
            return new RangeValidatorType {
                    Min = GetPropertyValue(validatortype, "Min", parameter.Validator)?.ToString() ?? GetPropertyValue(datatype, "MinValue", parameter.Data)?.ToString() ?? string.Empty,
                    Max = GetPropertyValue(validatortype, "Max", parameter.Validator)?.ToString() ?? GetPropertyValue(datatype, "MaxValue", parameter.Data)?.ToString() ?? string.Empty,
                    Increment = GetPropertyValue(validatortype, "Increment", parameter.Validator)?.ToString() ?? "1"
            };
        }

        private static EnumerationValidatorType GetEnumerationValidator(IDeviceParameter parameter) {
            var ev = parameter.Validator as IEnumValidator;
            var elements = ev?.Elements?.Select(x => new EnumerationElementType {
                                               Name = x.Key,
                                               Value = $"{x.Value}"
                                           })
                                   .ToArray();
            return new EnumerationValidatorType {
                Elements = elements ?? new EnumerationElementType[0]
            };
        }

        private static object GetPropertyValue(Type type, string propertyName, object instance) =>
            GetProperties(type)
                .FirstOrDefault(p => p.Name == propertyName)?
                .GetValue(instance, null);

        private static System.Reflection.PropertyInfo[] GetProperties(Type type) {
            if (!Properties.TryGetValue(type, out var results)) {
                results = type.GetProperties()
                              .Where(p => p.CanRead)
                              .ToArray();
                Properties[type] = results;
            }

            return results;
        }
    }
}
