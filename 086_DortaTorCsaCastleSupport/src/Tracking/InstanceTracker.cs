/*
 * Keeps a list of the components the kernel creates, holding each one through a weak reference so
 * that tracking does not keep it alive. Purge later drops the entries whose objects have been
 * collected, and Add and Purge lock the same collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa.UI;
using Castle.MicroKernel;

namespace DortaTor.Csa.CastleSupport.Tracking
{
    public class Instance
    {
        private Type objectType;
        private DateTime objectCreated;
        /// <summary>
        /// Weak, so the object can still be garbage collected, after which IsAlive is false.
        /// </summary>
        private WeakReference objectReference;

        public Instance(object instance)
        {
            ObjectType = instance.GetType();
            ObjectCreated = DateTime.Now;
            ObjectReference = new WeakReference(instance);
        }

        public Type ObjectType
        {
            get { return objectType; }
            private set { objectType = value; }
        }

        public DateTime ObjectCreated
        {
            get { return objectCreated; }
            private set { objectCreated = value; }
        }

        public WeakReference ObjectReference
        {
            get { return objectReference; }
            private set { objectReference = value; }
        }
    }

    public class InstanceTracker
    {
        private readonly UISafeObservableCollection<Instance> references;

        public InstanceTracker(IKernel kernel)
        {
            references = new UISafeObservableCollection<Instance>();
            // Only components created after this constructor runs are recorded.
            kernel.ComponentCreated += (model, instance) => Add(instance);
        }

        public ReadOnlyObservableCollection<Instance> References
        {
            get
            {
                // Each call returns a new read-only wrapper over the live collection, not a
                // snapshot.
                return new ReadOnlyObservableCollection<Instance>(references);
            }
        }

        public void Purge()
        {
            lock (references)
            {
                // ToList finishes the scan before any Remove, so the collection is not changed
                // while it is being enumerated.
                references.Where(r => !r.ObjectReference.IsAlive).ToList().ForEach(x => references.Remove(x));
            }
        }

        internal void Add(object instance)
        {
            lock (references)
            {
                references.Add(new Instance(instance));
            }
        }
    }
}
