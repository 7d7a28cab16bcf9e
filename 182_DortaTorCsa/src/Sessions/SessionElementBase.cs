using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Xml.Linq;



namespace DortaTor.Csa.Sessions
{
    /// <summary>
    /// Represents a base class for session elements.
    /// </summary>
    public abstract class SessionElementBase : ISessionElement
    {
        private readonly string uniqueId;
        private readonly int index;
        private bool isOpen;
        private bool hasChanged;

        /// <summary>
        /// Collects validation messages raised while this element was loaded; the root element
        /// flattens these across all its elements.
        /// </summary>
        public IList<ValidationMessage> LoadErrors { get; } = new List<ValidationMessage>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionElementBase"/> class.
        /// </summary>
        /// <param name="uniqueId">A unique session element identifier.</param>
        /// <param name="index">A unique session element index. May be used to define open order.</param>
        protected SessionElementBase(string uniqueId, int index)
        {
            // Identifier is matched against the "Id" attribute of a stored element by the session
            // root, so it must stay stable across saves.
            this.uniqueId = uniqueId;
            this.index = index;
        }

        /// <inheritdoc />
        public event EventHandler StateChanged;

        /// <inheritdoc />
        public bool HasChanged
        {
            get => hasChanged;
            protected set
            {
                // Raises StateChanged only on an actual transition, so repeated sets of the same
                // value never notify.
                if (value != hasChanged)
                {
                    hasChanged = value;
                    OnNotifyStateChanged();
                }
            }
        }

        /// <inheritdoc />
        public bool IsOpen => isOpen;

        /// <inheritdoc />
        public string UniqueId => uniqueId;

        /// <inheritdoc />
        public int Index => index;

        /// <inheritdoc />
        /// <exception cref="InvalidOperationException">The session element is in a closed state.</exception>
        public void Close()
        {
            if (isOpen)
            {
                // Back-end close runs before the flags change; if it throws, the element stays
                // open and can be closed again.
                DoClose();
                isOpen = false;
                // Assigned through the field, not the property, so closing never raises
                // StateChanged.
                hasChanged = false;
            }
            else
            {
                throw new InvalidOperationException("Session element must be opened in order to close.");
            }
        }

        /// <inheritdoc />
        /// <exception cref="InvalidOperationException"> The session element is in an open state.</exception>
        public void Open()
        {
            // Opening twice throws rather than resetting, so callers must close first.
            if (isOpen == false)
            {
                DoNew();
                isOpen = true;
                // A freshly created element starts unchanged, without raising StateChanged.
                hasChanged = false;
            }
            else
            {
                throw new InvalidOperationException("Session element must not be in an open state in order to open.");
            }
        }

        /// <inheritdoc />
        /// <exception cref="InvalidOperationException">The session element is in an open state.</exception>
        public void Open(XElement element)
        {
            // Null is rejected before the open-state check, so a null element fails even when
            // already open.
            element.AssertParameterNotNull("element");
            if (isOpen == false)
            {
                try
                {
                    // The open flag is set only after DoOpen succeeds, so a failed load leaves the
                    // element closed.
                    DoOpen(element);
                    isOpen = true;
                    hasChanged = false;
                }
                catch
                {
                    TraceLogger.WriteLine("Session Error: Could not open session element " + UniqueId);
                    // Lets the subclass release anything partly loaded; the original exception is
                    // rethrown afterwards.
                    DoClose();
                    throw;
                }
            }
            else
            {
                throw new InvalidOperationException("Session element must not be in an open state in order to open.");
            }
        }

        /// <inheritdoc />
        /// <exception cref="InvalidOperationException">The session element is in a closed state.</exception>
        public void Save(XElement element)
        {
            element.AssertParameterNotNull("element");
            if (isOpen)
            {
                // The changed flag clears only when DoSave returns without throwing.
                DoSave(element);
                HasChanged = false;
            }
            else
            {
                throw new InvalidOperationException("Session element must be opened in order to save.");
            }
        }

        /// <summary>
        /// Performs back-end close of session item.
        /// </summary>
        /// <summary>
        /// Marks the element changed again after a save that only copied it.
        /// </summary>
        internal void KeepChanged()
        {
            HasChanged = true;
        }

        protected abstract void DoClose();

        /// <summary>
        /// Performs back-end new or initial open of session item.
        /// </summary>
        protected abstract void DoNew();

        /// <summary>
        /// Performs back-end open of session item.
        /// </summary>
        /// <param name="element">A session root element loaded from persistent storage.</param>
        protected abstract void DoOpen(XElement element);

        /// <summary>
        /// Performs back-end save of session item.
        /// </summary>
        /// <param name="element">A session root element for persistent storage.</param>
        protected abstract void DoSave(XElement element);

        /// <summary>
        /// Notifies a state change.
        /// </summary>
        protected void OnNotifyStateChanged()
        {
            // Uses a new empty EventArgs for each notification.
            OnNotifyStateChanged(new EventArgs());
        }

        /// <summary>
        /// Notifies a state change.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> to be raised.</param>
        protected virtual void OnNotifyStateChanged(EventArgs e)
        {
            e.Raise(this, ref StateChanged);
        }
    }
}
