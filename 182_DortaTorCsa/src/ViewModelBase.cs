using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa
{
    /// <summary>
    /// Represents a base class for default implementation of view model classes.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        #region Fields

        /// <summary>
        /// Created lazily by the Validation getter. It is null until first use and again after the
        /// path changes.
        /// </summary>
        private ValidationMessageProvider? validation;
        private string validationPath = string.Empty;
        private bool disposed;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelBase"/> class.
        /// </summary>
        protected ViewModelBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelBase"/> class with the specified validation path.
        /// </summary>
        /// <param name="validationPath">The validation path to use for the view model.</param>
        protected ViewModelBase(string validationPath)
        {
            // Plain assignment: no notification is raised and no messages are moved.
            this.validationPath = validationPath;
        }

        #region Finalizer

        /// <summary>
        ///  Deconstructs the <see cref="ViewModelBase"/> class.
        /// </summary>
        ~ViewModelBase()
        {
            // The finalizer passes false, so message cleanup happens only through Dispose().
            Dispose(false);
        }

        #endregion

        #region Events.

        /// <summary>
        /// Occurs when a public property or an object that this object contains has changed.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the path for validation messages. All validation messages with this path will be included in the Error and Summary properties
        /// and will be viewable by the data binding UI editors in the editor.
        /// </summary>
        public virtual string ValidationPath
        {
            get
            {
                return validationPath;
            }

            set
            {
                // The comparison ignores case, so changing only the casing counts as no change and
                // the stored text keeps its old casing.
                if(!validationPath.EqualsOrdinal(value, true))
                {
                    // Captured before clearing so the messages can be moved out of the old
                    // provider.
                    var oldValidation = validation;
                    validationPath = value;
                    // Clearing makes the next Validation access open a provider for the new path.
                    validation = null;

                    if(oldValidation != null && !oldValidation.Path.Equals(value, StringComparison.OrdinalIgnoreCase))
                    {
                        // ToList takes a snapshot first, because RemoveMessage changes the
                        // collection being iterated. Only messages owned by this instance move.
                        oldValidation.SafeValidationMessages.Where(vm => Equals(vm.Owner)).ToList().ForEach(m =>
                        {
                            oldValidation.RemoveMessage(m);
                            // The first message added here opens the provider for the new path
                            // through the Validation getter.
                            Validation.AddMessage(this, m.Name, m.MessageType, m.MessageCode, m.Message);
                        });
                    }

                    OnPropertyChanged(nameof(ValidationPath));
                }
            }
        }

        /// <summary>
        /// Gets the validation message provider.
        /// </summary>
        public ValidationMessageProvider Validation
        {
            get
            {
                // Any access to Error or the indexer opens a provider, even when nothing else has.
                return validation ?? (validation = ValidationMessageService.OpenProvider(validationPath));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the view model contains at least one error.
        /// </summary>
        public bool HasError
        {
            get
            {
                // Unlike Error, this never opens a provider. Before one exists the answer is
                // false. Only Error-type messages owned by this instance count.
                return validation != null && validation.SafeValidationMessages.Any(m => Equals(m.Owner) && m.MessageType == ValidationMessageType.Error);
            }
        }
        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Gets the summary of all validation messages as on string.
        /// </summary>
        public virtual string Error
        {
            get
            {
                // Joined with "\r\n", not Environment.NewLine.
                return string.Join("\r\n", Validation.ErrorSummary(this));
            }
        }

        /// <summary>
        /// Gets the summary of all validation messages for the property specified in <paramref name="columnName"/>.
        /// </summary>
        /// <param name="columnName">The name of the property to get validation messages for.</param>
        public virtual string this[string columnName]
        {
            get
            {
                return Validation.ErrorSummary(this, columnName);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Releases all resources used by this <see cref="ViewModelBase"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization afterwards stops the finalizer from running Dispose(false)
            // later.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Lets validation code refresh bindings to Error without exposing OnPropertyChanged.
        /// </summary>
        internal void OnErrorChanged()
        {
            OnPropertyChanged(nameof(Error));
        }
        #endregion

        #region Protected Properties

        /// <summary>
        /// Sets the value of a property and raises <see cref="PropertyChanged"/>.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="propertyValue">A reference to the private member variable cachedList the property.</param>
        /// <param name="newValue">The new value that will be assigned to the private member if the property changes.</param>
        /// <param name="propertyName">The name of the property that is changing.</param>
        /// <returns>true if the value of the property changed and <see cref="PropertyChanged"/> was raised, otherwise false.</returns>
        protected virtual bool SetPropertyValue<T>(ref T propertyValue, T newValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // object.Equals boxes value types and uses any overridden Equals. Two nulls count as
            // equal, so no event is raised.
            if(Equals(propertyValue, newValue))
            {
                return false;
            }

            propertyValue = newValue;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Sets the value of a property to a specific value and raises <see cref="PropertyChanged"/> based on the return value of an action.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="propertyValue">The private member variable cachedList the property.</param>
        /// <param name="newValue">The new value that will be assigned to the private member if the property changes.</param>
        /// <param name="propertyName">The name of the property that is changing.</param>
        /// <param name="action">An action that will be performed after the value is changed, but before the <see cref="PropertyChanged"/> event is raised.</param>
        /// <returns>true if the value of the property changed and <see cref="PropertyChanged"/> was raised, otherwise false.</returns>
        protected virtual bool SetPropertyValueAfterAction<T>(ref T propertyValue, T newValue, string propertyName, Action? action)
        {
            if(Equals(propertyValue, newValue))
            {
                return false;
            }

            // Assigned before the action runs so the action sees the new value.
            propertyValue = newValue;

            try
            {
                action?.Invoke();
            }
            finally
            {
                // The event is raised even if the action throws. The exception then propagates,
                // and the new value stays assigned.
                OnPropertyChanged(propertyName);
            }

            return true;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases the allocated resources used by this <see cref="ViewModelBase"/>.
        /// </summary>
        /// <param name="disposing">Specifies if <see cref="Dispose"/> called the method.</param>
        protected virtual void Dispose(bool disposing)
        {
            if(!disposed & disposing && validation != null && !Environment.HasShutdownStarted)
            {
                // Only messages owned by this instance are removed. ToList snapshots them first
                // because RemoveMessage changes the collection.
                validation.SafeValidationMessages.Where(vm => Equals(vm.Owner)).ToList().ForEach(m =>
                {
                    validation.RemoveMessage(m);
                });
                validation = null;
                disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Raises the PropertyChanged event, notifies validation of logical property changes. This method must be called whenever a
        /// UI property is updated and partners are to be notified and validation messages evaluated if the validation needs
        /// to be reran.
        /// </summary>
        /// <param name="propertyName">The name of the property changed.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raised synchronously on the calling thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [Obsolete("Method obsolete, use OnPropertyChanged that passes property name as string or SetPropertyValue instead.")]
        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            OnPropertyChanged(this.PropertyName(propertyExpression));
        }
    }
}
