/*
 * Protocol handlers for GPIO transactions on HSDAC boards. The shared base exposes scriptable Port
 * and PortMask values and holds the controller's IEvalBoard in Handle only between OnLocked and
 * OnUnlocking. The direction handler performs no board operation and only validates that output is
 * requested. The write handler sends Data through GPIO_Set, and its validators restrict Data to 32
 * bits and reject toggling.
 */
using System;
using System.Linq.Expressions;
using System.Numerics;
using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using DortaTor.IXNEBEX.EvaluationBoards;

namespace DortaTor.Csa.Hardware.HsdacSupport.Protocol
{
	/// <summary>
	/// Base class that groups all common GPIO properties into a single base type
	/// </summary>
	public abstract class HsdacGpioBaseHandler : ProtocolHandler, IGpioBaseHandler
	{
		#region IGpioBaseHandler

		[TransactionProperties(ScriptOrder = 0, IsScriptable = true)]
		public int Port
		{
			get { return port; }
			set { port = value; }
		}

		[TransactionProperties(ScriptOrder = 1, IsScriptable = true, ScriptBase16 = true)]
		public BigInteger PortMask { get; set; }

		#endregion IGpioBaseHandler

		#region Localy

		protected IEvalBoard Handle { get; set; }

		#endregion

		#region ProtocolHandler

		protected override void OnLocked()
		{
			IEvalBoard target;
			// For an HsdacEvbController this succeeds for IEvalBoard, but it yields null once that
			// controller has detached, because its handle is then cleared.
			if (Controller.TryGetInterface(out target))
			{
				Handle = target;
			}
		}

		protected override void OnUnlocking()
		{
			Handle = null;
		}

		#endregion

		#region Constructors
		protected HsdacGpioBaseHandler() { }
		#endregion

		#region Fields

		private int port;

		#endregion
	}

	/// <summary>
	/// Handler for setting the Direction of the GPIO to write to.
	/// </summary>
	[ContextName(typeof(IGpioDirectionHandler))]
	public class HsdacGpioDirectionHandler : HsdacGpioBaseHandler, IGpioDirectionHandler
	{
		#region IGpioDirectionHandler
		[TransactionProperties(ScriptOrder = 2, IsScriptable = true)]
		public bool AsOutput { get; set; }

		#endregion IGpioDirectionHandler


		#region ProtocolHandler

		protected override void DoProtocolOperation()
		{

		}
		#endregion

		#region ConfigurationValidatorHelper
		protected override void CreateValidators()
		{
			this.ApplyValidator(() => AsOutput, item =>
			{
				bool target = item.GetValue<bool>();

				// Only AsOutput = true passes; false gives a NotSupported error.
				return target ? ValidationResult.Success : new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.NotSupported, "GPIOs can only be configured as outputs for this controller");
			});
		}
		#endregion

	}

	/// <summary>
	/// Handler to set the data that will be sent to the board.
	/// </summary>
	[ContextName(typeof(IGpioWriteHandler))]
	public class HsdacGpioWriteHandler : HsdacGpioBaseHandler, IGpioWriteHandler
	{


		#region IGpioWriteHandler

		[TransactionProperties(ScriptOrder = 2, IsScriptable = true, ScriptBase16 = true)]
		public BigInteger Data { get; set; }

		[TransactionProperties(ScriptOrder = 3, IsScriptable = true)]
		public bool Toggle { get; set; }

		#endregion IGpioWriteHandler

		#region ProtocolHandler

		protected override void DoProtocolOperation()
		{
			// The explicit BigInteger-to-int conversion throws OverflowException outside the Int32
			// range. That is the same range the Data validator accepts.
			Handle.GPIO_Set((int)Data);
		}
		#endregion

		protected override void CreateValidators()
		{
			this.ApplyValidator(() => Data, item =>
			{
				BigInteger data = item.GetValue<BigInteger>();
				// The bounds are signed, so negative values down to Int32.MinValue pass, while
				// 2147483648 and above are rejected.
				if (data > Int32.MaxValue || data < Int32.MinValue)
				{
					return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.NotSupported, "The data must be no greater than 32bits in size");
				}
				return ValidationResult.Success;
			});

			this.ApplyValidator(() => Toggle, item =>
			{
				// Any true Toggle is an error; false passes.
				return item.GetValue<bool>() ? new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.NotSupported, "GPIO Toggling is not Supported") : ValidationResult.Success;
			});
		}

	}
}
