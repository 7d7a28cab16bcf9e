/*
 * Wraps a sample data set as a read-only view. Reads, copies, ranges, serialization and cloning go
 * to the wrapped instance, and each mutating member, including the AppendEnabled setter and
 * DeSerializeNode, throws NotSupportedException. Change notifications from the wrapped data are
 * re-raised with the wrapper as sender. Appending returns a fresh read-only view over the wrapped
 * data's AppendFrom result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;

namespace DortaTor.Csa.Evaluation.Data
{
    // ReSharper disable once RedundantExtendsListEntry
    public class ReadOnlySampleData : ISampleData, ITimeOffsetCaptureParameter
    {
        private readonly ISampleData wrapped;

        public ReadOnlySampleData(ISampleData toWrap)
        {
            toWrap.AssertNotNull("toWrap");
            wrapped = toWrap;
            // The lambda re-raises each wrapped DataChanged with this as sender. Because the
            // wrapped object's event holds the lambda, the wrapper stays reachable for as long as
            // the wrapped data is.
            wrapped.DataChanged += (s, e) => e.Raise(this, ref DataChanged);
        }

        public event EventHandler DataChanged;

        public double this[int index] => wrapped[index];

        public IEnumerable<IDataMetaInformation> DataHistory => wrapped.DataHistory;

        public void TrimStart(int count)
        {
            throw new NotSupportedException("Modification of ReadOnly SampleData is not allowed");
        }

        public void TrimEnd(int count)
        {
          throw new NotSupportedException("Modification of ReadOnly SampleData is not allowed");
        }

        public void ApplyConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            throw new NotSupportedException("Modification of ReadOnly SampleData is not allowed");
        }

        public void ApplyLazyConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            throw new NotSupportedException("Modification of ReadOnly SampleData is not allowed");
        }

        /// <summary>
        /// This is fixed at false; the complex subclass overrides it with the wrapped value.
        /// </summary>
        public virtual bool IsComplex => false;

        public double GetData(int index)
        {
            return wrapped.GetData(index);
        }

        public ISampleData GetRange(int startIndex, int lastIndex)
        {
            return wrapped.GetRange(startIndex, lastIndex);
        }

        public void CopyTo(int sourceIndex, double[] destinationArray, int destinationIndex, int length)
        {
            wrapped.CopyTo(sourceIndex, destinationArray, destinationIndex, length);
        }

        /// <summary>
        /// Reports true regardless of the wrapped data's own setting.
        /// </summary>
        public bool IsReadOnly => true;

        public virtual void AppendToSelf(ISampleData other)
        {
          throw new NotSupportedException("Modification of ReadOnly SampleData is not allowed");
        }

        public bool IsAppendable(ISampleData other)
        {
            return wrapped.IsAppendable(other);
        }

        /// <summary>
        /// The result of the wrapped AppendFrom is itself wrapped, so callers always get read-only
        /// data back.
        /// </summary>
        public virtual ISampleData AppendFrom(ISampleData other)
        {
            return new ReadOnlySampleData(wrapped.AppendFrom(other));
        }

        void IAppendable.AppendToSelf(object other)
        {
            throw new NotSupportedException("Modification of ReadOnly SampleData is not allowed");
        }

        /// <summary>
        /// Rejects null and anything that is not ISampleData, then calls the virtual AppendFrom so
        /// that the complex subclass's override is used.
        /// </summary>
        object IAppendable.AppendFrom(object other)
        {
            other.AssertNotNull("other");
            ISampleData otherSD = other as ISampleData;
            if (otherSD == null)
            {
                throw new ArgumentException("The data is not compatible and cannot be appended!", "other");
            }
            return AppendFrom(otherSD);
        }

        bool IAppendable.IsAppendable(object other)
        {
            return wrapped.IsAppendable(other);
        }

        public decimal SampleFrequencyHz => wrapped.SampleFrequencyHz;

        public int SampleCount => wrapped.SampleCount;

        public bool AppendEnabled
        {
            get
            {
                return wrapped.AppendEnabled;
            }
            set
            {
                throw new NotSupportedException("Modification of ReadOnly SampleData is not allowed");
            }
        }

        /// <summary>
        /// Never assigned in this class, so it reads false.
        /// </summary>
        public bool IsMutable { get; }

        /// <summary>
        /// Requires the wrapped data to implement ITimeOffsetCaptureParameter; otherwise the cast
        /// throws InvalidCastException.
        /// </summary>
        public double TimeOffset => ((ITimeOffsetCaptureParameter)wrapped).TimeOffset;

        public void DeSerializeNode(XElement element)
        {
           throw new NotSupportedException("Modification of ReadOnly SampleData is not allowed");
        }

        public XElement SerializeNode()
        {
            return wrapped.SerializeNode();
        }

        /// <summary>
        /// Returns the wrapped data's clone as is, not a read-only view.
        /// </summary>
        public object Clone()
        {
            return wrapped.Clone();
        }

        public IEnumerable<double> XData => wrapped.XData;

        public IEnumerable<double> YData => wrapped.YData;

        public string Name => wrapped.Name;

        public string XLabel => wrapped.XLabel;

        public string YLabel => wrapped.YLabel;

        /// <summary>
        /// The untyped interface views box each double into object.
        /// </summary>
        IEnumerable<object> IXyData.XData => wrapped.XData.Cast<object>();

        IEnumerable<object> IXyData.YData => wrapped.YData.Cast<object>();

        public int Count => wrapped.Count;
    }
}
