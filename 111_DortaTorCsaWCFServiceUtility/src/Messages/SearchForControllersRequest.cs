/*
 * Request for SearchControllers that lists the entries to search; the results come back in
 * SearchControllersResponse as the same SearchControllerInfo type.
 */
using DortaTor.Csa.WCFServiceUtility.InfoObjects;
using System.Collections.Generic;
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.Messages
{
    [MessageContract]
    public class SearchForControllersRequest
    {
        [MessageBodyMember]
        public List<SearchControllerInfo> ControllerInfo { get; set; }
    }
}
