using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd", IsNullable = false)]
    public class FlagSingleFieldPageSelectorFactory : PageSelectorFactory
    {     
        private FlagSingleFieldPagedItem[] pagesField;
    
        private string bitFieldIdField;

        public override PageSelectorBase CreatePageSelector(MemoryMap memoryMap)
        {
            FlagSingleFieldPageItem fsfpi = null;
            var fsfpiItems = new List<FlagSingleFieldPageItem>();
            //find the bitfield
            IBitField bitField = FindBitfield(memoryMap, BitFieldId);
            if (null == bitField)
            {
                throw new System.MissingFieldException("Page selector bitfield " + this.bitFieldIdField + " not found");
            }
            //convert each yoda page to a FlagSingleFieldPageItem
            int index = 0;
            foreach (var page in this.Pages)
            {
                //convert the name
                string name = page.Name;
                //convert the selector value
                int offset = YodaValueConverter.ConvertYodaValueToDecimal(page.Offset, nameof(FlagSingleFieldPagedItem.Offset));
                //build the FlagSingleFieldPageItem
                fsfpi = new FlagSingleFieldPageItem(index, name, offset);
                fsfpiItems.Add(fsfpi);
                index++;
            }
            //create the page selector
            return new FlagSingleFieldPageSelector(bitField, fsfpiItems);   
        }
        public override int GetPageCount()
        {
            return Pages.Length;
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Page", IsNullable = false)]
        public FlagSingleFieldPagedItem[] Pages {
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
