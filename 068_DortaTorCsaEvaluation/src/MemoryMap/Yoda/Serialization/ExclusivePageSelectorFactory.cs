using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd", IsNullable=false)]
    public class ExclusivePageSelectorFactory : PageSelectorFactory {
    
        private ExclusivePagedItem[] pagesField;
    
        private string bitFieldIdField;

        public override PageSelectorBase CreatePageSelector(MemoryMap memoryMap)
        {
            ExclusivePageItem eps = null;
            var epsItems = new List<ExclusivePageItem>();
            //find the bit field reference
            IBitField bitField = FindBitfield(memoryMap, BitFieldId);
            if(null == bitField)
            {
                throw new System.MissingFieldException("Page selector bitfield " + this.bitFieldIdField + " not found");
            }
            //convert the yoda data to an ExclusivePageItem
            int index = 0;
            foreach(var page in this.Pages)
            {
                //convert the name
                string name = page.Name;
                //convert the selector value
                int value = YodaValueConverter.ConvertYodaValueToDecimal(page.Value, nameof(ExclusivePagedItem.Value));
                //build the ExclusivePageItem
                eps = new ExclusivePageItem(index, name, value);
                epsItems.Add(eps);
                index++;
            }
            //create the selector
            return new ExclusivePageSelector(bitField, epsItems);
        }
        public override int GetPageCount()
        {
            return Pages.Length;
        }


        [System.Xml.Serialization.XmlArrayItemAttribute("Page", IsNullable=false)]
        public ExclusivePagedItem[] Pages {
            get {
                return this.pagesField;
            }
            set {
                this.pagesField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BitFieldId {
            get {
                return this.bitFieldIdField;
            }
            set {
                this.bitFieldIdField = value;
            }
        }
    }
}
