namespace DortaTor.Csa.Evaluation.Interfaces
{
    /// <summary>
    /// Marks an object that plug-in support code may build up after creation (parameters, bindings).
    /// </summary>
    internal interface IBuildableObject
    {
    }
}
