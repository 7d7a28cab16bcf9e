/*
 * Sets a GPIO pin's output level in software through PinData, then runs the owning device's
 * WriteGpios sequence to write it to hardware. The whole port is held under read-write access
 * while this happens.
 */
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
	[Transaction(
		IsScriptable = true,
		ScriptedName = "WriteGpio",
		UpdatesHardware = true,
		UpdatesDevice = true,
		HelpText = "Set the specified GPIO pin in the ACE software and hardware. [PortName][PinName][Data].")]
	public class WriteGpioTransaction : BaseGpioTransaction
	{
		[TransactionProperties(IsScriptable = true, ScriptOrder = 2,
			HelpText = "Data to set the pin high or low.")]
		public bool Data
		{
			get { lock (LockObject) return this.data; }
			set { lock (LockObject) this.data = value; }
		}
		private bool data;
		protected override void DoInvoke()
		{
			// Unlike the direction write, access here is taken on the entire port rather than on
			// the single pin.
			using (this.Port.AccessControl.GetAccess(ThreadSafe.AccessLevel.ReadWrite))
			{
				this.PinData.Data = Data;
				// PinData is assigned before the device check, so a missing device or sequence
				// throws with the software level already updated.
				if (this.Context is Csa.Evaluation.Devices.Interfaces.IDevice device && device.Sequences.TryGetSequence(
					Csa.Evaluation.Devices.Sequences.DeviceSequenceId.WriteGpios, out Csa.Evaluation.Devices.Sequences.DeviceSequenceTransaction tran)
					)
				{
					TransactionManager.ExecuteTransaction(tran);
					tran.TryThrow();
				}
				else
				{
					throw new Csa.Exceptions.Exception<ResolveExceptionArgs>(
						new ResolveExceptionArgs(), "Could not resolve the write all gpios sequence!");
				}
			}
		}
	}
}
