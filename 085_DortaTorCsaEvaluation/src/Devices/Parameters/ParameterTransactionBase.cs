/*
 * Base for transactions that act on one typed parameter, named by a scriptable ParameterId and an
 * optional PageIndex and resolved against a Context object. Parameter and context are held through
 * weak references, so the transaction does not keep them alive. When the cached parameter has been
 * collected or cleared by a new id, ResolveParameter looks it up again through the context's
 * parameter collection. Properties are read and written under LockObject.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
namespace DortaTor.Csa.Evaluation.Devices.Parameters {
  public abstract class ParameterTransactionBase<T> : Transaction, IContextAware where T : IEquatable<T> {
    /// <summary>
    /// Once its target is collected, Context reads null. The parameter reference behaves the same
    /// way.
    /// </summary>
    private WeakReference context = new WeakReference( null);
    /// <summary>
    /// -1 means no page is selected.
    /// </summary>
    private int index = -1;
    private string parameterId;
    private WeakReference parameter = new WeakReference( null);

    protected ParameterTransactionBase() : base( true) {
    }

    public IObjectNode Context {
      get {
        lock( this.LockObject) {
          return this.context.Target as IObjectNode;
        }
      } // get

      set {
        lock( this.LockObject) {
          this.context.Target = value;
        }
      } // set

    } // Context

    [TransactionProperties( IsScriptable = true, ScriptOrder = 0, HelpText = "The parameter name.")]
    public string ParameterId {
      get {
        lock( this.LockObject) {
          return this.parameterId;
        }
      } // get

      set {
        lock( this.LockObject) {
          this.parameterId = value;
          // Changing the id drops the cached parameter, so the next ResolveParameter looks up the
          // new id.
          this.parameter.Target = null;
        }
      } // set

    } // ParameterId

    [TransactionProperties( IsScriptable = true, ScriptOrder = 99, DefaultValue = "-1", HelpText = "The page index.")]
    public int PageIndex {
      get {
        lock( this.LockObject) {
          return this.index;
        }
      } // get

      set {
        lock( this.LockObject) {
          this.index = value;
        }
      } // set

    } // PageIndex

    public IDeviceParameter<T> Parameter {
      get {
        lock( this.LockObject) {
          return this.parameter.Target as IDeviceParameter<T>;
        }
      } // get

      set {
        lock( this.LockObject) {
          if( value != null) {
            // The id is set first because its setter clears the cached target, which is assigned
            // right after.
            this.ParameterId = value.UniqueId;
          }

          // An indexed parameter is stored as its underlying paged parameter plus its index, so
          // reads take the paged path for that page. Assigning null clears the target but keeps
          // the previous id.
          if( value is IndexedDeviceParameter<T> indexed) {
            this.parameter.Target = indexed.PagedParameter;
            this.PageIndex = indexed.Index;
          } else {
            this.parameter.Target = value;
          }
        }
      } // set

    } // Parameter

    protected void ResolveParameter() {
      // Lookup runs only when no parameter is cached.
      if( this.Parameter == null) {
        if( string.IsNullOrEmpty( this.ParameterId)) {
          throw new InvalidOperationException("The parameter id must be specified");
        }

        IDeviceParameter p = null;
        IDeviceParameterCollection parameters = null;

        // A parameterized object node's collection is preferred. A device's parameters are used
        // only when that gives nothing.
        this.Context.RunIfType<IParameterizedObjectNode>( parameterizedObject => {
          parameters = parameterizedObject.Parameters;
        });

        if( parameters == null) {
          this.Context.RunIfType<IDevice>( device => {
            parameters = device.Parameters;
          });
        }

        if( parameters == null) {
          throw new InvalidOperationException("Context must be a valid device or other parameterized object");
        }

        // The lookup ignores case and tries the plain, virtual-prefixed and vector-prefixed ids.
        p = parameters.FindParameter( this.ParameterId, true);
        if( p == null) {
          throw new InvalidOperationException( $"Parameter \"{this.ParameterId}\" does not exist for {this.Context.Name}");
        }

        // Assigning through the setter unwraps an indexed parameter. The as-cast gives null for a
        // parameter of another type, which is reported just below.
        this.Parameter = p as IDeviceParameter<T>;
        if( this.Parameter == null) {
          throw new InvalidOperationException( $"Parameter \"{this.ParameterId}\" is not of type {typeof(T)}");
        }
      }
    } // ResolveParameter

    protected override void InitializeClone( Transaction clone) {
      var typedClone = (ParameterTransactionBase<T>) clone;
      // New weak references keep the clone's targets apart from this instance's references.
      // parameterId is written to the field because the property setter would clear the parameter
      // just copied.
      typedClone.context = new WeakReference( this.Context);
      typedClone.parameter = new WeakReference( this.Parameter);
      typedClone.parameterId = this.ParameterId;
      typedClone.PageIndex = this.PageIndex;
    } // InitializeClone

  } // ParameterTransactionBase

} // DortaTor.Csa.Evaluation.Devices.Parameters
