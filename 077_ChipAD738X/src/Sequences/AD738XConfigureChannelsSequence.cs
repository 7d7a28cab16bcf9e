/*
 * Prepares a capture by choosing, from the connected board name and the RES, SEQ and CH
 * parameters, the sample resolution, bytes per sample and ordered channel sequence, then running
 * the ApplySettings sequence. The class carries the ConfigureChannels context name, and the
 * capture controller runs the ConfigureChannels sequence at the start of DoApplyCaptureSettings.
 * That method then counts ChannelSequence entries to size the read as sample count × entries ×
 * bytes per sample, and uses Resolution for the display scale. It also sets BytesPerSample again
 * afterwards, so null-channel slots count toward the frame size.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.ThreadSafe;


namespace Chip.AD738X.Sequences
{
	/// <summary>
	/// Prepare internal steps needed to configure channels for data capture.
	/// </summary>
	[ContextName("ConfigureChannels")]
	public class AD738XConfigureChannelsSequence : DeviceSequenceTransaction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AD738XConfigureChannelsSequence"/> class.
		/// </summary>
		public AD738XConfigureChannelsSequence()
			: base(true)
		{
		}

		/// <summary>
		/// Runs internal steps which configure channels for data capture. 
		/// </summary>
		/// <exception cref="InvalidOperationException">No channel was configured for data capture.
		/// or
		/// Could not resolve the ApplySettings Sequence!</exception>
		protected override void DoInvoke()
		{
			// Both casts use the same Context, so it must be an AD738XChip that is also a
			// memory-map device; the assertions below stop on a null from either cast.
			AD738XChip captureDevice = Context as AD738XChip;
			IMemoryMapDevice memoryMapDevice = Context as IMemoryMapDevice;

			ExceptionHelpers.AssertParameterNotNull(captureDevice, nameof(captureDevice));
			ExceptionHelpers.AssertParameterNotNull(memoryMapDevice, nameof(memoryMapDevice));

			// First throws if there is no null channel or any of channel ids 0 to 3 is missing.
			// ADC 0 uses ids 0 and 2 and ADC 1 uses ids 1 and 3, so the ids are interleaved across
			// the two ADCs.
			DeviceDataSource nullChannel = captureDevice.Channels.OfType<NullDeviceDataSource>().First();
			DeviceDataSource adc0Chan0 = captureDevice.Channels.First(ch => ch.ChannelId == 0);
			DeviceDataSource adc0Chan1 = captureDevice.Channels.First(ch => ch.ChannelId == 2);
			DeviceDataSource adc1Chan0 = captureDevice.Channels.First(ch => ch.ChannelId == 1);
			DeviceDataSource adc1Chan1 = captureDevice.Channels.First(ch => ch.ChannelId == 3);

			// The parameter copies and capture settings are written while read-write access to the
			// memory map is held, requested with a 1000 timeout.
			using (memoryMapDevice.MemoryMap.AccessControl.GetAccess(AccessLevel.ReadWrite, 1000))
			{
				captureDevice.SDO_mode.Data = ((IDeviceParameter<int>)captureDevice.Parameters["SDO"]).Data;
				// Any nonzero RES value turns RES_Boost on, and every case of the switch below
				// branches on it.
				captureDevice.RES_Boost.Data = ((IDeviceParameter<int>)captureDevice.Parameters["RES"]).Data != 0;

				//Based on board attached and features, set sample size, bytes per sample, and channel sequence.
				switch (captureDevice.connectedBoard)
				{
					// Here boost changes only the resolution, 14 to 16 bits; the frame stays 4
					// slots × 2 bytes = 8 bytes per sample.
					case "AD7381":
						if (captureDevice.RES_Boost.Data == true)
						{
							captureDevice.GlobalCaptureSettings.Resolution = 16;
						}
						else
						{
							captureDevice.GlobalCaptureSettings.Resolution = 14;
						}
						captureDevice.GlobalCaptureSettings.BytesPerSample = 2;
						captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[4] { adc0Chan0, nullChannel, adc1Chan0, nullChannel };
						break;
					// Boost raises the resolution from 12 to 14 bits with the same 8-byte frame of
					// four 2-byte slots.
					case "AD7388":
						if (captureDevice.RES_Boost.Data == true)
						{
							captureDevice.GlobalCaptureSettings.Resolution = 14;
						}
						else
						{
							captureDevice.GlobalCaptureSettings.Resolution = 12;
						}
						captureDevice.GlobalCaptureSettings.BytesPerSample = 2;
						captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[4] { adc0Chan0, nullChannel, adc1Chan0, nullChannel };
						break;
					// For these four-channel boards the frame is 16 bytes either way: boosted, 4
					// slots × 4 bytes at 18 bits; otherwise 8 slots × 2 bytes at 16 bits, each
					// real channel followed by a null slot.
					case "AD7380-4":
					case "ADAQ4380-4":
					case "ADAQ4381-4":
					case "ADAQ4370-4":
					case "AD7381-4":
					case "AD7383-4":
					case "AD7386-4":
						if (captureDevice.RES_Boost.Data == true)
						{
							captureDevice.GlobalCaptureSettings.Resolution = 18;
							captureDevice.GlobalCaptureSettings.BytesPerSample = 4;
							captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[4] { adc0Chan0, adc1Chan0, adc0Chan1, adc1Chan1 };
						}
						else
						{
							captureDevice.GlobalCaptureSettings.Resolution = 16;
							captureDevice.GlobalCaptureSettings.BytesPerSample = 2;
							captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[8] { adc0Chan0, nullChannel, adc1Chan0, nullChannel, adc0Chan1, nullChannel, adc1Chan1, nullChannel };
						}
						break;
					// Remaining boards capture one channel per ADC: boosted, 2 slots × 4 bytes = 8
					// bytes; otherwise 4 slots × 2 bytes = 8 bytes.
					default:
						if (captureDevice.RES_Boost.Data == true)
						{
							captureDevice.GlobalCaptureSettings.Resolution = 18;
							captureDevice.GlobalCaptureSettings.BytesPerSample = 4;
							captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[2] { adc0Chan0, adc1Chan0 };
							if (captureDevice.connectedBoard == "AD7386" || captureDevice.connectedBoard == "AD7388")
							{
								// SEQ is tested before CH, so CH only chooses the second channels
								// when SEQ is not 1. SEQ = 1 lists both channels of each ADC,
								// doubling the frame to 16 bytes.
								if ((int)captureDevice.Parameters["SEQ"].Data == 1)
								{
									captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[4] { adc0Chan0, adc1Chan0, adc0Chan1, adc1Chan1 };
								}
								else if ((int)captureDevice.Parameters["CH"].Data == 1)
								{
									captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[2] { adc0Chan1, adc1Chan1 };
								}
							}
						}
						else
						{
							captureDevice.GlobalCaptureSettings.Resolution = 16;
							captureDevice.GlobalCaptureSettings.BytesPerSample = 2;
							captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[4] { adc0Chan0, nullChannel, adc1Chan0, nullChannel };
							if (captureDevice.connectedBoard == "AD7386" || captureDevice.connectedBoard == "AD7388")
							{
								if ((int)captureDevice.Parameters["SEQ"].Data == 1)
								{
									captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[8] { adc0Chan0, nullChannel, adc1Chan0, nullChannel, adc0Chan1, nullChannel, adc1Chan1, nullChannel };
								}
								else if ((int)captureDevice.Parameters["CH"].Data == 1)
								{
									// With CH set, only the second channel of each ADC is captured,
									// each followed by a null slot.
									captureDevice.ChannelConfiguration.ChannelSequence = new DeviceDataSource[4] { adc0Chan1, nullChannel, adc1Chan1, nullChannel };
								}
							}
						}
						break;
				};
			}
			// This check stops the run before ApplySettings if the chosen sequence has no entries.
			if (!captureDevice.ChannelConfiguration.ChannelSequence.Any())
			{
				throw new InvalidOperationException("No channels were set in the sequence to capture!");
			}

			if (!captureDevice.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out DeviceSequenceTransaction settingsSeq))
			{
				throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve the ApplySettings Sequence!");
			}

			// ApplySettings runs after the resolution and channel sequence above are set. TryThrow
			// follows, as the capture controller also does after running this sequence.
			TransactionManager.ExecuteTransaction(settingsSeq);
			settingsSeq.TryThrow();
		}
	}
}
