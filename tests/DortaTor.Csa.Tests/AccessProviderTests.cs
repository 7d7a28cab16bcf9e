/*
 * Checks that a WriteRead request from another thread times out while this thread holds Write on
 * an AccessProvider created with AccessLevel.Read.
 */
using System;
using System.Threading.Tasks;
using DortaTor.Csa.ThreadSafe;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class AccessProviderTests
    {
        [Fact]
        public void WriteReadWaitsWhileAnotherThreadHoldsWrite()
        {
            var provider = new AccessProvider(AccessLevel.Read);

            using (provider.GetAccess(AccessLevel.Write))
            {
                var other = Task.Run(() => provider.GetAccess(AccessLevel.WriteRead, 200).Dispose());

                // GetResult rethrows the task's own exception rather than an AggregateException,
                // so Throws sees the TimeoutException.
                Assert.Throws<TimeoutException>(() => other.GetAwaiter().GetResult());
            }
        }
    }
}
