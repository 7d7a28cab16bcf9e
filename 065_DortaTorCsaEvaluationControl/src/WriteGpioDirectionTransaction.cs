/*
 * Sets a GPIO pin's direction in software through PinDirection, then runs the owning device's
 * WriteGpios sequence to push it to hardware. Both steps run under read-write access on the pin
 * direction. This only works when Context is a device that defines that sequence.
 */
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
	[Transaction(
		IsScriptable = true,
		ScriptedName = "WriteGpioDirection",
		UpdatesHardware = true,
		UpdatesDevice = true,
		HelpText = "Set the direction specified GPIO pin in the ACE software and hardware. [PortName][PinName][Data].")]
	public class WriteGpioDirectionTransaction : BaseGpioTransaction
	{
		[TransactionProperties(IsScriptable = true, ScriptOrder = 2,
			HelpText = "Data to set the pin as an input (False) or output (True)")]
		public bool Data
		{
			get { lock (LockObject) return this.data; }
			set { lock (LockObject) this.data = value; }
		}
		private bool data;
		protected override void DoInvoke()
		{
			// Access is taken on the direction object itself, not on the whole port.
			using (this.PinDirection.AccessControl.GetAccess(ThreadSafe.AccessLevel.ReadWrite))
			{
				this.PinDirection.Data = Data;
				// The software direction has already been changed by this point, so the exception
				// below leaves it set even though hardware was not updated.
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
