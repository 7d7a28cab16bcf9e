/*
 * Immutable event data carrying a controller and the ControllerAttachmentState it reported; both
 * are set once in the constructor, exposed read-only and never checked for null.
 */
using System;

using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.Hardware
{
    public class AttachmentEventArgs : EventArgs
    {
        ControllerAttachmentState eventState;
        IController controllerSource;

        public AttachmentEventArgs(ControllerAttachmentState state, IController interC)
        {
            controllerSource = interC;
            eventState = state;
        }

        public IController ControllerSource
        {
            get { return controllerSource; }
        }

        public ControllerAttachmentState EventState
        {
            get { return eventState; }
        }
    }
}
