namespace DortaTor.Csa.Validation
{
    public enum ValidationMessageType
    {
        None,
        Informational,
        Warning,
        Error,
        /// <summary>
        /// Obsolete is a kind of message of its own, apart from the severity levels.
        /// </summary>
        Obsolete,
        Info = Informational,
        Invalid = Error,
        Information = Informational,
        Reason,
        MissingKey,

        /// <summary>
        /// A message shown whatever level a view filters on: an error, which every filter shows.
        /// </summary>
        All = Error,
    }
}
