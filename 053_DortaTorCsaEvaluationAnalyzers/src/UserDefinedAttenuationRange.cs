namespace DortaTor.Csa.Evaluation.Analyzers
{
    /// <summary>
    /// Attenuation frequency ranges defined by the user.
    /// </summary>
    public class UserDefinedAttenuationRange
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserDefinedAttenuationRange"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="lowerBound">The lower bound.</param>
        /// <param name="upperBound">The upper bound.</param>
        /// <param name="attenuation">The attenuation.</param>
        /// <param name="channelFilter">The wildcards.</param>
        public UserDefinedAttenuationRange(string name, double lowerBound, double upperBound, double attenuation, string channelFilter)
        {
            Name = name;
            LowerBound = lowerBound;
            UpperBound = upperBound;
            Attenuation = attenuation;
            ChannelFilter = channelFilter;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the lower bound.
        /// </summary>
        public double LowerBound { get; }

        /// <summary>
        /// Gets the upper bound.
        /// </summary>
        public double UpperBound { get; }

        /// <summary>
        /// Gets the attenuation.
        /// </summary>
        public double Attenuation { get; }

        /// <summary>
        /// Gets the wildcards.
        /// </summary>
        public string ChannelFilter { get; set; }
    }
}
