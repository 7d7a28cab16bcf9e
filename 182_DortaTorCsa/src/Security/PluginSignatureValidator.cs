namespace DortaTor.Csa.Security
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Plugins;

    /// <summary>
    /// Provides extension methods for <see cref="IPlugin"/> instances to verify cryptographic signing of plug-ins.
    /// </summary>
    public static class PluginSignatureValidator
    {
        // stores the set of public keys that plug-ins may be signed with to be considered valid
        private static readonly HashSet<string> KeysAllowed = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

        // cache of all certificates discovered during plug-in load to expedite subsequent calls to IsSigned
        private static readonly StringKeyDictionary<List<CertificateInfo>> PluginCertificates = new StringKeyDictionary<List<CertificateInfo>>();

        private static bool keysUpdated = false;

        /// <summary>
        /// Sets the list of allowable public signing keys that plug-ins of this application may be validly signed under in the
        /// form of a string which is the Base64 encoded public key.
        /// </summary>
        /// <remarks>This is primarily used to enable non-production plug-ins.</remarks>
        /// <param name="allowablePublicKeys">An array of allowable public signing keys as strings.</param>
        public static void SetAllowablePublicKeys(params string[] allowablePublicKeys)
        {
            lock (KeysAllowed)
            {
                KeysAllowed.Clear();

                if (allowablePublicKeys == null)
                {
                    return;
                }

                allowablePublicKeys.ForEach(allowed => KeysAllowed.Add(allowed));
            }
        }

        /// <summary>
        /// Determines whether the target plug-in and all its dependencies are cryptographically signed and only signed
        /// under public keys suitable for this application.
        /// </summary>
        /// <remarks>
        /// This is an extension method on <see cref="IPlugin"/>. For proper extension method syntax you need
        /// to use a using statement to bring this class into scope such as:
        /// <c>using DortaTor.Csa.Security;</c>.
        /// <para>
        /// If cryptographic signing is required and proper, this function exhibits no cryptographic security
        /// because the certificate within the plug-in itself is used as the base of proof.  There is no embedded
        /// certificate chain and thus no path to a trusted root certificate unless extracted from a Windows
        /// CertificateStore.
        /// </para>
        /// </remarks>
        /// <param name="plugin">Target plug-in instance to check.</param>
        /// <returns>True if plug-in and all its dependencies are cryptographically signed and with acceptable signing keys.</returns>
        public static bool IsProperlySigned(this IPlugin plugin)
        {
            if (!keysUpdated)
            {
                keysUpdated = UdpateSigningKeysFromKeyring();
            }

            plugin.AssertNotNull(nameof(plugin));

            // pre-release plug-ins are never considered properly signed
            if (plugin.IsPrerelease)
            {
                return false;
            }

            // Get all certificates for core plug-in assemblies and confirm all of those are valid
            var certificates = GetCertificates(plugin);
            if (!certificates.All(IsValid))
            {
                return false;
            }

            // confirm every plugin that this plugin depends on also has signed plug-ins
            return plugin.Dependencies.All(IsProperlySigned);
        }

        /// <summary>
        /// Determines the list of plug-ins which are not signed by an allowable key.
        /// </summary>
        /// <param name="plugin">Plug-in to inspect for dependencies on improperly signed plug-ins.</param>
        /// <returns>A string describing the plug-ins which have dependencies which are not signed properly, and empty string if there are no unsigned plug-ins in the dependency hierarchy.</returns>
        public static string GetSigningErrorMessage(this IPlugin plugin)
        {
            plugin.AssertNotNull(nameof(plugin));
            var badSigned = plugin.Dependencies.Prepend(plugin).Where(p => !IsProperlySigned(p)).Select(p => p.PluginId).ToList();
            if (!badSigned.Any())
            {
                return string.Empty;
            }

            return @"This Plug-in is not verified for use in ACE.  It has not undergone the QA process required for ACE plug-ins, and you may experience issues with usability, stability or performance.";
        }

        /// <summary>
        /// Retrieves the certificate information for a given plug-in file, reading in the certificate.
        /// </summary>
        /// <param name="filePath">Plug-in file to examine.</param>
        /// <returns>The certificate information with any material or signing issues discovered.</returns>
        public static CertificateInfo GetCertificate(string filePath)
        {
            return new CertificateInfo(filePath);
        }

        /// <summary>
        /// Determines if a plug-in is properly signed by examining the material configuration and signing with a review of the list
        /// of predetermined keys which may be used.
        /// </summary>
        /// <param name="info">Certificate information object to examine.</param>
        /// <returns>True if the certificate was material and signed properly by a valid key.</returns>
        public static bool IsValid(CertificateInfo info)
        {
            info.AssertNotNull(nameof(info));
            lock (KeysAllowed)
            {
                return info.IsSigned && (!KeysAllowed.Any() || KeysAllowed.Contains(info.PublicKey));
            }
        }

        /// <summary>
        /// Logs information about missing or unapproved plug-in to the system error log.
        /// </summary>
        /// <remarks>
        /// This method is an extension method to the IPlugin interface and is called from the PluginLoader to
        /// instrument unapproved plug-ins.  This method is internal to avoid allowing this method to be called
        /// from other points in the system and should only be run at the plug-in loader level.
        /// </remarks>
        /// <param name="plugin">Target plug-in.</param>
        internal static void LogSigningErrors(this IPlugin plugin)
        {
            if (plugin.IsPrerelease)
            {
                return;
            }

            foreach (var info in GetCertificates(plugin).Where(c => !IsValid(c)))
            {
                TraceLogger.WriteLine(
                    $"Plug-in assembly {info.FilePath} is not approved{Environment.NewLine}{string.Join(Environment.NewLine, info.SigningIssues)}");
            }
        }

        /// <summary>
        /// Retrieves the certificate information for a given plug-in including all reachable certificates from its assemblies.
        /// </summary>
        /// <param name="plugin">The core plug-in information to examine.</param>
        /// <returns>The certificate information decoded for that plug-in and its dependencies.</returns>
        private static List<CertificateInfo> GetCertificates(IPlugin plugin)
        {
            List<CertificateInfo> certificates;
            lock (PluginCertificates)
            {
                if (PluginCertificates.TryGetValue(plugin.PluginPath, out certificates))
                {
                    return certificates;
                }
            }

            certificates = plugin.AssemblyReferences
                .Where(asm => PluginUtility.IsStandardPluginId(System.IO.Path.GetFileName(asm.Path)))
                .Take(1)
                .Select(asm => asm.Certificate)
                .ToList();

            lock (PluginCertificates)
            {
                PluginCertificates[plugin.PluginPath] = certificates;
            }

            return certificates;
        }

        private static bool UdpateSigningKeysFromKeyring()
        {
            // Roll a delegate for code checker
            static bool IsKeyringAssembly(System.Reflection.Assembly ass)
            {
                return ass.FullName.Contains("Support.Keyring");
            }

            return (AppDomain.CurrentDomain.GetAssemblies()
                    .FirstOrDefault(IsKeyringAssembly)
                    ?.GetType("Support.Keyring.PublicSigningKeys")
                    ?.GetField("AllowablePublicKeys")
                    ?.GetValue(null) is string[] keys) && SetFrom(keys);

            bool SetFrom(string[] keys)
            {
                SetAllowablePublicKeys(keys);
                return true;
            }
        }
    }
}
