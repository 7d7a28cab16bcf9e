using DortaTor.Csa.Config;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;

namespace DortaTor.Csa.Hardware
{
    /// <summary>
    /// Abstract implementation of a Protocol Handler.
    /// </summary>
    public abstract class ProtocolHandler : ContextTransaction, IResourceLocker, IConfigurable
    {
        /// <summary>
        /// Opened lazily by Validation for the context path. It is reset to null whenever the
        /// context changes.
        /// </summary>
        private ValidationMessageProvider validation;
        /// <summary>
        /// Cached result of ResolveController. Cleared whenever the context or target changes, so
        /// it is resolved again on next use.
        /// </summary>
        private IController controller;
        private IEvalConnector source;
        private IEvalConnector target;
        private IObjectNode context;
        private readonly List<string> configSourceIds = new List<string>();
        /// <summary>
        /// Filled once by reflection. Interlocked.CompareExchange lets the first assignment win
        /// without taking the lock.
        /// </summary>
        private Dictionary<string, PropertyInfo> configurableProperties;
        private Dictionary<string, Func<ConfigurationItem, ValidationResult>> validators = new Dictionary<string, Func<ConfigurationItem, ValidationResult>>();

        /// <summary>
        /// Constructor
        /// </summary>
        protected ProtocolHandler()
            : base( true )
        {
            // Runs during base construction, before any derived constructor body. CreateValidators
            // must therefore not depend on derived fields set in a constructor.
            configSourceIds.AddRange( this.ConfigurationNames() );

            CreateValidators();
        }


        /// <summary>
        /// Event invoked after the handler has locked resources and started the operation
        /// </summary>
        public event EventHandler<TransactionEventArgs> Starting;


        /// <summary>
        /// The config source ids for this configurable instance
        /// </summary>
        public IEnumerable<string> ConfigSourceNames
        {
            get
            {
                lock ( LockObject )
                {
                    return ( configSourceIds.AsReadOnly() );
                }
            }
        }


        /// <summary>
        /// Gets the context tied to this transaction so that it can receive
        /// a registration request from an update service.
        /// This transaction always has a context setting, even if it is null
        /// </summary>
        [ConfigIgnore]
        public override IObjectNode Context
        {
            get
            {
                lock ( LockObject )
                {
                    return ( context );
                }
            }
            set
            {
                lock ( LockObject )
                {
                    // Setting the same reference is a no-op. It skips the lock check and the
                    // revalidation.
                    if ( context == value )
                    {
                        return;
                    }

                    // A locked handler is holding the resolved controller, so the context is kept
                    // fixed until unlock.
                    if ( Locker.IsLocked )
                    {
                        throw new InvalidOperationException( "Context cannot be changed while the Handler is Locked" );
                    }

                    controller = null;

                    if ( value == null )
                    {
                        context = null;
                        // Drops validation messages owned by this handler under the old path, so
                        // the next Validation read opens a provider for the new path.
                        ChangeValidationContext();
                    }
                    else
                    {
                        // The value is assigned only after validation passes, so an invalid
                        // context leaves the previous one in place.
                        if ( ValidateContext( value ) == false )
                        {
                            throw new InvalidOperationException( "Could not set context, context is invalid" );
                        }

                        context = value;
                        ChangeValidationContext();
                        // Configured after ChangeValidationContext, so any messages it produces go
                        // to the provider for the new context.
                        context.Configure( target, this );
                    }
                }
            }
        }


        /// <summary>
        /// The ICsaCoreIf implementation that is to be used as the
        /// connector to a controller for a specific operation.
        /// </summary>
        [ConfigIgnore]
        public IEvalConnector TargetConnector
        {
            get
            {
                lock ( LockObject )
                {
                    return ( target );
                }
            }
            set
            {
                lock ( LockObject )
                {
                    if ( target != value )
                    {
                        // A locked handler is holding the resolved controller, so the target is kept
                        // fixed until unlock.
                        if ( Locker.IsLocked )
                        {
                            throw new InvalidOperationException( "Target connector cannot be changed while the Handler is Locked" );
                        }

                        target = value;
                        // The controller depends on the target connector, so it is forced to
                        // resolve again.
                        controller = null;
                    }
                }
            }
        }


        /// <summary>
        /// Returns a synchronizer object that can be locked.
        /// </summary>
        public IResourceLocker Locker
        {
            get
            {
                return ( this );
            }
        }


        /// <summary>
        /// Returns the object that can manage configuration exceptions and messaging.
        /// </summary>
        [ConfigIgnore]
        public ValidationMessageProvider Validation
        {
            get
            {
                lock ( LockObject )
                {
                    if ( validation == null )
                    {
                        // An unrooted or missing context has no path. Messages then go to the
                        // provider opened with an empty path.
                        if (( Context != null ) && ( Context.IsRooted() ))
                        {
                            validation = ValidationMessageService.OpenProvider( Context.GetPath() );
                        }
                        else
                        {
                            validation = ValidationMessageService.OpenProvider( string.Empty );
                        }
                    }

                    return ( validation );
                }
            }
        }


        /// <summary>
        /// Protected implementation available to derived classes to access the reference to the controller. 
        /// </summary>
        protected IController Controller
        {
            get
            {
                lock ( LockObject )
                {
                    if ( controller == null )
                    {
                        // Resolved lazily from context and target. It may stay null when no
                        // controller in the context supports this handler, so callers must check.
                        controller = ResolveController();
                    }

                    return ( controller );
                }
            }
        }


        /// <summary>
        /// The object that can be used for managing synchronization.
        /// </summary>
        [Obsolete( "Use LockObject inherited from Transaction instead." )]
        protected object SyncObject
        {
            get
            {
                return LockObject;
            }
        }


        /// <summary>
        /// The controller connector that is being used for Controller.
        /// </summary>
        protected IEvalConnector SourceConnector
        {
            get
            {
                return ( source );
            }
        }


        /// <summary>
        /// Implementation of Config.IConfigurable.TryGetProperty
        /// </summary>
        bool IConfigurable.TryGetProperty( string name, out PropertyInfo info )
        {
            return ( ConfigurableProperties.TryGetValue( name, out info ) );
        }


        /// <summary>
        /// A dictionary containing the available properties for this configurable instance.
        /// </summary>
        private Dictionary<string, PropertyInfo> ConfigurableProperties
        {
            get
            {
                if ( configurableProperties == null )
                {
                    var properties = this.GetConfigurableProperties();
                    // Two threads may both build the dictionary. Only the first is kept, and both
                    // return that same instance.
                    Interlocked.CompareExchange( ref configurableProperties, properties, null );
                }

                return ( configurableProperties );
            }
        }


        /// <summary>
        /// Definition of what it means for a context to be validated by this transaction.
        /// </summary>
        public override bool ValidateContext( IObjectNode context )
        {
            lock ( LockObject )
            {
                // Needs a non-null context argument and uses the current target connector.
                var controllerEvalConnectorDictionary = context.ResolveControllers( target );
                foreach (var controllerEvalConnector in controllerEvalConnectorDictionary)
                {
                    if (( controllerEvalConnector.Key.AttachmentState == Enumerations.ControllerAttachmentState.Attached ) &&
                            ( controllerEvalConnector.Key.ProtocolHandlerManager.IsHandlerSupported( Name.TrimStart( '@' ), controllerEvalConnector.Value ) ))
                    {
                        return true;
                    }
                }

                return ( false );
            }
        }


        /// <summary>
        /// Configures the properties of this object based on the configuration provided.
        /// </summary>
        /// <param name="config">The configuration to apply to the transaction.</param>
        public void Configure( Configuration config )
        {
            ValidationResult result;
            foreach ( var item in config.Settings )
            {
                // The lock is taken per item, so other threads may interleave between settings of
                // one configuration.
                lock ( LockObject )
                {
                    if ( this.TryConfigure( item, out result ) == false )
                    {
                        Validation.AddMessage( this, item.Name, result );
                    }
                    else
                    {
                        Validation.ClearMessages( this, item.Name );
                    }
                }
            }
        }


        /// <summary>
        /// Configure the current Transaction's properties.
        /// </summary>
        /// <param name="name">The name of the property to configure.</param>
        /// <param name="value">The value being configured.</param>
        public void Configure( string name, object value )
        {
            lock ( LockObject )
            {
                ValidationResult result;
                // value must be non-null, because its runtime type is read here.
                ConfigurationItem control = new ConfigurationItem( name, value, value.GetType() );
                if ( this.TryConfigure( control, out result ) == false )
                {
                    Validation.AddMessage( this, name, result );
                    // A coerced result means a corrected value was applied. It is recorded as a
                    // message but not thrown.
                    if ( result is CoercedValidationResult == false )
                    {
                        throw new ValidationException( result );
                    }
                }
                else
                {
                    Validation.ClearMessages( this, name );
                }
            }
        }


        /// <summary>
        /// Tries to configure the current Transaction's property.
        /// </summary>
        /// <param name="name">The name of the property to configure.</param>
        /// <param name="value">The value being configured.</param>
        /// <returns>True if the property was configured; otherwise false.</returns>
        public bool TryConfigure( string name, object value )
        {
            lock ( LockObject )
            {
                ValidationResult result = ValidationResult.Success;
                ConfigurationItem control = new ConfigurationItem( name, value, value.GetType() );
                if ( this.TryConfigure( control, out result ) == false )
                {
                    Validation.AddMessage( this, name, result );
                }
                else
                {
                    Validation.ClearMessages( this, name );
                }

                // True only for the exact Success instance. A coerced result counts as a failure
                // here even though a value was applied.
                return ( result == ValidationResult.Success );
            }
        }


        /// <summary>
        /// Performs configuration on this object using the supplied setter functions. These setters may set properties or method results. Any
        /// use of the out-proc configuration service will not work if updates or status requests are send during a configuration.
        /// </summary>
        /// <typeparam name="T">The type being configured.</typeparam>
        /// <param name="setters">A set of setter functions that will be applied to the current object only if the type matches.</param>
        /// <returns>True if the object was the right configurable type and no validation errors were recorded; otherwise false.</returns>
        public bool TryConfigure<T>( params Action<T>[] setters ) where T : class, IConfigurable 
        {
            lock ( LockObject )
            {
                T cast = this as T;
                if ( cast != null )
                {
                    // Success is judged by message count. Setters that clear messages can hide new
                    // errors in this comparison.
                    int preCount = Validation.SafeValidationMessages.Count();

                    foreach ( var setter in setters )
                    {
                        setter( cast );
                    }

                    // Returns false only when new messages were added. A non-matching T gives
                    // false without running any setters.
                    return ( Validation.SafeValidationMessages.Count() <= preCount );
                }
            }

            return ( false );
        }


        /// <summary>
        /// Called when the protocol handler implementing necessary operations for protocol type.
        /// </summary>
        protected abstract void OnLocked();


        /// <summary>
        /// Called before lock is released to allow the protocol handler to complete operations that need to occur before release.
        /// </summary>
        protected abstract void OnUnlocking();


        /// <summary>
        /// Called when operation should be done.
        /// </summary>
        protected abstract void DoProtocolOperation();


        /// <summary>
        /// Validates the value of the request from the controller.
        /// </summary>
        public ValidationResult ValidateItemValue( ConfigurationItem item )
        {
            lock ( this.LockObject )
            {
                Func<ConfigurationItem, ValidationResult> validationFunc;
                if ( validators.TryGetValue( item.Name, out validationFunc ) )
                {
                    return ( validationFunc( item ) );
                }

                // Properties without a registered validator are always accepted.
                return ( ValidationResult.Success );
            }
        }


        /// <summary>
        /// Gets the current value of a configurable property.
        /// </summary>
        /// <param name="name">The name of the configurable property.</param>
        /// <returns>The value of the property.</returns>
        public object GetConfigurationValue( string name )
        {
            lock ( LockObject )
            {
                PropertyInfo info;
                if ( ConfigurableProperties.TryGetValue( name, out info ) )
                {
                    return ( info.GetValue( this, null ) );
                }

                // Only names found by GetConfigurableProperties are readable. Any other name
                // throws.
                throw new InvalidOperationException( "No configurable property with name={0} exists.".FormatCurrent( name ) );
            }
        }


        /// <summary>
        /// Sets the controller and the connector source used by this handler.
        /// </summary>
        /// <param name="controller">The controller that performs the operations.</param>
        /// <param name="source">The protocol connector source that has the remote connection info.</param>
        internal void Init( IController controller, IEvalConnector source )
        {
            // Used by the handler managers. A ProxyHandlerManager calls it a second time to
            // replace the real controller with the proxy.
            lock ( LockObject )
            {
                this.source = source;
                this.controller = controller;
            }
        }


        /// <summary>
        /// Sets the context and target connector without validation and configures this handler from the context.
        /// </summary>
        /// <param name="context">The context of this handler.</param>
        /// <param name="target">The target connector.</param>
        internal void InitContext( IObjectNode context, IEvalConnector target )
        {
            lock ( LockObject )
            {
                this.target = target;
                this.context = context;
                // Unlike the Context setter, this runs no ValidateContext and no lock check.
                // Callers must pass a non-null context.
                this.context.Configure( this.target, this );
            }
        }


        /// <summary>
        /// Called by the base transaction lock initialization.  This method will fulfill locking requirements of this
        /// object and any other objects that this object has dependencies on.
        /// </summary>
        /// <param name="milliTimeout">Time to wait to obtain lock or TIMEOUT_INFINITE to wait forever.</param>
        protected sealed override void DoLock( int milliTimeout )
        {
            // Reading Controller may trigger resolution and fill SourceConnector as a side effect.
            if ( Controller == null )
            {
                throw new Exception<ProtocolExceptionArgs>( new ProtocolExceptionArgs(), "Controller is not set or is not available!" );
            }

            // The controller is locked first so that OnLocked runs with exclusive access to it.
            Controller.Lock( milliTimeout );
            OnLocked();
        }


        /// <summary>
        /// Called when the object should release it's resources.  Base transaction will handle releasing any resources added through callbacks
        /// before invoking this method.
        /// </summary>
        protected sealed override void DoUnlock()
        {
            try
            {
                // Controller.Unlock runs even if OnUnlocking throws, so the controller is never
                // left locked.
                OnUnlocking();
            }
            finally
            {
                Controller.Unlock();
            }
        }


        /// <summary>
        /// Called to invoke the primary action for this object.  In the absence of an AfterExecutionCallback by the client, the call to this
        /// method will block thread execution until completion.
        /// </summary>
        protected sealed override void DoInvoke()
        {
            // OnStarting takes the lock and checks configuration. If it throws,
            // DoProtocolOperation is skipped.
            OnStarting( new TransactionEventArgs( this ) );

            // performs the primary action
            DoProtocolOperation();
        }


        /// <summary>
        /// Called to notify one or more dependents that the action was guaranteed to execute and complete successfully without
        /// error.  Typically used in situations where value calculations ensure pre-conditions are met.  The primary method, <see cref="ProtocolHandler.
        /// DoInvoke"/>, will not execute if the pre-condition is guaranteed to fail.
        /// </summary>
        /// <param name="e">The transaction event arguments containing information about the termination state.</param>
        protected override void OnFinished( TransactionEventArgs e )
        {
            if ( HasException == false )
            {
                // Uses the controller field directly. It was set when the lock went through
                // Controller.
                controller.Status.UpdateOperationState( Enumerations.ControllerOperationState.Complete, "Operation: " + FriendlyName + " - Success" );
            }

            // The lock is released before base completion so that Finished subscribers can start
            // new operations.
            Locker.Unlock();

            base.OnFinished( e );
        }


        /// <summary>
        /// Called to notify one or more dependents that an error condition was generated by the primary action of this object.
        /// </summary>
        /// <param name="e">The transaction event arguments containing information about the termination state.</param>
        protected override void OnError( TransactionEventArgs e )
        {
            // The error is posted only if locking succeeded. A failure before the lock leaves the
            // controller's status unchanged.
            if ( Locker.IsLocked )
            {
                controller.Status.PostOperationException( this.ErrorCause, "Operation: " + FriendlyName + " - Fail" );
            }

            base.OnError( e );
        }


        /// <summary>
        /// Registers a validator keyed by the property's name. A second call for the same property
        /// replaces the first.
        /// </summary>
        protected void ApplyValidator<T>( Expression<Func<T>> property, Func<ConfigurationItem, ValidationResult> validator )
        {
            validators[ this.PropertyName( property ) ] = validator;
        }


        /// <summary>
        /// The performs the initialization of any fields that are not auto-configurable and need some cloning support.  In this default implementation,
        /// all readonly fields in each class type are copy constructed.  Only readonly tagged data is auto copied, this allow for identification of data
        /// that can be copied safety between all instances handling a transaction of the derived type.
        /// </summary>
        /// <param name="clone">The clone object, guaranteed to be of the same type as this instance.</param>
        protected override void InitializeClone( Transaction clone )
        {
            base.InitializeClone( clone );

            ProtocolHandler isolated  = (ProtocolHandler)clone;

            // Each clone gets its own dictionary, so validators bound to this instance never act
            // on the clone.
            isolated.validators = new Dictionary<string, Func<ConfigurationItem, ValidationResult>>();
            isolated.CreateValidators();
        }


        /// <summary>
        /// Copy auto-configurable property values to another protocol handler.
        /// </summary>
        protected void CopyConfigTo( ProtocolHandler other, bool validate )
        {
            // Locks this handler, then the other. Two handlers copying into each other at the same
            // time can deadlock.
            lock ( this.LockObject )
            {
                lock ( other.LockObject )
                {
                    PropertyInfo extendedPropertyInfo;
                    if ( validate == false )
                    {
                        foreach( KeyValuePair<string, PropertyInfo> item in other.ConfigurableProperties )
                        {
                            if ( this.ConfigurableProperties.TryGetValue( item.Key, out extendedPropertyInfo ) )
                            {
                                object value = extendedPropertyInfo.GetValue( this );
                                item.Value.SetValue( other, value );
                            }
                        }
                    }
                    else
                    {
                        foreach( KeyValuePair<string, PropertyInfo> item in other.ConfigurableProperties )
                        {
                            if ( this.ConfigurableProperties.TryGetValue( item.Key, out extendedPropertyInfo ) )
                            {
                                object value = extendedPropertyInfo.GetValue( this );
                                // Goes through TryConfigure, so invalid values are recorded as
                                // messages on the other handler and not thrown.
                                other.TryConfigure( item.Key, value );
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Called before the request to lock
        /// </summary>
        /// <param name="e">The event data associated with the event.</param>
        private void OnStarting( TransactionEventArgs e )
        {
            e.Raise( this, ref Starting );    // fire event

            // When this handler already has its own errors, it waits at most 1000 ms for the lock
            // and then fails. Otherwise it uses the controller's operation timeout.
            Locker.Lock( Validation.SafeValidationMessages.All( msg => msg.IsError == false || msg.Owner != this ) ?
                            Controller.GetOperationTimeout() : 1000 );

            // Checked again after locking, because errors may have been added while waiting.
            if ( Validation.SafeValidationMessages.Any( msg => msg.IsError && msg.Owner == this ) )
            {
                throw new Exception<ProtocolExceptionArgs>( new ProtocolExceptionArgs(), "Configuration errors must be resolved before execution!" );
            }

            controller.Status.UpdateOperationState( Enumerations.ControllerOperationState.Working, "Operation: " + FriendlyName );
        }


        /// <summary>
        /// Find a suitable controller to use in this protocol handler using the Context.
        /// </summary>
        /// <returns>A suitable controller from the context.</returns>
        private IController ResolveController()
        {
            var name = this.Name.TrimStart( '@' );
            // Picks the first controller that supports this handler. If none does, resolved is
            // default and both Key and source become null.
            var resolved = context.ResolveControllers( target ).FirstOrDefault( c => ( c.Key.AttachmentState == Enumerations.ControllerAttachmentState.Attached ) &&
                                                                                      c.Key.ProtocolHandlerManager.IsHandlerSupported( name, c.Value ) );

            source = resolved.Value;
            return resolved.Key;
        }


        /// <summary>
        /// Clean up any validation objects that came from this instance.
        /// </summary>
        private void ChangeValidationContext()
        {
            if ( this.validation != null )
            {
                // Only messages owned by this instance are removed. Other owners' messages in the
                // same provider stay.
                var myMessages = validation.SafeValidationMessages.Where( e => e.Owner == this).ToList();
                foreach ( var item in myMessages )
                {
                    validation.RemoveMessage( item );
                }

                validation = null;
            }
        }


        /// <summary>
        /// Fulfill the requirement to create the validation function dictionary.
        /// </summary>
        protected abstract void CreateValidators();
    }
}
