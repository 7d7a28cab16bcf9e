/*
 * Controls whether a DeviceParameterBindingCollection is active. Callers can disable, enable and
 * refresh it directly, or suspend it through disposable tokens. Suspensions nest: the first token
 * disables the bindings, later tokens are only added to the list, and disposing the last one
 * re-enables and refreshes the bindings. While any token is outstanding, direct enable and disable
 * calls throw, and a collection swapped in through UpdateBindings is disabled straight away. A
 * single lock on the token list guards every step.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
namespace DortaTor.Csa.Evaluation.Devices.Parameters {
  public class BindingsManager : IBindingsManager {
    private readonly List<SuspendedBindingsToken> suspendedBindingsTokens = 
        new List<SuspendedBindingsToken>();
    private DeviceParameterBindingCollection bindings;

    public BindingsManager(DeviceParameterBindingCollection bindings) =>
        this.bindings = bindings;

    public void DisableBindings() {
      lock(this.suspendedBindingsTokens) {
        // Direct toggling is refused while a suspension is active, because disposing the last
        // token re-enables the bindings and would undo the change.
        if( this.suspendedBindingsTokens.Any()) {
          throw new InvalidOperationException("Cannot disable bindings as they have been suspended!");
        }

        this.bindings.DisableBindings();
      }
    } // DisableBindings

    public void EnableBindings() {
      lock(this.suspendedBindingsTokens) {
        if( this.suspendedBindingsTokens.Any()) {
          throw new InvalidOperationException("Cannot disable bindings as they have been suspended!");
        }

        this.bindings.EnableBindings();
      }
    } // EnableBindings

    public void RefreshBindings() =>
        this.bindings.RefreshBindings();

    public IDisposable SuspendBindings() {
      lock( this.suspendedBindingsTokens) {
        // Only the first suspension disables the bindings. It runs while the list is still empty,
        // so the guard in DisableBindings passes, and the re-entrant lock allows the nested call.
        if( !this.suspendedBindingsTokens.Any()) {
          this.DisableBindings();
        }

        // When the token is disposed, it calls back into DisposeBindingSuspender with itself.
        var token = new SuspendedBindingsToken(this.DisposeBindingSuspender);
        this.suspendedBindingsTokens.Add(token);
        return token;
      }
    } // SuspendBindings

    internal void UpdateBindings( DeviceParameterBindingCollection bindings) {
      bindings.AssertNotNull("bindings");

      lock( this.suspendedBindingsTokens) {
        this.bindings = bindings;

        // Keeps the new collection in the same suspended state the old one was in.
        if( this.suspendedBindingsTokens.Any()) {
          this.bindings.DisableBindings();
        }
      }
    } // UpdateBindings

    private void DisposeBindingSuspender( SuspendedBindingsToken token) {
      lock( this.suspendedBindingsTokens) {
        this.suspendedBindingsTokens.Remove(token);

        // Bindings are enabled only once the list is empty, so the guard in EnableBindings passes.
        // The refresh that follows brings the bindings up to date.
        if( !this.suspendedBindingsTokens.Any()) {
          this.EnableBindings();
          this.RefreshBindings();
        }
      }
    } // DisposeBindingSuspender

  } // BindingsManager

} // DortaTor.Csa.Evaluation.Devices.Parameters
