using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Chips
{
	/// <summary>
	/// Converter that converts parameter values
	/// from one GPIO port to another. Accounts for port direction.
	/// </summary>
	/// <seealso cref="DortaTor.Csa.Evaluation.Devices.Parameters.DeviceParameterConverter" />
	/// <created>2017-11-16</created>
	/// <changed>2017-11-16</changed>
	public class GpioDirectionConverter : DeviceParameterConverter
	{
		private bool sourceIsRoot;
		private bool targetIsRoot;

		/// <summary>
		/// Initializes a new instance of the <see cref="GpioDirectionConverter"/> class.
		/// </summary>
		/// <param name="sourceIsPassthrough">if set to <c>true</c> [source is passthrough].</param>
		/// <param name="targetIsPassthrough">if set to <c>true</c> [target is passthrough].</param>
		/// <created>2017-11-16</created>
		/// <changed>2017-11-16</changed>
		public GpioDirectionConverter(bool sourceIsPassthrough, bool targetIsPassthrough)
		{
			// Passthrough ports relay direction unchanged; only a root port sees the inverted
			// meaning.
			this.sourceIsRoot = !sourceIsPassthrough;
			this.targetIsRoot = !targetIsPassthrough;
		}

		/// <summary>
		/// Converts values pushed from source to target.
		/// </summary>
		/// <param name="sourceProvider">The source provider.</param>
		/// <param name="targetConsumer">The target consumer.</param>
		/// <created>2017-11-16</created>
		/// <changed>2017-11-16</changed>
		protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
		{
			// The same direction bit means the opposite at each end of a link: an output on one
			// side drives an input on the other.
			var value = sourceProvider.GetFirst<bool>(); // true if setting up a output
			// For example, a source output (true) reaching a root target becomes false, an input.
			if (targetIsRoot)
			{
				//value is the direction, lets invert for output.
				targetConsumer.SetFirst<bool>(!value);
				return;
			}
			targetConsumer.SetFirst<bool>(value);
		}

		/// <summary>
		/// Converts values pushed from target to source
		/// </summary>
		/// <param name="targetProvider">The target provider.</param>
		/// <param name="sourceConsumer">The source consumer.</param>
		/// <created>2017-11-16</created>
		/// <changed>2017-11-16</changed>
		protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
		{
			var direction = targetProvider.GetFirst<bool>(); //true for if TARGET is an OUTPUT
			// This mirrors ConvertTo, so a round trip through two root ends restores the original
			// value.
			if (sourceIsRoot)
			{
				//output from port B is an INPUT for port A, so we invert from B->A
				sourceConsumer.SetFirst<bool>(!direction);
				return;
			}
			sourceConsumer.SetFirst<bool>(direction);
		}
	}
}
