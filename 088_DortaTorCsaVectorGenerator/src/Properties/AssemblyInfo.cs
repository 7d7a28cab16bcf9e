using System.Runtime.CompilerServices;

// The vector generator view (144) saves and reloads the vectors through VectorGeneratorElement.CreateElement/LoadVectorGenerator.
[assembly: InternalsVisibleTo("DortaTor.Csa.VectorGenerator.UI")]
