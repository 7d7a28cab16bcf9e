/*
 * Collects plug-in validation messages in one shared provider opened at a fixed path, and writes
 * each one to the developer or trace log. Every public AddMessage overload builds a
 * ValidationMessage and passes it to the private AddMessage. That method adds it to the provider
 * under a lock, then raises ValidationMessageLogged. The pluginId overloads first strip a repeated
 * leading "X.Y." from the id, so stuttered ids group under one category.
 */
using DortaTor.Csa.Logging;
using DortaTor.Csa.Validation;
using System;
using System.Linq;

namespace DortaTor.Csa.Plugins
{
    public static class LoadPluginValidationProvider
    {
        public static event EventHandler<EventArgs<ValidationMessage>> ValidationMessageLogged;
        public const string UniqueProviderPath = "Root::Plugin Validation Event";
        /// <summary>
        /// True when the provider holds no messages at all, whichever overload added them.
        /// </summary>
        public static bool IsEmpty => !Provider.ValidationMessages.Any();
        private static readonly ValidationMessageProvider Provider = ValidationMessageService.OpenProvider(UniqueProviderPath);
        private static readonly object ProviderLock = new object();
        /// <summary>
        /// Sentinel owner for messages built here. It is also the event sender, unless the obsolete
        /// overload is given its own owner.
        /// </summary>
        private static readonly object MessageOwner = new object();

        public static void AddMessage(string pluginId, ValidationMessageType messageType, ValidationMessageCode messageCode, string message)
        {
            pluginId.AssertNotNullOrEmpty(nameof(pluginId));
            message.AssertNotNullOrEmpty(nameof(message));
            pluginId = FixupComponentStutter(pluginId);
            DeveloperLog.Write($"Plug-in {pluginId} Validation {messageType}: {message}");
            // "System" goes where the obsolete overload passes the provider path.
            AddMessage(new ValidationMessage("System", MessageOwner, pluginId, messageType, messageCode, message));

        }

        public static void AddMessage(string pluginId, ValidationMessageType messageType, ValidationMessageCode messageCode, string message, Exception ex)
        {
            ex.AssertNotNull(nameof(ex));
            pluginId = FixupComponentStutter(pluginId);
            DeveloperLog.Write($"Plug-in {pluginId} Validation {messageType}: {message}", ex);
            // The exception text is appended to the caller's text, so "Load failed" with "Bad
            // image" becomes "Load failed: Bad image".
            AddMessage(new ValidationMessage("System", MessageOwner, pluginId, messageType, messageCode, message + ": " + ex.Message));
        }

        public static void AddMessage(string pluginId, ValidationMessageCode messageCode, Exception ex)
        {
            ex.AssertNotNull(nameof(ex));
            pluginId = FixupComponentStutter(pluginId);
            DeveloperLog.Write($"Plug-in {pluginId} Validation {ValidationMessageType.Error}: {ex.Message}", ex);
            // The exception message alone becomes the message text, with null turned into an empty
            // string.
            AddMessage(new ValidationMessage("System", MessageOwner, pluginId, ValidationMessageType.Error, messageCode, ex.Message ?? ""));
        }

        [Obsolete("Use a AddMessage overload that takes pluginId so plug-in developers can identify which plug-in the error is associated with")]
        public static void AddMessage(string categoryName, string message, Exception ex = null, object owner = null, ValidationMessageType messageType = ValidationMessageType.Error, ValidationMessageCode messageCode = ValidationMessageCode.ValueInvalid)
        {
            owner = owner ?? MessageOwner;
            // The caller's message is always added. When ex is given, the loop below adds one more
            // message for each exception in the inner chain, outermost first. An exception with
            // one inner exception therefore yields three messages.
            AddMessage(new ValidationMessage(Provider.Path, owner, categoryName, messageType, messageCode, message));
            if (ex == null)
            {
                TraceLogger.WriteLine($"{categoryName}: {message}");
            }
            else
            {
                TraceLogger.WriteLine($"{categoryName}: {message}\r\n{ex}");
                for (var checkEx = ex; checkEx != null; checkEx = checkEx.InnerException)
                {
                    AddMessage(new ValidationMessage(Provider.Path, owner, categoryName, messageType, messageCode, checkEx.Message));
                }
            }
        }

        /// <summary>
        /// Drops the first two dot segments when they repeat as the third and fourth: "A.B.A.B.C"
        /// becomes "A.B.C". ElementAtOrDefault gives null for missing segments, so ids with fewer
        /// than four parts are only changed when every missing position pairs with another missing
        /// one.
        /// </summary>
        private static string FixupComponentStutter(string id)
        {
            var pathParts = id.Split('.');
            if ((pathParts.ElementAtOrDefault(0) == pathParts.ElementAtOrDefault(2))
              && (pathParts.ElementAtOrDefault(1) == pathParts.ElementAtOrDefault(3)))
            {
                id = string.Join(".", pathParts.Skip(2));
            }

            return id;
        }

        private static void AddMessage(ValidationMessage message)
        {
            lock (ProviderLock)
            {
                // Set for every message, including those built with a caller-supplied owner.
                message.OwnerDisplayName = "System";
                Provider.AddMessage(message);
            }

            // Raised after the lock is released, so handlers run outside it and may add messages
            // themselves.
            EventArgsExtensions.Raise(new EventArgs<ValidationMessage>(message), message.Owner, ref ValidationMessageLogged);
        }
    }
}
