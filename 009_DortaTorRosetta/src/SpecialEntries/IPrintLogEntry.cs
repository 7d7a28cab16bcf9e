namespace DortaTor.Rosetta.SpecialEntries
{

    /// <summary>
    /// Text that the generated code prints when it runs.
    /// </summary>
    public interface IPrintLogEntry : ICommentLogEntry
    {
    }

    /// <summary>
    /// Text that the generated code shows before it waits for the user.
    /// </summary>
    public interface IAwaitInputLogEntry : ICommentLogEntry
    {
    }

}
