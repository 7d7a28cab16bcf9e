// Written for the build: the DortaTor.CodeGeneration indenters that the writers take their indentation from.
namespace DortaTor.CodeGeneration.Strings
{
    /// <summary>
    /// Gives the leading whitespace for a number of indentation levels.
    /// </summary>
    public interface IIndenter
    {
        string Indent(int indents);
    }

    /// <summary>
    /// Four spaces per level.
    /// </summary>
    public class FourSpaceIndenter : IIndenter
    {
        public string Indent(int indents) => new string(' ', 4 * System.Math.Max(0, indents));
    }

    /// <summary>
    /// One tab per level.
    /// </summary>
    public class TabIndenter : IIndenter
    {
        public string Indent(int indents) => new string('\t', System.Math.Max(0, indents));
    }
}
