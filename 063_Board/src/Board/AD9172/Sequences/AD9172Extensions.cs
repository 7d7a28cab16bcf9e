using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;
using System.Numerics;

namespace Board.AD9172.Sequences
{
	/// <summary>
	/// AD9172 specific only. Defines easier to use methods for writing and reading memory chip addresses
	/// </summary>
	internal static class AD9172Extensions
	{
		/// <summary>
		/// Each kind of transaction is created once and reused by every call, so the methods below
		/// overwrite its fields before each run and are not meant for concurrent callers.
		/// </summary>
		static AD9172Extensions()
		{
			writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
			reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
			updateReader = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
			mapReader = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
		}

		/// <summary>
		/// Writes to a register on AD9172<br />
		/// <inheritdoc />
		/// </summary>
		public static void WriteAddress(this StandardMemoryChip chip, ushort address, ulong data)
		{
			// Context, address and data are all set on every call because the shared writer keeps
			// the values from the previous write.
			writer.Context = chip;
			writer.Address = address;
			writer.Data = data;

			// Execute the transaction.
			TransactionManager.ExecuteTransaction(writer);

			// Any exception that happens in the CallbackFunction will be stored in the transaction's exception.
			// This method will throw any stored exception.
			writer.TryThrow();
		}

		/// <summary>
		/// Reads to a register on AD9172<br />
		/// <inheritdoc />
		/// </summary>
		public static ushort ReadAddress(this StandardMemoryChip chip, ushort address)
		{
			reader.Context = chip;
			reader.Address = address;

			// Execute the transaction.
			TransactionManager.ExecuteTransaction(reader);

			// Any exception that happens in the CallbackFunction will be stored in the transaction's exception.
			// This method will throw any stored exception.
			reader.TryThrow();

			// The raw result is cut to 16 bits, so any higher bits the transaction returns are
			// dropped.
			return (ushort)reader.Result;
		}

		/// <summary>
		/// Reads from a register on AD9172<br />
		/// <inheritdoc />
		/// </summary>
		public static void Update(this StandardMemoryChip chip, ushort address)
		{
			// This goes through the register model rather than a raw read, so the chip's stored
			// register value is refreshed instead of a number being returned.
			updateReader.Context = chip;
			updateReader.Address = address;

			// Execute the transaction.
			TransactionManager.ExecuteTransaction(updateReader);

			// Any exception that happens in the CallbackFunction will be stored in the transaction's exception.
			// This method will throw any stored exception.
			updateReader.TryThrow();
		}

		/// <summary>
		/// Reads all registers on AD9172.<br />
		/// <inheritdoc />
		/// </summary>
		public static void ReadAllRegisters(this StandardMemoryChip chip)
		{
			mapReader.Context = chip;
			// Map "All", page group "All" and page index -1 are passed together to ask for the
			// whole register map instead of one page.
			mapReader.MapName = "All";
			mapReader.PageGroupName = "All";
			mapReader.PageIndex = -1;
			TransactionManager.ExecuteTransaction(mapReader);
			mapReader.TryThrow();
		}

		private static bool initDone;
		private static RawWriteRegisterTransaction writer;
		private static RawReadRegisterTransaction reader;
		private static ReadRegisterTransaction updateReader;
		private static ReadRegisterMapTransaction mapReader;
	}
}
