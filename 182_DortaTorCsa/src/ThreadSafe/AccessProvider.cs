using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.ThreadSafe
{
    /// <summary>
    /// Provides access control to an object across threads.
    /// </summary>
    public class AccessProvider : IAccessProvider
    {
        private readonly AccessLevel defaultLevel;
        private readonly List<AccessToken> tokens = new List<AccessToken>();
        private readonly List<AccessRequest> requests = new List<AccessRequest>();
        private readonly Dictionary<Int32, AccessRequest> requestsCache = new Dictionary<Int32, AccessRequest>();
        private readonly Object lockObj = new Object();
        private Int32 defaultMilliTimeout;

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="defaultLevel">The default access level.</param>
        public AccessProvider(AccessLevel defaultLevel)
        {
            this.defaultLevel = defaultLevel;
            this.DefaultMilliTimeout = 1000;
        }

        /// <summary>
        /// Gets or sets the default amount of time, in milliseconds, to wait for an
        /// access grant.
        /// </summary>
        /// <remarks>Duration is reset after each grant.</remarks>
        public Int32 DefaultMilliTimeout
        {
            get
            {
                lock (this.lockObj)
                {
                    return this.defaultMilliTimeout;
                }
            }

            set
            {
                lock (this.lockObj)
                {
                    this.defaultMilliTimeout = value;
                }
            }
        }

        /// <summary>
        /// Gets a disposable token of access to the object.
        /// </summary>
        /// <param name="level">The access level requested.</param>
        /// <returns>The disposable token of access.  Dispose when finished using the object.</returns>
        /// <remarks>The batch will wait until the default timeout.</remarks>
        public IDisposable GetAccess(AccessLevel level)
        {
            return this.GetAccess(level, this.DefaultMilliTimeout);
        }

        /// <summary>
        /// Gets a disposable token of access to the object.
        /// </summary>
        /// <param name="level">The access level requested.</param>
        /// <param name="milliTimeout">The number of milliseconds to wait for access to the object.
        /// Duration is reset after each grant.</param>
        /// <returns>The disposable token of access.  Dispose when finished using the object.</returns>
        public IDisposable GetAccess(AccessLevel level, Int32 milliTimeout)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            AccessRequest request;

            lock (this.lockObj)
            {
                // True means an active level of another thread already covers the one asked for,
                // so the caller must queue.
                if (this.IsTakenByOthers(level, threadId))
                {
                    // Level at least is taken:  Wait
                    request = this.GenerateRequest(level, threadId);
                }
                else
                {
                    // Level is available:  Grant
                    var token = new AccessToken(this, level, threadId);
                    this.tokens.Add(token);

                    return token;
                }
            }

            // The wait runs outside the lock so that ReleaseToken can take the lock and grant the
            // request.
            if (!request.Wait(milliTimeout))
            {
                // Cleanup and throw
                lock (this.lockObj)
                {
                    this.requests.Remove(request);
                    // A grant can land between the timeout and taking the lock. That token would
                    // sit in the list with nobody to release it, so it is released here.
                    if (request.GrantedToken != null)
                    {
                        this.ReleaseToken(request.GrantedToken);
                    }
                }

                throw new TimeoutException("Timed out waiting for access!");
            }

            // A successful wait means ReleaseToken set GrantedToken before signalling.
            return request.GrantedToken;
        }

        /// <summary>
        /// Checks to see if a particular access is allowed.
        /// </summary>
        /// <param name="level">The access requested.</param>
        /// <returns>True if access available, false if not.</returns>
        public Boolean CheckAccess(AccessLevel level)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;

            lock (this.lockObj)
            {
                // The default level always counts as held, so anything the default covers passes
                // on every thread.
                var activeLevels = new List<AccessLevel>(this.tokens.Count + 1);
                // Only the calling thread's own tokens count; what other threads hold is ignored
                // here.
                activeLevels.AddRange(this.tokens.Where(t => t.ThreadId == threadId).Select(t => t.Level));
                activeLevels.Add(defaultLevel);

                return this.CompareLevels(level, activeLevels);
            }
        }

        /// <summary>
        /// Asserts that the required access level is available.
        /// </summary>
        /// <param name="level">The desired/required access level.</param>
        /// <exception cref="Exceptions.Exception"><see cref="AccessExceptionArgs" /> thrown
        ///     if access level is not available.</exception>
        public void AssertAccess(AccessLevel level)
        {
            if (!this.CheckAccess(level))
            {
                throw new Exceptions.Exception<AccessExceptionArgs>(new AccessExceptionArgs(level),
                    "Access level {0} not available!".FormatCurrent(level));
            }
        }

        /// <summary>
        /// Releases an access token.
        /// </summary>
        /// <param name="token">The token to be released.</param>
        internal void ReleaseToken(AccessToken token)
        {
            lock (this.lockObj)
            {
                this.tokens.Remove(token);

                // Check if this is the last token of this level.
                if (this.tokens.Any(t => t.ThreadId == token.ThreadId && t.Level == token.Level))
                {
                    return;
                }

                // Are there any requests waiting?
                var relevantLevels = new[] { token.Level, this.defaultLevel };
                // Requests are granted in FIFO order: the first queued request this level or the
                // default covers, and that no other thread's token still covers, wins. Only one
                // request is granted per release.
                var request = this.requests.FirstOrDefault(r => this.CompareLevels(r.RequestedLevel, relevantLevels) && !this.IsTakenByOthers(r.RequestedLevel, r.ThreadId));

                // Yes - grant the oldest valid one
                if (request != null)
                {
                    // The token is added before Grant, so the waking thread finds GrantedToken
                    // already set and already counted.
                    request.GrantedToken = new AccessToken(this, request.RequestedLevel, request.ThreadId);
                    this.tokens.Add(request.GrantedToken);

                    this.requests.Remove(request);
                    request.Grant();
                }
            }
        }

        /// <summary>
        /// Checks whether another thread holds a level that the requested level must wait for.
        /// </summary>
        /// <param name="level">The requested access level.</param>
        /// <param name="threadId">The requesting thread ID.</param>
        /// <returns>True if the request must wait.</returns>
        private Boolean IsTakenByOthers(AccessLevel level, Int32 threadId)
        {
            // Only other threads' tokens block, and only those at a level other than Read and the
            // default. The same thread can always re-enter, and readers never block anyone.
            var activeWriterLevels = this.tokens.Where(t => t.ThreadId != threadId && t.Level != this.defaultLevel && t.Level != AccessLevel.Read).Select(t => t.Level);
            // Write does not cover WriteRead, but another thread's Write still excludes it.
            return this.CompareLevels(level, activeWriterLevels) || (level == AccessLevel.WriteRead && activeWriterLevels.Contains(AccessLevel.Write));
        }

        /// <summary>
        /// Compares an access level against a list of other levels.
        /// </summary>
        /// <param name="required">The access level that is required.</param>
        /// <param name="available">The access levels that are currently available.</param>
        /// <returns>True if the required level is represented within the available levels.</returns>
        /// <remarks>Does not consider thread IDs.</remarks>
        private Boolean CompareLevels(AccessLevel required, IEnumerable<AccessLevel> available)
        {
            switch (required)
            {
                case AccessLevel.Read:
                    // WriteRead covers Read, but Write does not.
                    return available.Any(l => l == AccessLevel.Read || l == AccessLevel.WriteRead);

                case AccessLevel.WriteRead:
                    // WriteRead is also met when both Read and Write are present together.
                    if (!available.Any(l => l == required))
                    {
                        if (available.Any(l => l == AccessLevel.Read))
                        {
                            return available.Any(l => l == AccessLevel.Write);
                        }

                        return false;
                    }

                    return true;

                case AccessLevel.Write:
                    return available.Any(l => l == AccessLevel.Write || l == AccessLevel.WriteRead);

                default:
                    // Unknown levels are never covered, so GetAccess grants them at once and
                    // CheckAccess refuses them.
                    return false;
            }
        }

        /// <summary>
        /// Generates a new or reused access request.
        /// </summary>
        /// <param name="level">The requested access level.</param>
        /// <param name="threadId">The requesting thread ID.</param>
        /// <returns>The request.</returns>
        private AccessRequest GenerateRequest(AccessLevel level, Int32 threadId)
        {
            AccessRequest request;
            // There is one request object per thread, created once and reused. A thread can have
            // only one waiting request at a time.
            if (!this.requestsCache.TryGetValue(threadId, out request))
            {
                request = new AccessRequest(threadId);
                this.requestsCache[threadId] = request;
            }
            else
            {
                // Right now this just resets the notifier.
                request.Reset();
            }

            request.RequestedLevel = level;
            this.requests.Add(request);

            return request;
        }
    }
}
