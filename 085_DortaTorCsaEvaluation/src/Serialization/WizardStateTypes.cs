/*
 * Plain XML-serializable data classes for a saved wizard state: parameters with their flags,
 * value, display value, validation and errors; data values tied to a level and a page; and
 * validator descriptions. Every type uses the same XML namespace, and XmlSerializer writes the
 * members marked XmlAttribute as attributes and the others as child elements.
 */
namespace DortaTor.Csa.Evaluation.Serialization
{
    using System;
    using System.Xml.Serialization;

    // The classes of WizardState.xsd that SerializableWizardState, Step, SerializableDeviceParameter and
    // SerializableValidation name.

    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class Error
    {
        [XmlAttribute]
        public string Message { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class Parameter
    {
        public SerializableValidation Validation { get; set; }

        /// <summary>
        /// Each error is written as an item inside an Errors wrapper element, and IsNullable false
        /// means null entries are left out rather than written as nil elements.
        /// </summary>
        [XmlArrayItem(IsNullable = false)]
        public Error[] Errors { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public bool IsHidden { get; set; }

        [XmlAttribute]
        public bool IsEnabled { get; set; }

        [XmlAttribute]
        public bool IsReadOnly { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string DisplayValue { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class DataValue
    {
        [XmlAttribute]
        public DataLevel Level { get; set; }

        /// <summary>
        /// PageIndex is a non-nullable int attribute, so it is written even when it is zero.
        /// </summary>
        [XmlAttribute]
        public int PageIndex { get; set; }

        [XmlAttribute]
        public string PageName { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class RangeValidatorType
    {
        /// <summary>
        /// Min, Max and Increment are held as text, so this type fixes no number type or format for
        /// them.
        /// </summary>
        [XmlAttribute]
        public string Min { get; set; }

        [XmlAttribute]
        public string Max { get; set; }

        [XmlAttribute]
        public string Increment { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class EnumerationValidatorType
    {
        /// <summary>
        /// Each entry is written as an Element item rather than under its type name.
        /// </summary>
        [XmlArrayItem("Element", IsNullable = false)]
        public EnumerationElementType[] Elements { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class EnumerationElementType
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    /// <summary>
    /// This type has no members, so it serializes as an empty element.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class FilePathValidatorType
    {
    }

    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class ActionValidatorType
    {
    }

    [Serializable]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class EmptyValidatorType
    {
    }
}
