// Stand-in for the collections of Measurement Studio's NationalInstruments.UI that the parts fill
// (axes, plots, annotations, legend items). Each reports additions and removals so the control
// that owns it can redraw.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.UI
{
    /// <summary>
    /// Unlike the Measurement Studio collections, which also offer removal of single items (such as
    /// Remove and RemoveAt), this stub lets items be taken out only by Clear.
    /// </summary>
    public abstract class UICollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> items = new List<T>();

        /// <summary>Raised after any addition, removal or clear.</summary>
        public event EventHandler Changed;

        /// <summary>Raised for each item added, before Changed.</summary>
        public event EventHandler<UICollectionItemEventArgs<T>> ItemAdded;

        /// <summary>Raised for each item removed by Clear, before Changed.</summary>
        public event EventHandler<UICollectionItemEventArgs<T>> ItemRemoved;

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public int Add(T item)
        {
            if (item == null) throw new ArgumentNullException("item");
            items.Add(item);
            RaiseAdded(item);
            OnChanged();
            return items.Count - 1;
        }

        public void AddRange(IEnumerable<T> newItems)
        {
            if (newItems == null) throw new ArgumentNullException("newItems");
            foreach (T item in new List<T>(newItems))
            {
                if (item == null) throw new ArgumentException("The collection holds no null items.");
                items.Add(item);
                RaiseAdded(item);
            }
            OnChanged();
        }

        public void Clear()
        {
            List<T> removed = new List<T>(items);
            items.Clear();
            foreach (T item in removed)
                RaiseRemoved(item);
            OnChanged();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        private void RaiseAdded(T item)
        {
            EventHandler<UICollectionItemEventArgs<T>> handler = ItemAdded;
            if (handler != null) handler(this, new UICollectionItemEventArgs<T>(item));
        }

        private void RaiseRemoved(T item)
        {
            EventHandler<UICollectionItemEventArgs<T>> handler = ItemRemoved;
            if (handler != null) handler(this, new UICollectionItemEventArgs<T>(item));
        }

        private void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class UICollectionItemEventArgs<T> : EventArgs
    {
        public UICollectionItemEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; private set; }
    }

    public class XAxisCollection : UICollection<XAxis>
    {
    }

    public class YAxisCollection : UICollection<YAxis>
    {
    }

    public class ScatterPlotCollection : UICollection<ScatterPlot>
    {
    }

    public class XYAnnotationCollection : UICollection<XYAnnotation>
    {
    }

    public class LegendItemCollection : UICollection<LegendItem>
    {
    }
}

namespace NationalInstruments.UI.WaveformGraphSupport
{
    /// <summary>The plots of a waveform graph.</summary>
    public class WaveformPlotCollection : UICollection<WaveformPlot>
    {
    }
}
