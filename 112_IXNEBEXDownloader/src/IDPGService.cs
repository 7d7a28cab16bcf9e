/*
 * Declares a WCF contract under the XML namespace "IXNEBEXCore" with a status query and a
 * lane-count-driven loopback test, both returning strings.
 */
using System.Windows.Forms;
using System.ServiceModel;

namespace IXNEBEXDownloader
{
    [ServiceContract(Namespace = "IXNEBEXCore")]
    public interface IDPGService
    {
        [OperationContract]
        string GetStatus();

        [OperationContract]
        string LoopBackTest(int numLanes);
    }
}
