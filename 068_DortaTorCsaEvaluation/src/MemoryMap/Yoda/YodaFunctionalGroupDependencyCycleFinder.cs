/*
 * Finds cycles among nested functional groups with a depth-first walk from one root group. The
 * predecessors stack holds the path currently being walked, and visitedSet, keyed by UniqueId,
 * makes sure each group is expanded only once. When a group is reached that is already on the
 * path, the path is written into stackHistory and true is returned up the stack.
 * HasDependencyCycles clears all three fields first, so one instance can be reused for a new root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Extensions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{

	/// <summary>Used by <see cref="YodaMemoryMapFactorySupport"/></summary>
	class YodaFunctionalGroupDependencyCycleFinder
	{
		public String StackHistory
		{
			get { return this.stackHistory.ToString(); }
		}

		/// <summary>
		/// After a call, this holds every group reached before the walk stopped, not the whole
		/// graph when a cycle ended it early.
		/// </summary>
		public IEnumerable<FunctionalGroup> VisitedSet
		{
			get { return this.visitedSet.Values; }
		}

		internal bool HasDependencyCycles( FunctionalGroup root )
		{
			ExceptionHelpers.AssertParameterNotNull( root, "root" );

			this.visitedSet.Clear();
			this.predecessors.Clear();
			this.stackHistory.Clear();

			return CheckForCycles( root );
		}

		void AddStackToHistory()
		{
			var uniqueIds = this.predecessors.Select( p => p.UniqueId );
			this.stackHistory.AppendLine(
				StringExtensions.FormatInvariant( "Cycle found: Stack = ({0})", String.Join( ", ", uniqueIds ) ) );
		}

		/// <summary>
		/// A group that was visited before but is not on the current path, as in a diamond shape,
		/// returns false without being walked again.
		/// </summary>
		bool CheckForCycles( FunctionalGroup functionalGroup )
		{
			var foundCycle = false;
			if( this.predecessors.Contains( functionalGroup ) )
			{
				foundCycle = true;
				// The repeated group is pushed only long enough to log it. Because a Stack
				// enumerates from the top, for A->B->A the history reads "Cycle found: Stack = (A,
				// B, A)".
				this.predecessors.Push( functionalGroup );
				AddStackToHistory();
				this.predecessors.Pop();
			}
			else if( !this.visitedSet.ContainsKey( functionalGroup.UniqueId ) )
			{
				this.visitedSet.Add( functionalGroup.UniqueId, functionalGroup );

				if( functionalGroup.FunctionalGroups.Any() )
				{
					this.predecessors.Push( functionalGroup );
					foreach( var child in functionalGroup.FunctionalGroups.Cast<FunctionalGroup>() )
					{
						if( CheckForCycles( child ) )
						{
							foundCycle = true;
							// The walk stops at the first cycle, so stackHistory records one cycle
							// per call.
							break;
						}
					}

					this.predecessors.Pop();
				}
			}

			return foundCycle;
		}

		// The predecessors Stack serves two functions: (1) To detect cycles, (2) To keep track of the path taken to find the cycle.
		readonly Stack<FunctionalGroup> predecessors = new Stack<FunctionalGroup>();
		readonly StringBuilder stackHistory = new StringBuilder();
		readonly Dictionary<String, FunctionalGroup> visitedSet = new Dictionary<String, FunctionalGroup>();
	}
}
