/*
 * Caches one per-page wrapper of a paged device parameter, keyed by page index. The indexer
 * creates a wrapper the first time a page is asked for and returns that same instance afterwards.
 * The non-generic interface indexer forwards to it.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Hands out one wrapper per page of a paged parameter, made on first use and then kept: an
    /// <see cref="IndexedBitField{TData}"/> for a paged bit field, an <see cref="IndexedDeviceParameter{TData}"/> otherwise.
    /// </summary>
    public class PagedDeviceParameterWrapperGenerator<TData> : IIndexedDeviceParameterCollection<TData>
    {
        private readonly IPagedDeviceParameter<TData> parameter;
        private readonly Dictionary<int, IDeviceParameter<TData>> wrappers = new Dictionary<int, IDeviceParameter<TData>>();

        public PagedDeviceParameterWrapperGenerator(IPagedDeviceParameter<TData> parameter)
        {
            parameter.AssertNotNull(nameof(parameter));
            this.parameter = parameter;
        }

        public IDeviceParameter<TData> this[int pageIndex]
        {
            get
            {
                // The lookup and the insert happen under one lock, so two threads asking for the
                // same new page get one wrapper.
                lock (this.wrappers)
                {
                    if (!this.wrappers.TryGetValue(pageIndex, out var wrapper))
                    {
                        wrapper = this.Create(pageIndex);
                        this.wrappers.Add(pageIndex, wrapper);
                    }

                    return wrapper;
                }
            }
        }

        IDeviceParameter IIndexedDeviceParameterCollection.this[int pageIndex] => this[pageIndex];

        private IDeviceParameter<TData> Create(int pageIndex)
        {
            var type = this.parameter.GetType();
            // Only a runtime type that is a constructed PagedBitField<> matches here; a type
            // derived from it gets the plain IndexedDeviceParameter.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(PagedBitField<>))
            {
                // The bit-field wrapper is built through reflection, with the parameter and the
                // page index as constructor arguments.
                return (IDeviceParameter<TData>)Activator.CreateInstance(typeof(IndexedBitField<>).MakeGenericType(typeof(TData)), this.parameter, pageIndex);
            }

            return new IndexedDeviceParameter<TData>(this.parameter, pageIndex);
        }
    }
}
