using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    /// <summary>
    /// Cuts a sampled waveform to a whole number of periods found from its rising crossings of the
    /// mid level.
    /// </summary>
    public class ChopDataToBeCoherent
	{
		private readonly ISampleData sampleData;

		public ChopDataToBeCoherent(ISampleData sampleData)
		{
			sampleData.AssertNotNull("data");

			this.sampleData = sampleData;
		}

		public IEnumerable<double> GenerateChoppedData(int startPoint)
		{
			return GenerateChoppedData(startPoint, out var _);
		}

		public IEnumerable<double> GenerateChoppedData(int startPoint, out int length)
		{
			length = 0;
			var sampleValues = sampleData.YData.ToArray(sampleData.SampleCount);

			List<double> crossings = new List<double>();

			bool previousPoint = false;
			// Mid level is the integer mean of max and min; an empty sample makes Max throw.
			int midCodePoint = (int)(sampleValues.Max() + sampleValues.Min()) / 2;

			// Every sample after the first is tested as a crossing end.
			for (int i = 0; i < sampleValues.Length - 1; i++)
			{
				var currentStateIndex = i + 1;
				bool currentPoint = sampleValues[currentStateIndex] > midCodePoint;
				previousPoint = sampleValues[i] <= midCodePoint;

				// Rising edge: Iteration(n) state is high, Iteration(n - 1) state is low
				if (currentPoint && previousPoint)
				{
					crossings.Add(currentStateIndex);
				}
			}

			// With fewer than two rising crossings there is no period, so nothing is returned and
			// length stays 0.
			if (crossings.Count < 2)
			{
				return Enumerable.Empty<double>();
			}

			// At least two crossings are present here; the integer division also truncates, e.g.
			// crossings 10 and 115 give 105 not 52.5 when count is 3.
			double period = (crossings[crossings.Count - 1] - crossings[0]) / (crossings.Count - 1);

			double numCycles = Math.Floor(sampleValues.Length / period);

			// With 1000 samples and period 64, 15 cycles give length 960.
			length = (int)Math.Round(numCycles * period);

			// Take past the end just returns fewer values when startPoint plus length exceeds the
			// sample count.
			return sampleValues.Skip(startPoint).Take(length);
		}
	}
}
