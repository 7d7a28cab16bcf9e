using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Security
{
    /// <summary>
    /// Reads the signer certificate of a file or assembly and records whether its chain builds.
    /// </summary>
    public class CertificateInfo
    {
        /// <summary>
        /// Filled only by IsSigningValid, with chain status entries or exception text.
        /// </summary>
        private readonly List<string> signingIssues = new List<string>();

        public CertificateInfo(string filePath)
        {
            // Null or empty paths are rejected before any certificate is read.
            filePath.AssertNotNullOrEmpty("filePath");

            var cert = ExceptionExtensions.ThrowOnError(() =>
                                                        {
                                                            try
                                                            {
                                                                // A file without a readable signature raises
                                                                // CryptographicException, which becomes null,
                                                                // meaning unsigned.
                                                                return
                                                                    new X509Certificate2(
                                                                        X509Certificate.CreateFromSignedFile(
                                                                            filePath));
                                                            }
                                                            catch (CryptographicException)
                                                            {
                                                            }

                                                            return null;
                                                        },
                                                        e => new InvalidOperationException("Could not create certificate!",
                                                                                           e));

            FilePath = filePath;
            // An unsigned file gets IsSigned false and empty strings for every certificate field.
            IsSigned = cert != null && IsSigningValid(cert);
            Issuer = cert?.Issuer ?? string.Empty;
            Subject = cert?.Subject ?? string.Empty;
            Hash = cert?.GetCertHashString() ?? string.Empty;
            PublicKey = cert?.GetPublicKeyString() ?? string.Empty;
        }

        public CertificateInfo(Assembly asm)
        {
            var cert = ExceptionExtensions.ThrowOnError(
                                                        () =>
                                                        {
                                                            try
                                                            {
                                                                // Takes the first module that has a signer
                                                                // certificate; null when none do.
                                                                return
                                                                    asm.Modules.Select(m => m.GetSignerCertificate()).Where(
                                                                        c => c != null)
                                                                       .Select(c => new X509Certificate2(c))
                                                                       .FirstOrDefault();
                                                            }
                                                            catch (CryptographicException)
                                                            {
                                                            }

                                                            return null;
                                                        }, e => new InvalidOperationException(
                                                                   "Could not create certificate!", e));

            // Location is empty for assemblies loaded from bytes.
            FilePath = asm.Location;
            IsSigned = cert != null && IsSigningValid(cert);
            Issuer = cert?.Issuer ?? string.Empty;
            Subject = cert?.Subject ?? string.Empty;
            Hash = cert?.GetCertHashString() ?? string.Empty;
            PublicKey = cert?.GetPublicKeyString() ?? string.Empty;
        }

        public string FilePath { get; }

        public bool IsSigned { get; }

        public string Issuer { get; }

        public string Subject { get; }

        public string Hash { get; }

        public string PublicKey { get; }

        public IEnumerable<string> SigningIssues => signingIssues.AsReadOnly();

        private bool IsSigningValid(X509Certificate2 cert)
        {
            try
            {
                // Revocation is not checked and expired certificates are accepted, so only chain
                // structure and trust are tested.
                var chain =
                    new X509Chain
                    {
                        ChainPolicy =
                            new X509ChainPolicy
                            {
                                RevocationMode = X509RevocationMode.NoCheck,
                                VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid |
                                                    X509VerificationFlags.IgnoreCtlNotTimeValid
                            }
                    };

                if (!chain.Build(cert))
                {
                    // Each failing status is recorded as "Status: information".
                    signingIssues.AddRange(chain.ChainStatus.Select(s => $"{s.Status}: {s.StatusInformation}"));
                    return false;
                }
                return true;
            }
            catch (CryptographicException ce)
            {
                // A build error is recorded in full and treated as invalid, not thrown.
                signingIssues.Add(ce.ToString());
                return false;
            }
        }
    }
}
