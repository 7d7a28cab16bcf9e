namespace DortaTor.Csa.Analysis
{
	// Two members that this assembly uses from the core library DortaTor.Csa (182), which does not
	// hold them yet: Constants.Mega (beside Constants.PI) and MathFunctions.DBSq as an extension
	// method. They stand here, internal, until 182 has them; then this file goes.

	internal static class Constants
	{
		public const double Mega = 1.0E6;
	}

	internal static class DoubleExtensions
	{
		public static double DBSq(this double magnitudeSquared)
		{
			return Numerics.MathFunctions.DBSq(magnitudeSquared);
		}
	}
}
