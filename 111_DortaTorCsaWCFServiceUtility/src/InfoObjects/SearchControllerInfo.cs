/*
 * One controller search entry holding the Url that was searched, whether the search succeeded and
 * a text description; it is used in both search requests and search results.
 */
using System.Runtime.Serialization;

namespace DortaTor.Csa.WCFServiceUtility.InfoObjects
{
    [DataContract(Name = "Context", Namespace = "DortaTor.Csa.IIOWCFServerHelper")]
    public class SearchControllerInfo
    {
        [DataMember(Order = 0)]
        public string Url { get; set; }
        
        [DataMember(Order = 2)]
        public bool SearchSuccessful { get; set; }

        [DataMember(Order = 3)]
        public string SearchInformation { get; set; }
    }
}
