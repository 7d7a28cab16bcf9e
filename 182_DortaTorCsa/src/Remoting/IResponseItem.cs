using DortaTor.Csa.Remoting.Loader;

namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// Compiles a script ouptut
    /// </summary>
    public interface IResponseItem
    {
        /// <summary>
        /// Renders this response item as plain text for the Text output format.
        /// </summary>
        string ToText();

        /// <summary>
        /// Adds the current response to an updated response 
        /// </summary>
        void JoinResponse(RemotingResponse response);
    }
}
