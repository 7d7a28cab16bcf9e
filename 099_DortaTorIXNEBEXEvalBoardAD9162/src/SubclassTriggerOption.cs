using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    /// <summary>
    /// Helper class used to subclass trigger option.
    /// </summary>
    internal class SubclassTriggerOption
    {
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        public SubclassMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the trig mode.
        /// </summary>
        /// <value>
        /// The trig mode.
        /// </value>
        public TriggerInMode TrigMode { get; set; }

        /// <summary>
        /// Gets or sets the trig polarity.
        /// </summary>
        /// <value>
        /// The trig polarity.
        /// </value>
        public TriggerInPolarity TrigPolarity { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The description text is returned so that a list or combo box showing these options
            // displays it. If Description is unset, this returns null.
            return Description;
        }
    }
}
