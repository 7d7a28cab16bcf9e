/*
 * When the transaction runs, it sets a resolved device parameter to Data, either as a whole or one
 * page, under the parameter's write access; Data is read and written under the transaction's lock.
 */
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters {
  public abstract class SetParameterTransactionBase<T> : ParameterTransactionBase<T>
    where T : IEquatable<T> {
    private T data;

    [TransactionProperties( IsScriptable = true, ScriptOrder = 1, HelpText = "The value to set.")]
    public virtual T Data {
      get {
        lock( this.LockObject) {
          return this.data;
        }
      } // get

      set {
        lock( this.LockObject) {
          this.data = value;
        }
      } // set

    } // Data

    protected override void DoInvoke() {
      // The parameter is resolved before its access control is taken.
      this.ResolveParameter();

      // A negative PageIndex (the default is -1) sets the parameter's full Data instead of a
      // single page.
      using( this.Parameter.AccessControl.GetAccess( AccessLevel.Write)) {
        if( this.Parameter is IPagedDeviceParameter<T> pagedParameter && this.PageIndex >= 0) {
          pagedParameter.TrySetData( this.PageIndex, this.Data, out _);
        } else {
          this.Parameter.Data = this.Data;
        }
      }
    } // DoInvoke

    /// <summary>
    /// A clone carries over the value to set along with the base state.
    /// </summary>
    protected override void InitializeClone( Transaction clone) {
      base.InitializeClone( clone);
      ((SetParameterTransactionBase<T>) clone).Data = this.Data;
    } // InitializeClone

  } // SetParameterTransactionBase

} // DortaTor.Csa.Evaluation.Devices.Parameters
