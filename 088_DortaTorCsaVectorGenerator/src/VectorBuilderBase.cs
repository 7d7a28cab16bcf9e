using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Enums;
using DortaTor.Csa.Numerics;
using System.Diagnostics;
using System.Diagnostics.SymbolStore;
using System.Reflection;
using DortaTor.Csa.VectorGenerator.Interfaces;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.VectorGenerator
{
    /// <summary>
    /// Base class for all vector builders. The builder basically just wraps (not really in the WCF sense) a generic vector type.
    /// </summary>
    /// <remarks>The vector builders are discoverable and selectable by the using clients. </remarks>
    public abstract class VectorBuilderBase : ObjectNode<VectorGeneratorSubSystem, IObjectNode>, IVectorBuilder, IXElementSerializable
    {
        /// <summary>
        /// Event raised when the vector has been (re)built.
        /// </summary>
        public event EventHandler<EventArgs> VectorChanged;

        /// <summary>
        /// Event raised when the vector overrideable parameters are changed.
        /// </summary>
        public event EventHandler<EventArgs> ParametersOverridden;

        /// <summary>
        /// Event raised when the parameter collection has changed.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> ParameterCollectionChanged;

        const string DefaultVectorBuildErrorMessage = "An error occurred building vector! See AppTrace.log file for more details!";
        /// <summary>
        /// The plugin is held weakly so this builder does not keep it alive; SourcePlugin returns
        /// null once the plugin has been collected or if it was never set.
        /// </summary>
        readonly WeakReference weakSourcePlugin = new WeakReference(null);
        bool isDisposed = false;
        bool isBuildDeferred = false;
        object vectorData;
        /// <summary>
        /// Set by both parameter handlers and cleared at the start of BuildVector. It lets a
        /// deferred builder skip rebuilding when no parameter has changed.
        /// </summary>
        bool wereParamsChanged = false;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public VectorBuilderBase()
        {
            // InternalParameters is created by its property initializer before this body runs, so
            // it can be subscribed to here.
            AllowsRename = true;
            InternalParameters.ParameterDataChanged += OnVectorParameterChange;
            InternalParameters.CollectionChanged += OnParameterCollectionChange;
            // Parameters wraps the same collection, so every change to InternalParameters is
            // visible through it.
            Parameters = new ReadOnlyDeviceParameterCollection(InternalParameters);
            CanPreview = true;
            CanCopy = true;
        }

        #region --- IVectorBuilder ---------------------------------------------------------------

        /// <summary>
        /// Gets the type source plugin
        /// </summary>
        /// <remarks>The plugin is weakly referenced to avoid hard dependencies</remarks>
        public IPlugin SourcePlugin
        {
            get { return weakSourcePlugin.Target as IPlugin; }
            set { weakSourcePlugin.Target = value; }
        }

        /// <summary>
        /// Gets or sets the vector type info.
        /// </summary>
        public IComponentInfo Info { get; private set; }

        /// <summary>
        /// Parameters collection readonly.   
        /// </summary>        
        public IDeviceParameterCollection Parameters { get; }

        /// <summary>
        /// Gets the buildt vector
        /// </summary>
        public object VectorData
        {
            get
            {
                // Builds on first access. If the build leaves vectorData null, every later get
                // tries to build again.
                if (vectorData == null)
                {
                    BuildVector();
                }

                return vectorData;
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the VectorData property should be built as soon
        /// as a call to BuildVector() is made. If true is returned and BuildVector() is called,
        /// VectorData will be lazy instantiated when the getter is called the first time.
        /// </summary>
        public bool DeferBuild
        {
            get { return isBuildDeferred; }
            set
            {
                isBuildDeferred = value;
                // Clearing the flag always builds at once, even with no parameter change, because
                // the early return in BuildVector applies only while deferred. Setting it to true
                // builds nothing.
                if (!isBuildDeferred)
                {
                    BuildVector();
                }
            }
        }

        /// <summary>
        /// True if building the vector failed
        /// </summary>
        public bool HasBuildError { get; set; }

        /// <summary>
        /// Gets or sets an error accumulator. This can be used to build up an error string to be
        /// used when building the vector fails.
        /// </summary>        
        public virtual string BuildErrorMessage { get; set; } = DefaultVectorBuildErrorMessage;

        /// <summary>
        /// Indicates if the vector is exportable
        /// </summary>
        public bool IsExportable { get; protected set; } = false;

        /// <summary>
        /// Indicates if the vector is previewable
        /// </summary>
        public bool CanPreview { get; set; } = false;

        /// <summary>
        /// Indicates if the vector can be copied
        /// </summary>
        public bool CanCopy { get; set; } = false;

        /// <summary>
        /// Builds the underlying vector object. The object will be subsequently accessible through VectorData property, regardless if DeferBuild is true
        /// </summary>
        /// <remarks> In the case of an error, implementers must take every care to update the
        /// BuildErrorMessage property with text describing the underlying build error.</remarks>
        public void BuildVector()
        {
            // don't attempt to rebuild if deferred and no parameters changed
            if (vectorData != null && isBuildDeferred && !wereParamsChanged)
            {
                // Only a deferred builder with an existing vector and unchanged parameters skips
                // the rebuild. A non-deferred builder always rebuilds.
                return;
            }

            // Cleared before the build, so parameter changes raised during the build still mark
            // the vector stale for the next call.
            wereParamsChanged = false;

            // reset the vector                
            var oldVector = vectorData;

            try
            {
                ExceptionExtensions.ThrowOnError(() =>
                {
                    vectorData = DoBuildVectorObject();
                    // Runs only after DoBuildVectorObject returns, so a throwing build leaves
                    // HasBuildError set by the error branch.
                    HasBuildError = false;
                }, ex =>
                {
                    HasBuildError = true;
                    // The inner exception keeps the builder's original failure.
                    return new InvalidOperationException("Could not generate the Vector", ex);
                });

                // The old vector is disposed once its replacement is built, so a failed build
                // leaves the previous vector in place and usable.
                (oldVector as IDisposable)?.Dispose();
            }
            finally
            {
                // Raised even when the build fails, so listeners should check HasBuildError.
                new EventArgs().Raise(this, ref VectorChanged);
            }
        }

        #region *** Overrides ***

        /// <summary>
        /// Applies the overrides to the device parameter.
        /// </summary>
        /// <param name="parameters">Dictionary containing <b>parameter name</b> as key and <b>value to se</b> as dictinary values.</param>
        public void ApplyParameterOverrides(StringKeyDictionary<string> parameters)
        {
            ExceptionHelpers.AssertParameterNotNull(parameters, nameof(parameters));

            var hasOverriddenParameters = false;
            // The event is detached and the build forced to deferred for the loop. Each parameter
            // change then only marks the vector stale instead of rebuilding it. Both are restored
            // below, followed by one event and at most one build.
            var overriddenHandlers = ParametersOverridden;
            ParametersOverridden = null;
            var isDeferred = isBuildDeferred;
            isBuildDeferred = true;

            Parameters.ForEach(p =>
            {
                // Parameters that are not overridable or have no entry in the dictionary are left
                // untouched.
                if (p is IOverridableParameter vectorParam && parameters.TryGetValue(p.Name, out var parameterValue))
                {
                    // The parameter is marked as overridden before its value is tried, so it stays
                    // marked when the value cannot be set.
                    vectorParam.IsOverriden = true;
                    if (TryOverrideParameter(p, parameterValue))
                    {
                        hasOverriddenParameters = true;
                    }
                    else
                        Trace.WriteLine($"Something went wrong when overriding parameter {p.Name} of vector {Name}");
                }
            });

            ParametersOverridden = overriddenHandlers;
            // Restored before raising, so the single event reaches the original subscribers.
            isBuildDeferred = isDeferred;

            // With no successful override, for example from an empty dictionary, no event is
            // raised and nothing is rebuilt.
            if (hasOverriddenParameters)
            {
                new EventArgs().Raise(this, ref ParametersOverridden);
                BuildVector();
            }
        }

        /// <summary>
        /// Removes the overrides to the device parameters
        /// </summary>
        /// <param name="parameters">The parameters name to be removed from overrides</param>
        public void RemoveParameterOverrides(IEnumerable<string> parameters)
        {
            ExceptionHelpers.AssertParameterNotNull(parameters, nameof(parameters));

            var hasOverriddenParameters = false;
            var overriddenHandlers = ParametersOverridden;
            ParametersOverridden = null;
            var isDeferred = isBuildDeferred;
            isBuildDeferred = true;

            // Names match regardless of case, for example "Gain" matches "gain".
            Parameters
                .Where(p => parameters.Contains(p.Name, StringComparer.OrdinalIgnoreCase))
                .OfType<IOverridableParameter>()
                .ForEach(p =>
                {
                    // Only parameters currently overridden count. Names that are unknown or not
                    // overridden raise no event.
                    if (p.IsOverriden)
                    {
                        p.IsOverriden = false;
                        hasOverriddenParameters = true;
                    }
                });

            ParametersOverridden = overriddenHandlers;
            isBuildDeferred = isDeferred;

            if (hasOverriddenParameters)
            {
                new EventArgs().Raise(this, ref ParametersOverridden);
                BuildVector();
            }
        }
        #endregion

        /// <summary>
        /// Expected to return the plugin files (can be multiple as well depending on the implementation)
        /// </summary>
        /// <param name="fileType">The file type requested</param>
        public IEnumerable<string> GetPluginFiles(PluginFileType fileType) => Enumerable.Empty<string>();
        #endregion

        /// <summary>
        /// This has to be overridden in the inheritors for implementing the actual build of the
        /// VectorData object. The exceptions will be handled by the base class.
        /// </summary>
        /// <remarks>The VectorData property is assigned the object created by this method. The change notification must not be handled by the implementer.
        ///  Change notification as well as exception handling is implemented in the base class.
        /// </remarks>
        /// <acceptance lang="cs">
        /// Given that the VectorData object is built (unless DeferBuild is true)
        /// When the VectorData object is available
        /// Then the VectorChanged event is raised
        /// </acceptance>
        protected abstract object DoBuildVectorObject();

        /// <summary>
        /// Restores the parameters from a serialized element and rebuilds the vector.
        /// </summary>
        public void DeSerializeNode(XElement element)
        {
            // Info is assigned through SetInfo by the factory and must be set before this runs.
            this.Parameters.Deserialize(Info.ComponentId, element);
            BuildVector();
        }

        /// <summary>
        /// Serializes the parameters into a new element.
        /// </summary>
        public XElement SerializeNode()
        {
            var element = new XElement("VectorState");
            Parameters.Serialize(element);
            return element;
        }

        /// <summary>
        /// Disposes the vector generator if it is not already disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets the internal info. Called by the factory only.
        /// </summary>
        internal void SetInfo(VectorTypeInfo info)
        {
            ExceptionHelpers.AssertParameterNotNull(info, nameof(info));
            this.Info = info;
        }

        /// <summary>
        /// The internal, observable parameter collection exposed read-only through Parameters.
        /// </summary>
        protected internal ObservableDeviceParameterCollection InternalParameters { get; } = new ObservableDeviceParameterCollection();

        /// <summary>
        /// Dispose implementation.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (!isDisposed)
            {
                if (disposing)
                {
                    // Only dispose the VectorData when this instance is being disposed. Under no
                    // circumstances should this be done in the finalizer.
                    if (vectorData is IDisposable disposableVector)
                    {
                        disposableVector.Dispose();
                    }
                }

                // Set even when called with disposing false, where the vector is left alone.
                isDisposed = true;
            }
        }

        /// <summary>
        /// Tries to override parameter vith given string value:
        /// -first the string value is transformed to apropriate numeric type
        /// -second the TrySetData method is invoked
        /// 
        /// Returns true if the value was succesfully overriden otherwise false
        /// </summary>        
        private bool TryOverrideParameter(IDeviceParameter parameter, string svalue)
        {
            try
            {                
                // Integral types go through ParseNumber. Other types use Convert.ChangeType, which
                // parses with the current culture, so "0.5" becomes a double only where the
                // decimal separator is a dot.
                var parameterValue = parameter.DataType.IsIntegralValueType() ? svalue.ParseNumber(parameter.DataType) : Convert.ChangeType(svalue, parameter.DataType);

                // Reflection is used because the parameter's generic data type is only known at
                // run time. If no matching method is found, the result is false.
                var trySetDataMethod = parameter.GetType()
                    .GetMethod(nameof(DeviceParameterBase<int>.TrySetData));

                if (trySetDataMethod == null)
                {
                    return false;
                }

                var vr = ValidationResult.Success;
                // The second slot receives the validation result. Invoke copies out/ref values
                // back into this array, so the result must be read from args[1] after the call.
                var args = new[] { Convert.ChangeType(parameterValue, parameter.DataType), vr };
                trySetDataMethod.Invoke(parameter, args);
                vr = (ValidationResult)args[1];

                return vr == ValidationResult.Success;
            }
            catch
            {
                // Any failure counts as a failed override, for example an unparsable string or a
                // throwing TrySetData.
                return false;
            }
        }

        private void OnVectorParameterChange(object sender, DeviceDataChangedEventArgs args)
        {
            // Marks the vector stale and rebuilds immediately unless deferred, for example while
            // overrides are being applied.
            wereParamsChanged = true;
            if (!this.DeferBuild)
            {
                this.BuildVector();
            }
        }

        private void OnParameterCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection changes only mark the vector stale. They never trigger a build. The event
            // is forwarded with this builder as sender.
            this.wereParamsChanged = true;
            e.Raise(this, ref ParameterCollectionChanged);
        }
    }

    /// <summary>
    /// Base typed class for tpo vector builders.
    /// </summary>
    public abstract class VectorBuilderBase<T> : VectorBuilderBase, IVectorBuilder<T>
    {
        /// <summary>
        /// Generic VectorData member.
        /// </summary>
        public new T VectorData => (T)base.VectorData;

        /// <inheritdoc />
        protected override object DoBuildVectorObject()
        {
            // The typed result is boxed for the base class, and the typed VectorData getter casts
            // it back to T.
            return this.DoBuildVector();
        }

        /// <summary>
        /// Invoked by BuildVector. The return value gets assigned to VectorData. Inheritors must implement.
        /// </summary>
        protected abstract T DoBuildVector();
    }
}
