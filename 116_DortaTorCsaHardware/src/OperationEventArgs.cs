/*
 * Immutable event data pairing a ControllerOperationState with a message; SimpleOperationMonitor
 * creates one for each state update or posted exception and hands it to OperationStateChanged
 * subscribers.
 */
using System;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.Hardware
{
    public class OperationEventArgs : EventArgs
    {
        ControllerOperationState state;
        string message;

        public OperationEventArgs(ControllerOperationState state, string message)
        {
            this.message = message;
            this.state = state;
        }

        public ControllerOperationState State
        {
            get { return state; }
        }

        public string Message
        {
            get { return message; }
        }
    }
}
