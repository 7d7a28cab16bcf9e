using System;

namespace DortaTor.Csa.ThreadSafe
{
    /// <summary>
    /// A token ties one thread's access level to the provider that granted it. It removes itself
    /// from that provider when disposed.
    /// </summary>
    internal class AccessToken : IDisposable
    {
        private AccessProvider owner;
        private int threadId;
        private AccessLevel level;

        public AccessToken(AccessProvider owner, AccessLevel level, int threadId)
        {
            owner.AssertNotNull("owner");

            this.owner = owner;
            this.threadId = threadId;
            this.level = level;
        }

        ~AccessToken()
        {
            // If a token is never disposed, it is still released when finalized, which runs on the
            // finalizer thread and takes the provider's lock.
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the thread ID that owns this token.
        /// </summary>
        public int ThreadId
        {
            get { return this.threadId; }
        }

        /// <summary>
        /// Gets the access level.
        /// </summary>
        public AccessLevel Level
        {
            get { return this.level; }
        }

        /// <summary>
        /// Disposes of the token.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the token.
        /// </summary>
        /// <param name="disposing">True if called from <see cref="Dispose()" />, false if from the finalizer.</param>
        protected virtual void Dispose(Boolean disposing)
        {
            // Clearing the owner makes a second dispose do nothing, so the token is released only
            // once.
            if (this.owner != null)
            {
                this.owner.ReleaseToken(this);
                this.owner = null;
            }
        }
    }
}
