using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation;
using System;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Chips.Standard;
using System.Linq;

namespace Board.AD9172.Sequences
{
	/// <summary>
	/// Sequences register writes that apply the board's transmit enable settings to the AD917x devices.
	/// </summary>
	[ContextName("AD9172-GPIO-Write")]
	public sealed class AD9172_GPIOWriteSequence : DeviceSequenceTransaction
	{
		private const int DDSM_MSK = 0b10;

		protected override void DoInvoke()
		{
			if (Context is AD9172Board adBrd)
			{
				StandardMemoryChip spiChip = adBrd.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => chip.Info.ComponentId.Contains("AD917"));

				if (!(spiChip is null))
				{
					IPagedDeviceParameter<bool> spiTxEnParameter = spiChip.Parameters["SPI_TXEN"] as IPagedDeviceParameter<bool>;
					// Each flag is true only when the board setting is exactly 1; any other value
					// writes false.
					spiTxEnParameter.Wrappers[0].Data = adBrd.txEnable0 == 1 ? true : false;
					spiTxEnParameter.Wrappers[1].Data = adBrd.txEnable1 == 1 ? true : false;

					// Register 0x0008 selects which device the next 0x0596 write reaches, so each
					// select must come right before its power-down write.
					spiChip.WriteAddress(0x0008, 0x40);
					// With the setting at 0 this writes 0x04, and with it at 1 it writes 0x04 +
					// 0x08 = 0x0C.
					spiChip.WriteAddress(0x0596, (ulong)(0x04 + 0x08 * adBrd.txEnable0)); // Set power-down regs on A0 (note cross-switched SPI)
					spiChip.WriteAddress(0x0008, 0x80);
					spiChip.WriteAddress(0x0596, (ulong)(0x04 + 0x08 * adBrd.txEnable1)); // Set power down regs on A1 (note cross-switched SPI)
				}
			}
			else
			{
				throw new InvalidOperationException("Context for AD917x GPIO sequence is not the correct type.");
			}
		}

	}
}
