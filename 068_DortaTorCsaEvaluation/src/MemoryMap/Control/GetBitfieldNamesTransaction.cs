/*
 * Lists the bitfield names of one memory map for a scripted call, optionally filtered by a
 * substring, and either sorted as text or numbered by position. Context resolves the memory map,
 * while Contains and Sort shape the query. DoInvokeForResult builds the list into the result
 * field, and GetResult wraps it as a multi-value response. The context and memory map are held
 * through weak references, so an invoke after the map is collected leaves the earlier result in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Control
{
	[TransactionAttribute(IsScriptable=true, ScriptedName="GetBitfieldNames", UpdatesHardware=false, UpdatesDevice=false,
							HelpText="Gets a collection of bitfields' names. [Contains string or **][Sort bool].")]
    public class GetBitfieldNamesTransaction : Transaction<IEnumerable<string>>, IContextAware
                                                                          , ISerializableResultTransaction
    {
        /// <summary>
        /// Null until the first invoke that finds a memory map.
        /// </summary>
        private IEnumerable<string> result;

        public IObjectNode Context
        {
            get
            {
                var result = context.Target as IObjectNode;

                if (result == null && MemoryMap != null)
                    result = MemoryMap.GetNodeParent();

                return result;
            }
            set
            {
                context.Target = value;

                if (value != null)
                {
                    var result = value as IMemoryMap;
					MemoryMap = result ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
                }
                else
                    MemoryMap = null;
            }
        }

        public IMemoryMap MemoryMap
        {
            get
            {
                return memoryMap.Target as IMemoryMap;
            }
            set
            {
                memoryMap.Target = value;
            }
        }

        [TransactionProperties(IsScriptable=true, ScriptOrder=1, ScriptBase16=false,
                                HelpText="A filter of the bitfields to return.")]
        public string Contains
        {
            get
            {
                return contains;
            }
            set
            {
                string str = value;

                // "**" is the scripted way to pass no filter; it becomes the empty string, which
                // DoInvokeForResult treats like null as matching every bitfield.
                if (str == "**")
                    str = string.Empty;

               contains = str;
            }
        }

        [TransactionProperties(IsScriptable=true, ScriptOrder=2, ScriptBase16=false,
                                HelpText="The sorting order of the bitfields to return.")]
        public bool Sort
        {
            get
            {
                return sort;
            }
            set
            {
				sort = value;
            }
        }

        public IResponseItem GetResult()
        {
            return new MultiValueResultItem(result);
        }

        protected override IEnumerable<string> DoInvokeForResult()
        {
            if (MemoryMap != null)
			{
				// Sorted lines have the form "name : id" and are ordered by the whole string, so
				// names decide the order and ids only break ties.
				if (sort == true)
				{
					if (!string.IsNullOrEmpty(contains))
					{
						// The sorted result is listed at invoke time, so the response shows the
						// bitfields of this invocation.
						result = MemoryMap.BitFields.Where(bf => bf.Name.Contains(contains)).Select(bf => bf.Name + " : " + bf.UniqueId).OrderBy(bf => bf).ToList();
					}
					else
					{
						result = MemoryMap.BitFields.Select(bf => bf.Name + " : " + bf.UniqueId).OrderBy(bf => bf).ToList();
					}
				}
				else
				{
                    // populate everything and add position in front
					var index = 0;
					var bfs = new List<string>();
                    var bfRefs = new List<IBitField>();
                    // Maps each bitfield to its position in the full, unfiltered sequence, so a
                    // filtered line still shows where that bitfield sits in the map; the same
                    // bitfield object appearing twice would make Add throw ArgumentException.
                    var bfMap = new Dictionary<IBitField, int>();
                    foreach (var bf in MemoryMap.BitFields)
                    {
                        bfMap.Add(bf, index);
                        index++;
                    }
                    if (!string.IsNullOrEmpty(contains))
                    {
                        // The filter is a case-sensitive ordinal substring match on Name.
                        bfRefs = MemoryMap.BitFields.Where(bf => bf.Name.Contains(contains)).ToList();
                    }
                    else
                    {
                        bfRefs = MemoryMap.BitFields.ToList();
                    }
                    foreach (var bf in bfRefs)
                    {
                        // The position is zero-padded to six digits, so the fourth bitfield, named
                        // gain with id G4, becomes "000003 : gain : G4"; the lookup needs
                        // BitFields to yield the same objects on both enumerations, else the
                        // indexer throws KeyNotFoundException.
                        bfs.Add(bfMap[bf].ToString("D6") + " : " + bf.Name + " : " + bf.UniqueId);
                    }
					result = bfs;
				}
			}

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
            var t = clone as GetBitfieldNamesTransaction;

			// Only the weak references are copied here; Contains and Sort are not set on the clone
			// by this method.
			t.context = new WeakReference(context.Target);
			t.memoryMap = new WeakReference(memoryMap.Target);
        }

		private WeakReference context = new WeakReference(null);
		private WeakReference memoryMap = new WeakReference(null);

        /// <summary>
        /// Sorting is on unless a script turns it off.
        /// </summary>
        private bool sort = true;
        private string contains = string.Empty;
    }
}
