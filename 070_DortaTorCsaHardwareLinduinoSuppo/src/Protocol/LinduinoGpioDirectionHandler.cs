using System;
using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Protocol;
using System.Linq.Expressions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    [ContextName(typeof(IGpioDirectionHandler))]
    public class LinduinoGpioDirectionHandler : LinduinoGpioBaseHandler,
                                                IGpioDirectionHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinduinoGpioDirectionHandler" /> class.
        /// </summary>
        public LinduinoGpioDirectionHandler() { }

        /// <summary>
        /// Gets or sets a value indicating whether [as output].
        /// </summary>
        /// <value><c>true</c> if [as output]; otherwise, <c>false</c>.</value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public Boolean AsOutput { get; set; }

        /// <summary>
        /// This does nothing on the wire. The validator only accepts AsOutput set to true, so a
        /// request for input is rejected rather than silently ignored.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            // This will be handled at the GPIO control level. This setting is not changeable
        }

        protected override void CreateValidators()
        {
            // Only true passes. Setting AsOutput to false produces an error result.
            this.ApplyValidator<Boolean>(() => this.AsOutput,
                item => item.GetValue<Boolean>() == true ? ValidationResult.Success
                                                         : new ValidationResult(ValidationMessageType.Error,
                                                                                ValidationMessageCode.ValueInvalid,
                                                                                "GPIOs can only be configured as outputs for this controller"));
        }
    }
}
