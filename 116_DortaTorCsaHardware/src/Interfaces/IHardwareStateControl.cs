/*
 * Describes a hardware state object that reports its current state and raises StateChanged. It
 * pairs capability flags with operations for checking, resetting, polling and auto-apply, and
 * AllowStatePolling is its only settable property.
 */
using System;
using DortaTor.Csa.Hardware.Enumerations;

namespace DortaTor.Csa.Hardware.Interfaces
{
    public interface IHardwareStateControl
    {
        event EventHandler<EventArgs> StateChanged;

        HardwareState CurrentState { get; }

        bool CanCheckState { get; }
        bool CanReset { get; }
        bool CanAutoApply { get; }
        bool AllowStatePolling { get; set; }
        bool IsPollingState { get; }
        bool IsAutoApplyActive { get; }

        void CheckState();
        void Reset();

        void StartPollingState();
        void StopPollingState();

        void ActivateAutoApply();
        void DeactivateAutoApply();
    }
}
