using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator
{
    /// <summary>
    /// Implements IVectorGeneratorSystem.
    /// </summary>
    public class VectorGeneratorSubSystem :
        ObjectNode<IObjectNode, IVectorBuilder>,
        IVectorGeneratorSystem,
        IDataStore
    {
        /// <summary>
        /// Generator-wide overrides, built up by OverrideParameter and ApplyParameterOverrides.
        /// They apply to every vector that is loaded without its own non-empty override set.
        /// </summary>
        private readonly StringKeyDictionary<string> overridenParameters = new StringKeyDictionary<string>();
        private readonly DataStore dataStore = new DataStore();
        /// <summary>
        /// Holds one "RawSamples" series per vector, keyed by the vector's path. The constructor
        /// adds it to the store, and AddVector, RemoveVector and the change handlers keep it
        /// current.
        /// </summary>
        private DataSet dataSet = new DataSet() { Name = "Vectors" };

        /// <summary>
        /// Initializes a new instance of the VectorGeneratorSubSystem class.
        /// </summary>
        /// <param name="repository">The vector repository.</param>
        public VectorGeneratorSubSystem(IVectorRepository repository)
        {
            ExceptionHelpers.AssertParameterNotNull(repository, nameof(repository));

            AllowsRename = true;
            Name = "VectorGenerator";
            DisplayNameOverride = "Vector Generator";
            Repository = repository;
            dataStore.Add(dataSet);
            // Store events are raised again with this generator as the sender.
            dataStore.ActiveDataChanged += (s, e) => e.Raise(this, ref ActiveDataChanged);
            dataStore.HistoryChanged += (s, e) => e.Raise(this, ref HistoryChanged);
        }

        /// <summary>
        /// Event raised when vector is added in the collection.
        /// </summary>
        public event EventHandler<VectorGeneratorEventArgs> VectorAdded;

        /// <summary>
        /// Event raised when vector is removed from the collection.
        /// </summary>
        public event EventHandler<VectorGeneratorEventArgs> VectorRemoved;

        /// <inheritdoc/>
        public event EventHandler<DataChangeEventArgs> ActiveDataChanged;

        /// <inheritdoc/>
        public event EventHandler<DataChangeEventArgs> HistoryChanged;

        /// <summary>
        /// Gets the Vector Generator sub-system repository.
        /// </summary>
        public IVectorRepository Repository { get; }

        /// <summary>
        /// Gets the vector builders handled by this instance.
        /// </summary>
        public IEnumerable<IVectorBuilder> VectorBuilders => Children;

        // IDataStore implementation

        /// <inheritdoc />
        public DataSet ActiveData { get => dataStore.ActiveData;  set => dataStore.ActiveData = value; }

        /// <inheritdoc />
        public IEnumerable<DataSet> History => dataStore.History;

        /// <inheritdoc />
        public void ClearHistory() => dataStore.ClearHistory();

        /// <inheritdoc />
        public void Add(DataSet historyItem) => dataStore.Add(historyItem);

        /// <inheritdoc />
        public void Add(DataSet historyItem, bool replace) => dataStore.Add(historyItem, replace);

        /// <inheritdoc />
        public void Replace(DataSet oldItem, DataSet updated) => dataStore.Replace(oldItem, updated);

        /// <inheritdoc />
        public void Remove(DataSet historyItem) =>  dataStore.Remove(historyItem);

        /// <summary>
        /// Creates a vector builder from its unique ID.
        /// </summary>
        /// <param name="vectorTypeId">The ID of the vector to create.</param>
        /// <param name="vectorName">The name to assign to this vector builder.</param>
        /// <returns>The newly created vector builder.</returns>
        /// <param name="savedState">Optional XElement containing node serialized data to deserialize over new vector</param>
        public IVectorBuilder LoadVectorBuilder(string vectorTypeId, string vectorName = "", XElement savedState = null)
            => LoadOverridenVectorBuilder(vectorTypeId, vectorName, null, savedState);

        /// <summary>
        /// Creates a vector builder from its unique ID.
        /// </summary>
        /// <param name="vectorTypeId">The ID of the vector to create.</param>
        /// <param name="vectorName">The name to assign to this vector builder.</param>
        /// <param name="vectorOverrideParameters">The parameters to be overriden with custom values.</param>
        /// <param name="savedState">Optional XElement containing node serialized data to deserialize over new vector</param>
        public IVectorBuilder LoadOverridenVectorBuilder(string vectorTypeId, string vectorName = "", StringKeyDictionary<string> vectorOverrideParameters = null, XElement savedState = null)
        {
            var loader = Repository?.GetLoader(vectorTypeId);
            // An empty or unknown type id yields no loader and ends in this exception.
            if (loader == null)
            {
                throw new InvalidOperationException("Could not find vector " + vectorTypeId);
            }

            var vb = loader.Load();

            // A blank or whitespace-only name keeps the name given at creation.
            if ((!string.IsNullOrEmpty(vectorName)) && (!string.IsNullOrWhiteSpace(vectorName)))
            {
                vb.Name = vectorName;
            }

            if (savedState != null)
            {
                // Saved state is applied before the overrides, so override values win over the
                // saved values.
                vb.RunIfType<IXElementSerializable>((cv) => cv.DeSerializeNode(savedState));
            }

            // A non-empty per-call set replaces the generator-wide overrides for this vector. The
            // two sets are not merged.
            if (vectorOverrideParameters.AnyOrDefault())
            {
                vb.ApplyParameterOverrides(vectorOverrideParameters);
                // Overrides are applied before AddVector, so the stored series and VectorAdded
                // already see the overridden vector.
                AddVector(vb);
                return vb;
            }
            else
            {
                vb.ApplyParameterOverrides(overridenParameters);
                AddVector(vb);
                return vb;
            }
        }

        /// <summary>
        /// Copies the vector builder with specific vector name.
        /// </summary>
        /// <param name="vectorName">Specific name of vector builder.</param>
        /// <returns>True if the vector was copied, false otherwise.</returns>
        public bool CopyVectorBuilder(string vectorName)
        {
            // The name match ignores case. If several vectors share the name, the first one is
            // copied.
            var vector = Children.FirstOrDefault(v => v.Name.EqualsIgnoreCase(vectorName));
            if (vector == null)
            {
                return false;
            }

            // To load properly parameters overrides, we need to find out what is the component id
            var vectorComponentId = vector.Info.ComponentId;
            // Counts existing copies case-insensitively. With "Sine - Copy#1" and "Sine - Copy#2"
            // present, nb is 3 and the copy is named "Sine - Copy#3".
            int nb = Children.Count(v => v.Name.StartsWithOrdinal(vectorName + " - Copy", true)) + 1;
            while (Children.Any(v => v.Name.EqualsIgnoreCase(vectorName + $" - Copy#{nb}")))
            {
                nb++;
            }
            // Null when the source vector is not IXElementSerializable; the copy then starts from
            // its default parameters.
            XElement state = (vector as IXElementSerializable)?.SerializeNode();          

            // The copy receives the generator-wide overrides, not any per-call set its source was
            // created with.
            var newVector = LoadVectorBuilder(vectorComponentId,  vectorName + $" - Copy#{nb}", state);

            return true;
        }

        /// <summary>
        /// Removes the vector builder with required vector name.
        /// </summary>
        /// <param name="vectorName">Specific name of vector builder.</param>
        /// <returns>True if vector was successfully removed, false otherwise</returns>
        public bool RemoveVectorBuilder(string vectorName)
        {
            var vector = Children.FirstOrDefault(v => v.Name.EqualsIgnoreCase(vectorName));
            if (vector == null)
            {
                return false;
            }

            RemoveVector(vector);
            return true;
        }

        /// <summary>
        /// Clear all vector builders managed by this vector generator.
        /// </summary>
        public void ClearAllVectors() => VectorBuilders.ToList().ForEach(RemoveVector);

        /// <summary>
        /// Apply parameters overrides to this vector generator or its vectors.
        /// </summary>
        /// <param name="parameters">The overriden parameters.</param>
        public void ApplyParameterOverrides(StringKeyDictionary<string> parameters = null)
        {
            if (parameters != null)
            {
                // Merges into the generator-wide set. Existing keys get the new value, and keys
                // not passed in are kept.
                parameters.ForEach((kv) => overridenParameters[kv.Key] = kv.Value);
            }

            // The whole accumulated set is applied again to every existing vector, also when
            // parameters is null.
            VectorBuilders.ForEach((v) => v.ApplyParameterOverrides(overridenParameters));
        }

        /// <summary>
        /// Adds an override a vector parameter to this VectorGenerator.
        /// </summary>
        /// <param name="parameterName">Name of the parameter to override.</param>
        /// <param name="parameterValue">Value of the parameter to override.</param>
        public void OverrideParameter(string parameterName, string parameterValue)
        {
            // Empty names and values are rejected, so this method cannot set an override to an
            // empty string.
            ExceptionHelpers.AssertStringNotNullOrEmpty(parameterName, nameof(parameterName));
            ExceptionHelpers.AssertStringNotNullOrEmpty(parameterValue, nameof(parameterValue));

            // Only recorded here. Existing vectors change only after ApplyParameterOverrides, and
            // new vectors get it when loaded.
            overridenParameters[parameterName] = parameterValue;
        }

        internal void AddVector(IVectorBuilder vector)
        {
            ExceptionHelpers.AssertParameterNotNull(vector, nameof(vector));

            // The child is attached before its path is read. RemoveVector reads the path before
            // detaching, so the series is stored and removed under the same path.
            AddChild(vector);
            dataSet.StoreSeries(vector.GetPath(), "RawSamples", vector.VectorData);
            // These handlers keep the stored series in step with the vector's data and name.
            vector.VectorChanged += OnVectorDataChange;
            vector.NameChanged += OnVectorNameChange;
            var args = new VectorGeneratorEventArgs(vector);
            OnVectorAdded(args);
        }

        /// <summary>
        /// Removes a vector builder from this vector file.
        /// </summary>
        /// <param name="vector">Vector to remove.</param>
        internal void RemoveVector(IVectorBuilder vector)
        {
            ExceptionHelpers.AssertParameterNotNull(vector, nameof(vector));

            // Vectors this generator does not hold are ignored, so a second removal does nothing.
            if (Children.Contains(vector))
            {
                vector.VectorChanged -= OnVectorDataChange;
                vector.NameChanged -= OnVectorNameChange;
                dataSet.RemoveSeries(vector.GetPath(), "RawSamples");
                RemoveChild(vector);
                // The vector is disposed before VectorRemoved is raised, so handlers receive a
                // disposed vector.
                vector.Dispose();
                var args = new VectorGeneratorEventArgs(vector);
                OnVectorRemoved(args);
            }
        }

        private void OnVectorDataChange(object sender, EventArgs e)
        {
            if (!(sender is IVectorBuilder v))
                return;

            // The full data is stored again under the same path and key on every change.
            dataSet.StoreSeries(v.GetPath(), "RawSamples", v.VectorData);
        }

        private void OnVectorNameChange(object sender, ValueChangedEventArgs<string> e)
        {
            if (!(sender is IVectorBuilder v))
                return;

            // GetPath already returns the path under the new name.
            var oldPath = v.GetPath();
            // The previous path is rebuilt by cutting at the last case-insensitive match of the
            // new name and appending the old name. A path ending in "Ramp", renamed from "Sine",
            // becomes one ending in "Sine". If the new name is not in the path, the index is -1
            // and Substring throws.
            var parentPath =  oldPath.Substring(0, oldPath.LastIndexOfOrdinal(e.NewValue, true)) + e.OldValue;
            dataSet.RenameSeriesSourcePath(parentPath, "RawSamples", oldPath);
        }

        private void OnVectorAdded(VectorGeneratorEventArgs e) => e.Raise(this, ref VectorAdded);

        private void OnVectorRemoved(VectorGeneratorEventArgs e) => e.Raise(this, ref VectorRemoved);
    }
}
