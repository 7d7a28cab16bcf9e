/*
 * Declares a scriptable transaction with a string Label at script position 0 and an int Address at
 * position 1. It then checks that positional output keeps a slot for the unset Label.
 */
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Tests
{
    [Transaction(IsScriptable = true)]
    public class LabelledTransaction : Transaction
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string Label { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int Address { get; set; }

        protected override void DoInvoke()
        {
        }
    }

    public class TransactionPropertyParserTests
    {
        [Fact]
        public void PositionalOutputKeepsTheSlotOfAnEmptyFirstValue()
        {
            var transaction = new LabelledTransaction { Address = 31 };

            // Label is null, so the output starts with an empty slot and a comma, which keeps 31
            // in the second position.
            Assert.Equal(", 31", new TransactionPropertyParser().GetScriptableProperties(transaction, Transaction.ScriptOutputFormat.PositionalProperties));
        }
    }
}
