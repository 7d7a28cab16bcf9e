/*
 * Base for transactions that act on a single GPIO pin. A caller sets the context object plus the
 * scriptable port and pin names, and subclasses then resolve the port and the pin's bool data and
 * direction parameters by name on each access. Nothing is cached, so every call to Port, PinData
 * or PinDirection repeats the lookup against the current Context, PortName and PinName. Each of
 * those three settable properties is read and written under the base class LockObject, one access
 * at a time.
 */
using System.Linq;

using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    public abstract class BaseGpioTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Object node the port is looked up on; it only yields a port when it implements
        /// IGpioPortProvider.
        /// </summary>
        private IObjectNode context;
        private string portName;
        private string pinName;

        protected BaseGpioTransaction()
            : base(true)
        {
        }

        public IObjectNode Context
        {
            get
            {
                lock (this.LockObject)
                {
                    return this.context;
                }
            }

            set
            {
                lock (this.LockObject)
                {
                    this.context = value;
                }
            }
        }

        /// <summary>
        /// ScriptOrder 0 and 1 put the port name before the pin name in scripted argument lists.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The name of the GPIO port")]
        public string PortName
        {
            get
            {
                lock (this.LockObject)
                {
                    return this.portName;
                }
            }

            set
            {
                lock (this.LockObject)
                {
                    this.portName = value;
                }
            }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The name of the Pin to control")]
        public string PinName
        {
            get
            {
                lock (this.LockObject)
                {
                    return this.pinName;
                }
            }

            set
            {
                lock (this.LockObject)
                {
                    this.pinName = value;
                }
            }
        }

        /// <summary>
        /// The result is null when Context is not an IGpioPortProvider or when no port's Name
        /// equals PortName exactly (case-sensitive ==); the first match in Ports order is used.
        /// </summary>
        protected IGpioPort Port
        {
            get
            {
                IGpioPort port = null;
                if (this.Context is IGpioPortProvider provider)
                {
                    port = provider.Ports.FirstOrDefault(p => p.Name == this.PortName);
                }

                return port;
            }
        }

        protected IVirtualParameter<bool> PinData
        {
            get
            {
                // Matches by prefix not followed by a digit, so PinName "P1" does not match "P10";
                // the first parameter in PortParameters order wins. A parameter that is not a bool
                // one yields null rather than throwing.
                return this.Port.PortParameters.FirstOrDefault(p => this.MatchesPin(p.Name) && !p.Name.Contains("Direction")) as IVirtualParameter<bool>;
            }
        }

        /// <summary>
        /// Uses the same pin prefix rule as PinData but keeps only names containing "Direction", so
        /// the data and direction lookups never return the same parameter.
        /// </summary>
        protected IVirtualParameter<bool> PinDirection
        {
            get
            {
                return this.Port.PortParameters.FirstOrDefault(p => this.MatchesPin(p.Name) && p.Name.Contains("Direction")) as IVirtualParameter<bool>;
            }
        }

        /// <summary>
        /// A name matches when it starts with PinName and the next character, if any, is not a
        /// digit. With pin "P1", the names "P1" and "P1_Direction" match, but "P10" fails because
        /// '0' follows the prefix.
        /// </summary>
        private bool MatchesPin(string name)
        {
            string pin = this.PinName;
            return name.StartsWith(pin) && (name.Length == pin.Length || !char.IsDigit(name[pin.Length]));
        }
    }
}
