using System;

namespace DortaTor.Csa.Transactions
{
    /// <summary>
    /// Specifies extra details about a <see cref="Transaction"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class TransactionAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets whether the transaction is scriptable and if it can be
        /// used by itself.
        /// </summary>
        /// <remarks>False by default.</remarks>
        public bool IsScriptable { get; set; }

        /// <summary>
        /// Gets or sets the user-displayed name.
        /// </summary>
        public String ScriptedName { get; set; }

        /// <summary>
        /// Gets or sets whether executing the transaction will result in changing the hardware on the evaluation board or actual instrument.
        /// </summary>
        public bool UpdatesHardware { get; set; }

        /// <summary>
        /// Gets or sets whether executing the transaction will result in changing the device which the transaction is written for.
        /// </summary>
        public bool UpdatesDevice { get; set; }

        /// <summary>
        /// Gets or sets whether executing the transaction will change the state of the software in any way.
        /// </summary>
        public bool UpdatesSoftware { get; set; }

        /// <summary>
        /// Gets or sets help text for the transaction.
        /// </summary>
        public String HelpText { get; set; }
    }
}
