using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using DortaTor.Csa;

namespace DortaTor.Vector.Common
{
	/// <summary>
	/// Base class for an IVectorGenerator UserControl. This IVectorGenerator UI will be added
	/// to the panel on the DataFileLoader UserControl
	/// </summary>
	public class VectorGeneratorControl : UserControl, IDataVectorProvider
	{
		#region IDataVectorProvider Members
		/// <summary>
		/// Occurs when the vectors combination changes.
		/// </summary>
		public event EventHandler VectorsChanged;
		#endregion

		/// <summary>
		/// Gets the vectors.
		/// </summary>
		/// <value>
		/// The vectors.
		/// </value>
		public virtual IDataVector[] Vectors { get; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="VectorGeneratorControl"/> is selected.
		/// </summary>
		/// <value>
		///   <c>true</c> if selected; otherwise, <c>false</c>.
		/// </value>
		public virtual bool Selected { get; set; }

		/// <summary>
		/// Gets or sets the index of the display.
		/// </summary>
		/// <value>
		/// The index of the display.
		/// </value>
		public virtual int DisplayIndex { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [show resolution control].
		/// </summary>
		/// <value>
		/// <c>true</c> if [show resolution control]; otherwise, <c>false</c>.
		/// </value>
		public virtual bool ShowResolutionControl
		{
			// The base ignores the setter and always reports false; a subclass must override both
			// to support the option.
			get => false;
			set { }
		}

		IEnumerable<IDataVector> IDataVectorProvider.Vectors => Vectors;

		/// <summary>
		/// Lazy: the pairing reruns against the current Vectors each time the sequence is
		/// enumerated.
		/// </summary>
		IEnumerable<ComplexDataVectorPair> IDataVectorProvider.ComplexVectors => GetComplexDataVectorPairs();

		/// <summary>
		/// Loads the XML config.
		/// </summary>
		/// <param name="xml">The XML.</param>
		public virtual void LoadXMLConfig(XmlReader xml)
		{
		}

		/// <summary>
		/// Saves the XML config.
		/// </summary>
		/// <param name="xml">The XML.</param>
		public virtual void SaveXMLConfig(XmlWriter xml)
		{
		}

		private IEnumerable<ComplexDataVectorPair> GetComplexDataVectorPairs()
		{
			IDataVector lastInPhaseVector = null;

			//Attempt to match up In Phase and Quadrature vectors based on the vector's SubIndex
			foreach (var vector in Vectors)
			{
				if (vector.SubIndex.EqualsOrdinal("I", true))
				{
					//This vector is an InPhase, but no quadrature has been found
					if (lastInPhaseVector != null)
					{
						yield return new ComplexDataVectorPair(lastInPhaseVector);
					}

					//We haven't found the qudrature that goes with this yet, flag for next iteration
					lastInPhaseVector = vector;
				}
				else if (vector.SubIndex.EqualsOrdinal("Q", true))
				{
					yield return new ComplexDataVectorPair(lastInPhaseVector, vector);
					//Make sure next iteration knows we dont have a waiting inphase
					lastInPhaseVector = null;
				}
				else
				{
					//A waiting InPhase without a quadrature stays a real vector
					if (lastInPhaseVector != null)
					{
						yield return new ComplexDataVectorPair(lastInPhaseVector);
					}
					yield return new ComplexDataVectorPair(vector);
					//Make sure next iteration knows we dont have a waiting inphase
					lastInPhaseVector = null;
				}
			}
			//Account for the last InPhase vector without a quadrature
			if(lastInPhaseVector != null)
			{
				yield return new ComplexDataVectorPair(lastInPhaseVector);
			}
		}
	}
}
