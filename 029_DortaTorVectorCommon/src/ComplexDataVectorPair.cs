using DortaTor.Csa;

namespace DortaTor.Vector.Common
{
	/// <summary>
	/// Represents a pair of complex and/or real data vectors
	/// </summary>
	public class ComplexDataVectorPair
	{
		/// <summary>
		/// The complex data vector pair
		/// </summary>
		/// <param name="inPhase">The inphase.</param>
		/// <param name="quadrature">The quadrature.</param>
		public ComplexDataVectorPair(IDataVector inPhase, IDataVector quadrature)
		{
			// Both halves are required; IsComplex tells consumers that Quadrature holds real data.
			inPhase.AssertNotNull(nameof(inPhase));
			quadrature.AssertNotNull(nameof(quadrature));

			IsComplex = true;
			InPhase = inPhase;
			Quadrature = quadrature;
		}

		/// <summary>
		/// The real data vector pair
		/// </summary>
		/// <param name="inPhase">The inphase.</param>
		public ComplexDataVectorPair(IDataVector inPhase)
		{
			inPhase.AssertNotNull(nameof(inPhase));
			IsComplex = false;
			InPhase = inPhase;
			// Quadrature is never null: a real pair gets the shared NullVector, whose Data is
			// empty, so callers can read it without a null check.
			Quadrature = EmptyVector;
		}

		/// <summary>
		/// One instance serves every real pair; its setters ignore values, so no pair can change it
		/// for another.
		/// </summary>
		private static readonly IDataVector EmptyVector = new NullVector();
		/// <summary>
		/// Gets a value indicating whether the data is complex
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is complex; otherwise, <c>false</c>.
		/// </value>
		public bool IsComplex { get; }
		/// <summary>
		/// Gets the in phase.
		/// </summary>
		/// <value>
		/// The in phase.
		/// </value>
		public IDataVector InPhase { get; }
		/// <summary>
		/// Gets the quadrature.
		/// </summary>
		/// <value>
		/// The quadrature.
		/// </value>
		public IDataVector Quadrature { get; }
	}
}
