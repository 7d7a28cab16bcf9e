/*
 * Tracks, per source id, how many captures have been accumulated and the id of the last one, so
 * callers can skip repeated data and report how many captures are still missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Analyzers
{
	internal class AccumulationManager
	{
		private class SourceInfo
		{
			public int AccumulatedCaptures { get; set; }
			public Guid PreviousDataId { get; set; }
		}

		private readonly Dictionary<int, SourceInfo> sourceInfoDict = new Dictionary<int, SourceInfo>();

		public int GetRemainingAccumulatedCaptures(int iterationsRequired)
		{
			// Uses the least accumulated source, or 0 when none are tracked; e.g. required 10 with
			// sources at 4 and 7 gives 6.
			int numAccumulated = sourceInfoDict.Select(kvp => kvp.Value.AccumulatedCaptures).DefaultIfEmpty(0).Min();

			int remaining = iterationsRequired - numAccumulated;

			if (remaining < 0)
			{
				// Number of captures to accumulate was lowered
				return 0;
			}
			else
			{
				return remaining;
			}
		}

		public bool GetShouldAddData(int sourceId, Guid dataId)
		{
			// True for an unseen source or a data id differing from the last one recorded.
			return
				!sourceInfoDict.TryGetValue(sourceId, out var metaInfo)
				|| dataId != metaInfo.PreviousDataId;
		}

		[Obsolete("Provide Max Captures")]
		public void NotifyDataAdded(int sourceId, Guid dataId) => NotifyDataAdded(sourceId, dataId, int.MaxValue);

		public void NotifyDataAdded(int sourceId, Guid dataId, int maxCaptures)
		{
			if (!sourceInfoDict.TryGetValue(sourceId, out var metaInfo))
			{
				metaInfo = sourceInfoDict[sourceId] = new SourceInfo();
			}

			metaInfo.PreviousDataId = dataId;
			// Capped at maxCaptures, so a full queue keeps reporting the maximum.
			metaInfo.AccumulatedCaptures = Math.Min(metaInfo.AccumulatedCaptures + 1, maxCaptures);
		}

		public int GetAccumulatedCaptures(int sourceId)
		{
			if (!sourceInfoDict.TryGetValue(sourceId, out var metaInfo))
			{
				return 0;
			}

			return metaInfo.AccumulatedCaptures;
		}

		public void Reset()
		{
			sourceInfoDict.Clear();
		}

		public void Reset(int sourceId)
		{
			sourceInfoDict.Remove(sourceId);
		}
	}
}
