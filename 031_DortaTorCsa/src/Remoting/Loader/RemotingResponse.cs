using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DortaTor.Csa.Remoting.Loader
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    [XmlRootAttribute("Response", Namespace = "DortaTor/Csa/Remoting/Response.xsd", IsNullable = false)]
    public class RemotingResponse
    {
        /// <remarks/>
        public RemotingResponseText Text { get; set; }

        /// <remarks/>
        public DebugResponse Debug { get; set; }

        /// <remarks/>
        public SingleValueResultResponse Result { get; set; }

        /// <remarks/>
        public MultiValueResultResponse Results { get; set; }
        
        /// <remarks/>
        public XmlResultResponse XmlResult { get; set; }

        /// <remarks/>
        public ErrorResponse Error { get; set; }

        /// <remarks/>
        public HelpResponse Help { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class RemotingResponseText
    {

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class CommandArgument
    {
        /// <remarks/>
        public CommandArgumentDescription Description { get; set; }

        /// <remarks/>
        public CommandArgumentDefaultValue DefaultValue { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Type { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class CommandArgumentDescription
    {
        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class CommandArgumentDefaultValue
    {
        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class HelpResponse
    {
        /// <remarks/>
        public HelpResponseDescription Description { get; set; }

        /// <remarks/>
        public HelpResponseDefaultValue DefaultValue { get; set; }

        /// <remarks/>
        [XmlElement("Arguments")]
        public CommandArgument[] Arguments { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Command { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Component { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool UpdatesHardware { get; set; } = false;

        /// <remarks/>
        [XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool UpdatesDeviceValue { get; set; } = false;

        /// <remarks/>
        [XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool UpdatesSoftwareValue { get; set; } = false;
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class HelpResponseDescription
    {
        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class HelpResponseDefaultValue
    {
        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class ErrorResponse
    {
        /// <remarks/>
        public ErrorResponse Error { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Code { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Message { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class XmlResultResponse
    {
        /// <remarks/>
        public XmlResultResponseContent Content { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class XmlResultResponseContent
    {
        /// <remarks/>
        [XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class NameValuePair
    {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class MultiValueResultResponse
    {
        /// <remarks/>
        [XmlElementAttribute("Item")]
        public NameValuePair[] Item { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string type { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class SingleValueResultResponse
    {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class DebugLine
    {
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Text { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "DortaTor/Csa/Remoting/Response.xsd")]
    public class DebugResponse
    {
        /// <remarks/>
        [XmlElementAttribute("Line")]
        public DebugLine[] Line { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string type { get; set; }
    }
}
