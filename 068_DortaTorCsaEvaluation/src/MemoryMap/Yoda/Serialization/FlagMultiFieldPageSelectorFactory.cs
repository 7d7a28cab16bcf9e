using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd", IsNullable=false)]
    public class FlagMultiFieldPageSelectorFactory : PageSelectorFactory {
    
        private FlagMultiFieldPagedItem[] pagesField;

        public override PageSelectorBase CreatePageSelector(MemoryMap memoryMap)
        {
            var fmfItems = new List<FlagMultiFieldPageItem>();
            FlagMultiFieldPageItem fmf = null;
            IBitField bitField = null;
            int index = 0;
            foreach(var page in this.Pages)
            {
                //convert the name
                string name = page.Name;
                //find the bit field
                bitField = FindBitfield(memoryMap, page.BitFieldId);
                if (null == bitField)
                {
                    throw new System.MissingFieldException("Page selector bitfield " + page.BitFieldId + " not found");
                }
                //build the FlagMultiFieldPageItem
                fmf = new FlagMultiFieldPageItem(index, name, bitField);
                fmfItems.Add(fmf);
                index++;
            }
            //create the FlagMultiFieldPageSelector
            return new FlagMultiFieldPageSelector(fmfItems);
        }
        public override int GetPageCount()
        {
            return Pages.Length;
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Page", IsNullable=false)]
        public FlagMultiFieldPagedItem[] Pages {
            get {
                return this.pagesField;
            }
            set {
                this.pagesField = value;
            }
        }
    }

}
