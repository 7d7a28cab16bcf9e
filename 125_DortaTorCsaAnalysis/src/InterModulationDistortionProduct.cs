namespace DortaTor.Csa.Analysis
{
	/// <summary>
	/// One mixing product of two tones: its name (e.g. "+2F1-1F2"), its frequency and the formula
	/// that gives it from the f1 and f2 variables.
	/// </summary>
	public class InterModulationDistortionProduct
	{
		public InterModulationDistortionProduct(string name, double freqValue, string freqFormula)
		{
			Name = name;
			FreqValue = freqValue;
			FreqFormula = freqFormula;
		}

		public string Name { get; private set; }

		public double FreqValue { get; private set; }

		public string FreqFormula { get; private set; }
	}
}
