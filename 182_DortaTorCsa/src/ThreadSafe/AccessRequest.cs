using System;
using System.Threading;

namespace DortaTor.Csa.ThreadSafe
{
    /// <summary>
    /// Represents an individual request for access.
    /// </summary>
    internal class AccessRequest
    {
        /// <summary>
        /// The notifier starts unset, so Wait blocks until Grant is called or the timeout passes.
        /// </summary>
        private readonly ManualResetEventSlim accessNotifier = new ManualResetEventSlim(false);

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="threadId">The thead ID.</param>
        public AccessRequest(int threadId)
        {
            this.ThreadId = threadId;
        }

        /// <summary>
        /// Gets or sets the requested level.
        /// </summary>
        public AccessLevel RequestedLevel { get; set; }

        /// <summary>
        /// Gets or sets the granted token.
        /// </summary>
        public AccessToken GrantedToken { get; set; }

        /// <summary>
        /// Gets the ID of the requesting thread.
        /// </summary>
        public int ThreadId { get; private set; }

        /// <summary>
        /// Grants access to the request.
        /// </summary>
        public void Grant()
        {
            // Set stays signalled until Reset, so a Grant that comes before Wait is not lost.
            this.accessNotifier.Set();
        }

        /// <summary>
        /// Waits for a grant.
        /// </summary>
        /// <param name="milliTimeout">The amount of time, in milliseconds, to wait for the grant. 
        /// Duration is reset if a grant is received.</param>
        public Boolean Wait(Int32 milliTimeout)
        {
            return this.accessNotifier.Wait(milliTimeout);
        }

        /// <summary>
        /// Resets the notifier to an un-granted status.
        /// </summary>
        public void Reset()
        {
            // Reset runs when the request object is reused for the same thread, so a token from an
            // earlier round cannot leak into this one.
            this.GrantedToken = null;
            this.accessNotifier.Reset();
        }
    }
}
