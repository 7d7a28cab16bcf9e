namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization {
    using DortaTor.Csa.Evaluation.MemoryMap.Paged;
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd")]
    [XmlInclude(typeof(ExclusivePageSelectorFactory))]
    [XmlInclude(typeof(FlagMultiFieldPageSelectorFactory))]
    [XmlInclude(typeof(FlagSingleFieldPageSelectorFactory))]
    public abstract class PageSelectorFactory {
        
        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <summary>
        /// Core method of the class - each factory can create an appropriate page selector.
        /// </summary>
        /// <param name="memoryMap">Memory map for which to build a page selector.</param>
        /// <returns>Appropriate page selector.</returns>
        public abstract PageSelectorBase CreatePageSelector(MemoryMap memoryMap);

        public virtual int GetPageCount() {
            return -1;
        }

        public IBitField FindBitfield(MemoryMap memoryMap, string bitfieldId) {
            return memoryMap.BitFields.SingleOrDefault(bf => bf.UniqueId == bitfieldId);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd", IsNullable=false)]
    public class PageSelectors {
        
        private PageSelectorFactory[] pageSelectorFactoriesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public PageSelectorFactory[] PageSelectorFactories {
            get {
                return this.pageSelectorFactoriesField;
            }
            set {
                this.pageSelectorFactoriesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExclusivePagedItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FlagMultiFieldPagedItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FlagSingleFieldPagedItem))]
    public abstract class PagedItem {
        
        private string nameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
}
