/*
 * Stores validation findings and groups them by a path string. ValidationResult is a fixed triple
 * of type, code and message. ValidationMessage adds a weakly held owner, a property name, the
 * provider path and a creation time. ValidationMessageProvider keeps an observable list of
 * messages for one path, adds and removes them by owner and property name (compared ordinally,
 * ignoring case), and notifies ViewModelBase owners through OnErrorChanged after changes.
 * ValidationMessageService keeps a static registry of providers, reusing one per path on open and
 * dropping it on close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Validation
{
    [Serializable]
    public class ValidationResult
    {
        /// <summary>
        /// Only the constructor sets these fields; the four Is* flags below are computed from the
        /// stored type.
        /// </summary>
        readonly ValidationMessageType type;
        readonly ValidationMessageCode code;
        readonly string message;
        public ValidationResult(ValidationMessageType type, ValidationMessageCode code, string message)
        {
            this.type = type;
            this.code = code;
            this.message = message;
        }

        /// <summary>
        /// Returns one shared instance with type None, code Unspecified and an empty message, so
        /// AddMessage stores nothing for it.
        /// </summary>
        public static ValidationResult Success => Successful;

        static readonly ValidationResult Successful = new ValidationResult(ValidationMessageType.None, ValidationMessageCode.Unspecified, string.Empty);

        public ValidationMessageType MessageType => type;

        public ValidationMessageCode MessageCode => code;

        public string Message => message;

        /// <summary>
        /// Each flag compares the stored type with one enum value, so Success reports IsNone and
        /// none of the others.
        /// </summary>
        public bool IsError
        {
            get { return type == ValidationMessageType.Error; }
        }

        public bool IsWarning
        {
            get { return type == ValidationMessageType.Warning; }
        }

        public bool IsInformational
        {
            get { return type == ValidationMessageType.Informational; }
        }

        public bool IsNone
        {
            get { return type == ValidationMessageType.None; }
        }
    }

    public class ValidationMessage : ValidationResult
    {
        /// <summary>
        /// The owner is checked before anything is stored, so a null owner stops construction even
        /// when the message is empty.
        /// </summary>
        public ValidationMessage(string path, object owner, string name, ValidationMessageType type, ValidationMessageCode code, string message)
            : base(type, code, message)
        {
            owner.AssertParameterNotNull("owner");

            // Only a weak reference is kept, so a message does not keep its owner alive. After
            // collection, Owner returns null and owner-based filters in the provider no longer
            // match the message.
            this.owner = new WeakReference(owner);

            // Keeps the last dot-separated segment of ComponentName; for example, "A.B.Customer"
            // becomes "Customer". AddError can overwrite it later.
            OwnerDisplayName = owner.ComponentName().Split('.').Last();
            // PropertyDisplayName starts as the raw property name. Name stays fixed and is the
            // value that clears and summaries compare against.
            PropertyDisplayName = Name = name;
            Path = path;
        }

        /// <summary>
        /// Copies type, code and message from an existing result, such as one produced by a
        /// validator.
        /// </summary>
        public ValidationMessage(string path, object owner, string name, ValidationResult result)
            : this(path, owner, name, result.MessageType, result.MessageCode, result.Message)
        {
        }

        readonly WeakReference owner;

        public string Path { get; private set; }

        public object Owner => owner.Target;

        /// <summary>
        /// Set once, from local time, when the message is created.
        /// </summary>
        public DateTime Timestamp { get; } = DateTime.Now;

        public string OwnerDisplayName { get; internal set; }

        public string Name { get; private set; }

        public string PropertyDisplayName { get; internal set; }
    }

    public class ValidationMessageProvider
    {
        public ValidationMessageProvider(string path)
        {
            this.path = path;
            // The read-only view below wraps this same list, so consumers see every add and remove
            // but cannot change the list themselves.
            messages = new UISafeObservableCollection<ValidationMessage>();
            validationMessages = new ReadOnlyObservableCollection<ValidationMessage>(messages);
        }

        readonly string path;

        public string Path => path;
        
        readonly UISafeObservableCollection<ValidationMessage> messages;
        
        readonly ReadOnlyObservableCollection<ValidationMessage> validationMessages;

        public ReadOnlyObservableCollection<ValidationMessage> ValidationMessages => validationMessages;

        /// <summary>
        /// Every query and clear in this class filters this sequence instead of the read-only view.
        /// </summary>
        public IEnumerable<ValidationMessage> SafeValidationMessages => messages.GetCurrentItems();

        /// <summary>
        ///   Returns error messages for specified object. If there is no error message, returns an empty string.
        /// </summary>

        public string ErrorSummary(object owner)
        {
            // A null owner returns null, not the empty string promised above, so callers must
            // handle both.
            if (owner == null)
                return null;

            var errors = SafeValidationMessages.Where(m => owner.Equals(m.Owner) && m.MessageType == ValidationMessageType.Error);
            // Duplicate texts are merged before joining with CRLF. For example, errors "Required",
            // "Required" and "Too long" give "Required\r\nToo long".
            return string.Join("\r\n", errors.Select(m => m.Message).Distinct());
        }

        /// <summary>
        ///   Returns error messages for specified property. If there is no error message, returns an empty string.
        /// </summary>

        public string ErrorSummary(object owner, string propertyName)
        {
            if (owner == null)
                return null;

            // A property name is matched ordinally, ignoring case, so "Name" and "name" select the
            // same messages.
            var errors = SafeValidationMessages.Where(m => owner.Equals(m.Owner) && 
                                                     m.MessageType == ValidationMessageType.Error && m.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase));
            return string.Join("\r\n", errors.Select(m => m.Message).Distinct());
        }

        /// <summary>
        ///   Returns error messages for specified property. If there is no error message, returns an empty string.
        /// </summary>
        public string ErrorSummary<T>(Expression<Func<T>> propertyExpression)
        {
            // Passes on the owner and name that PropertyOwner and PropertyName take from the
            // expression.
            return ErrorSummary(this.PropertyOwner(propertyExpression), this.PropertyName(propertyExpression));
        }
        
        /// <summary>
        ///   Removes all validation errors.
        /// </summary>
        public void ClearErrors()
        {
            // Only Error entries are collected; warnings and informational messages stay in the
            // list.
            var removedEntries = SafeValidationMessages.Where(m => m.MessageType == ValidationMessageType.Error).ToList();
            // Owners are collected before removal so that each one is notified once, after all
            // removals. An owner whose weak reference has died shows up as null, and
            // OnErrorChanged ignores it.
            var affectedOwners = removedEntries.Select(m => m.Owner).Distinct().ToList();

            // Analyzers that share this provider clear it from parallel analysis jobs; a removal finds the index
            // of its entry before it removes it, so removals are taken one at a time.
            lock (messages) removedEntries.ForEach(e => messages.Remove(e));
            affectedOwners.ForEach(OnErrorChanged);
        }

        /// <summary>
        ///   Removes all validation messages for specified object.
        /// </summary>
        public void ClearErrors(object owner)
        {
            if (owner == null)
                return;

            // Unlike the property overload, this removes messages of every type for the owner, yet
            // still sends a single OnErrorChanged.
            var removedEntries = SafeValidationMessages.Where(m => owner.Equals(m.Owner)).ToList();
            // Nothing is locked and no one is notified when the owner has no messages.
            if (removedEntries.Any())
            {
                lock (messages) removedEntries.ForEach(e => messages.Remove(e));
                OnErrorChanged(owner);
            }
        }

        /// <summary>
        ///   Removes all validation errors for specified property.
        /// </summary>
        public void ClearErrors(object owner, string propertyName)
        {
            if (owner == null)
                return;

            // Only Error entries for this owner and property are removed; other types on the same
            // property stay.
            var removedEntries = SafeValidationMessages.Where(m => m.MessageType == ValidationMessageType.Error && 
                                                             owner.Equals(m.Owner) && m.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (removedEntries.Any())
            {
                lock (messages) removedEntries.ForEach(e => messages.Remove(e));
                OnErrorChanged(owner);
            }
        }

        /// <summary>
        ///   Removes all validation errors for specified property.
        /// </summary>
        public void ClearErrors<T>(Expression<Func<T>> propertyExpression)
        {
            ClearErrors(this.PropertyOwner(propertyExpression), this.PropertyName(propertyExpression));
        }

        /// <summary>
        ///   Removes all validation messages for specified property.
        /// </summary>
        public void ClearMessages(object owner, string propertyName)
        {
            if (owner == null)
                return;

            // Removes every type for the property but raises the same error notification as
            // ClearErrors.
            var removedEntries = SafeValidationMessages.Where(m => owner.Equals(m.Owner) && m.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (removedEntries.Any())
            {
                lock (messages) removedEntries.ForEach(e => messages.Remove(e));
                OnErrorChanged(owner);
            }
        }


        /// <summary>
        ///   Removes all validation messages of specified type for specified property.
        /// </summary>
        public void ClearMessagesForOwner(ValidationMessageType type, object owner, string propertyName)
        {
            if (owner == null)
                return;

            // Filters on the given type, but the owner is notified whatever that type is.
            var removedEntries = SafeValidationMessages.Where(m => m.MessageType == type &&
                                                             owner.Equals(m.Owner) && m.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (removedEntries.Any())
            {
                lock (messages) removedEntries.ForEach(e => messages.Remove(e));
                OnErrorChanged(owner);
            }
        }

        /// <summary>
        ///   Removes all validation messages for specified property.
        /// </summary>
        public void ClearMessages<T>(Expression<Func<T>> propertyExpression)
        {
            ClearMessages(this.PropertyOwner(propertyExpression), this.PropertyName(propertyExpression));
        }

        /// <summary>
        ///   Removes specified validation message.
        /// </summary>
        public void RemoveMessage(ValidationMessage message)
        {
            // A message that is not in the list is ignored, with no notification.
            if (messages.Contains(message))
            {
                messages.Remove(message);
                
                // Removing a warning or informational message does not notify the owner.
                if (message.MessageType == ValidationMessageType.Error)
                    OnErrorChanged(message.Owner);
            }
        }

        /// <summary>
        ///   Adds new validation message.
        /// </summary>
        public ValidationMessage AddMessage(object owner, string propertyName, 
            ValidationMessageType type, ValidationMessageCode code, string message)
        {
            return AddMessage(owner, propertyName, new ValidationResult(type, code, message));
        }

        /// <summary>
        ///   Adds new validation results.
        /// </summary>
        public ValidationMessage AddMessage(ValidationMessage msg)
        {
            // A message with a null or empty text is returned but never stored, so the caller
            // still gets an object that is not in the list.
            if (!string.IsNullOrEmpty(msg.Message))
            {
                messages.Add(msg);

                if (msg.MessageType == ValidationMessageType.Error)
                    OnErrorChanged(msg.Owner);
            }

            return msg;
        }

        /// <summary>
        ///   Adds new validation message for specified property.
        /// </summary>
        public ValidationMessage AddMessage(object owner, string propertyName, ValidationResult result)
        {
            // The provider's own path is stamped on the message. Construction happens before the
            // empty-text check, so a null owner fails even for empty messages.
            var msg = new ValidationMessage(path, owner, propertyName, result);

            if (!string.IsNullOrEmpty(msg.Message))
            {
                messages.Add(msg);
                // Only errors notify the owner; warnings and informational messages are stored
                // silently.
                if (result.MessageType == ValidationMessageType.Error)
                    OnErrorChanged(owner);
            }
            return msg;
        }

        /// <summary>
        ///   Adds new validation message for specified property.
        /// </summary>
        public ValidationMessage AddMessage<T>(Expression<Func<T>> propertyExpression, 
            ValidationMessageType type, ValidationMessageCode code, string message)
        {
            var owner = this.PropertyOwner(propertyExpression);
            var propertyName = this.PropertyName(propertyExpression);
            // Routes through the ValidationResult overload, so the empty-text and
            // error-notification rules above apply.
            return AddMessage(owner, propertyName, type, code, message);
        }

        /// <summary>
        ///   Adds new error message for specified property.
        /// </summary>
        public ValidationMessage AddError(object owner, string propertyName, ValidationMessageCode code, string message)
        {
            return AddMessage(owner, propertyName, ValidationMessageType.Error, code, message);
        }

        /// <summary>
        ///   Adds specified validation message.
        /// </summary>

        public ValidationMessage AddError(ValidationMessage msg)
        {
            // The message's own type is kept, so a non-error message passed here is stored as that
            // type and does not notify.
            return AddMessage(msg);
        }

        /// <summary>
        ///   Adds new error message for specified property.
        /// </summary>

        public ValidationMessage AddError<T>(Expression<Func<T>> propertyExpression, ValidationMessageCode code, string message)
        {
            var owner = this.PropertyOwner(propertyExpression);
            var propertyName = this.PropertyName(propertyExpression);
            var messageNew = AddError(owner, propertyName, code, message);

            return messageNew;
        }

        /// <summary>
        ///   Adds new error message for specified property.
        /// </summary>
        public ValidationMessage AddError<T>(Expression<Func<T>> propertyExpression, ValidationMessageCode code, string message,
            string ownerDisplayName, string propertyDisplayName)
        {
            // The owner is resolved once and reused, and it must not be null, because AddError
            // builds the message before checking its text.
            var owner = this.PropertyOwner(propertyExpression);
            var propertyName = this.PropertyName(propertyExpression);
            var messageNew = AddError(owner, propertyName, code, message);
            // The display names are set after the message is already listed and after the owner
            // was notified, replacing the defaults from the constructor.
            messageNew.OwnerDisplayName = ownerDisplayName;
            messageNew.PropertyDisplayName = propertyDisplayName;

            return messageNew;
        }

        private void OnErrorChanged(object owner)
        {
            // Only ViewModelBase owners are told; other owners, and null from a dead weak
            // reference, are ignored.
            if (owner is ViewModelBase validatable)
                validatable.OnErrorChanged();
        }
    }

    public static class ValidationMessageService
    {
        static readonly ObservableCollection<ValidationMessageProvider> Providers;
        static readonly ReadOnlyObservableCollection<ValidationMessageProvider> ReadOnlyProviders;

        /// <summary>
        /// The registry starts empty; providers are created only by OpenProvider.
        /// </summary>
        static ValidationMessageService()
        {
            Providers = new ObservableCollection<ValidationMessageProvider>();
            ReadOnlyProviders = new ReadOnlyObservableCollection<ValidationMessageProvider>(Providers);
        }

        /// <summary>
        /// Read-only view over the registry, so outside code sees providers opened and closed but
        /// cannot add or remove any itself.
        /// </summary>
        public static ReadOnlyObservableCollection<ValidationMessageProvider> ProviderCollection => ReadOnlyProviders;

        public static ValidationMessageProvider OpenProvider() => OpenProvider(string.Empty);

        public static ValidationMessageProvider OpenProvider(string path)
        {
            // Null and empty paths both map to the empty string, so both open the same default
            // provider.
            var providerpath = string.IsNullOrEmpty(path) ? string.Empty : path;
            // Lookup ignores case, so "Model" and "model" return the same provider instead of
            // creating a second one.
            var provider = Providers.FirstOrDefault(p => p.Path.Equals(providerpath, StringComparison.OrdinalIgnoreCase));
            if (provider == null)
            {
                // A new provider is registered before it is returned, so a later open with the
                // same path finds it.
                provider = new ValidationMessageProvider(providerpath);
                Providers.Add(provider);
            }
            return provider;
        }

        public static void CloseProvider(ValidationMessageProvider provider)
        {
            // Closing a provider that is not registered does nothing.
            if (Providers.Contains(provider))
                Providers.Remove(provider);
        }

        public static void CloseProviderByPath(string providerPath)
        {
            // An empty or null path returns at once, so the default provider can be removed only
            // through CloseProvider.
            if (string.IsNullOrEmpty(providerPath))
                return;

            // Uses StringExtensions.EqualsOrdinal instead of the comparison in OpenProvider, and
            // removes only the first provider that matches.
            var provider = Providers.FirstOrDefault(p => StringExtensions.EqualsOrdinal(p.Path, providerPath, true));
            if (provider == null)
                return;

            CloseProvider(provider);
        }
    }
}
