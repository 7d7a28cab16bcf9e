namespace DortaTor.Csa.Remoting
{
    using DortaTor.Csa.Remoting.Loader;

    /// <summary>
    /// Provides a simple implementation of IResponse item that returns a high-level message response to the caller.
    /// </summary>
    public class SingleValueResultItem : IResponseItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleValueResultItem"/> class.
        /// </summary>
        /// <param name="value">Value for the result of the remoting message.</param>
        public SingleValueResultItem(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets the value of the result as a string.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Gets a text version of this data, useful when printing response output to a terminal.
        /// </summary>
        /// <returns>A human-readable string.</returns>
        public string ToText()
        {
            return this.Value;
        }

        /// <inheritdoc />
        public void JoinResponse(RemotingResponse response)
        {
            response.Result = new SingleValueResultResponse
            {
                Value = this.Value
            };
        }
    }
}
