/*
 * Reply to both ScanControllers and SearchControllers, giving a count of found controllers and a
 * list of search results, one per entry.
 */
using DortaTor.Csa.WCFServiceUtility.InfoObjects;
using System.Collections.Generic;
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class SearchControllersResponse : BaseMessageResponse
    {
        [MessageBodyMember]
        public int NumberOfFoundControllers { get; set; }

        [MessageBodyMember]
        public List<SearchControllerInfo> SearchResults { get; set; }
    }
}
