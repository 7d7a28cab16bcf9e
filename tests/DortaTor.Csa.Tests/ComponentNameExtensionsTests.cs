/*
 * Checks that ComponentName drops the Transaction suffix from a ContextTransaction type's name
 * and, for a generic, the backtick arity the CLR appends, so ListTransaction`1 becomes List.
 */
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class ComponentNameExtensionsTests
    {
        /// <summary>
        /// This minimal transaction accepts every context and does nothing when invoked.
        /// </summary>
        public class IdleTransaction : ContextTransaction
        {
            public override IObjectNode Context { get; set; }

            public override bool ValidateContext(IObjectNode target) => true;

            protected override void DoInvoke()
            {
            }
        }

        public class ListTransaction<T> : IdleTransaction
        {
        }

        [Fact]
        public void AContextTransactionKeepsItsFirstLetterAndLosesTheArityOfAGeneric()
        {
            Assert.Equal("Idle", typeof(IdleTransaction).ComponentName());
            Assert.Equal("List", typeof(ListTransaction<int>).ComponentName());
        }
    }
}
