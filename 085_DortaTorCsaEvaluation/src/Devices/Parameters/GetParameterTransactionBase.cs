/*
 * A transaction that reads a parameter's current value into Result, which GetResult returns as a
 * single-value response item. DoInvoke clears the old result, resolves the parameter through the
 * base class, and then reads either one page or the whole value while holding read access.
 */
using DortaTor.Csa.Remoting;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters {
  public abstract class GetParameterTransactionBase<T> : ParameterTransactionBase<T>, ITransactionResult<T>, ISerializableResultTransaction
    where T : IEquatable<T> {
    private T result;

    public T Result {
      get {
        lock( this.LockObject) {
          return this.result;
        }
      } // get

      private set {
        lock( this.LockObject) {
          this.result = value;
        }
      } // set

    } // Result

    public virtual IResponseItem GetResult() {
      lock( this.LockObject) {
        // A null Result, which is possible only for reference types, is reported as the text
        // "null".
        return this.Result == null ? new SingleValueResultItem( "null") : new SingleValueResultItem( this.Result.ToString());
      }
    } // GetResult

    protected override void DoInvoke() {
      // Result is cleared first, so a failed resolve leaves no value from an earlier run.
      this.Result = default( T);
      this.ResolveParameter();

      using( this.Parameter.AccessControl.GetAccess( AccessLevel.Read)) {
        // A non-negative PageIndex on a paged parameter reads that page at software level.
        // Otherwise, including with the default of -1, the plain Data is read.
        if( this.Parameter is IPagedDeviceParameter<T> pagedParameter && this.PageIndex >= 0) {
          this.Result = pagedParameter.GetData( this.PageIndex, DeviceDataLevel.Software);
        } else {
          this.Result = this.Parameter.Data;
        }
      }
    } // DoInvoke

  } //  GetParameterTransactionBase

} // DortaTor.Csa.Evaluation.Devices.Parameters
