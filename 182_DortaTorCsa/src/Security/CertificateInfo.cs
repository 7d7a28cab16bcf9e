/*
 * Gets the signer certificate of a file or a loaded assembly and exposes its issuer, subject, hash
 * and public key as strings, which stay empty when no certificate is found. When a certificate is
 * found, each constructor calls IsSigningValid. That method first re-reads the file and checks it
 * against its embedded signature through IsFileSignatureValid, and only then builds the
 * certificate chain. The reasons for any failed check collect in signingIssues, so SigningIssues
 * is empty for unsigned files and for files that pass. FilePath must be assigned before
 * IsSigningValid runs, because the file check reads the image from that path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Security
{
    /// <summary>
    /// Reads the signer certificate of a file or assembly and records whether the file matches its
    /// signature and the certificate's chain builds.
    /// </summary>
    public class CertificateInfo
    {
        /// <summary>
        /// Filled only by IsSigningValid, with a signature mismatch, chain status entries or exception text.
        /// </summary>
        private readonly List<string> signingIssues = new List<string>();

        public CertificateInfo(string filePath)
        {
            filePath.AssertNotNullOrEmpty("filePath");

            // CreateFromSignedFile raises CryptographicException for a file without a signature.
            // The lambda turns that into null, so an unsigned file yields an instance with
            // IsSigned false rather than an error.
            var cert = ExceptionExtensions.ThrowOnError(() =>
                                                        {
                                                            try
                                                            {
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

            // This assignment has to come before the IsSigningValid call below, which reads the
            // file from FilePath.
            FilePath = filePath;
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
                                                                // Takes the certificate of the first module that has
                                                                // one, since GetSignerCertificate returns null for
                                                                // an unsigned module. An assembly with no signed
                                                                // module ends as null.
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

            // The file check later re-reads the assembly from this location on disk.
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
                // The file content is checked before the chain, so a tampered file reports only
                // the mismatch and no chain entries.
                if (!IsFileSignatureValid())
                {
                    signingIssues.Add("The file does not match its signature.");
                    return false;
                }

                // Revocation is not checked and expired certificates are accepted, so of the chain
                // only its structure and trust are tested.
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
                    // Each failed chain status adds one entry, formatted as the status flag
                    // followed by its text.
                    signingIssues.AddRange(chain.ChainStatus.Select(s => $"{s.Status}: {s.StatusInformation}"));
                    return false;
                }
                return true;
            }
            catch (CryptographicException ce)
            {
                // This catches failures from decoding the signed data, from checking the
                // signature, or from building the chain, and records them as issues instead of
                // throwing.
                signingIssues.Add(ce.ToString());
                return false;
            }
        }

        private bool IsFileSignatureValid()
        {
            // The signed data sits in the image's certificate table. Its signature must verify, and
            // the digest it holds must match the image hashed without the checksum, the certificate
            // table entry and the table itself.
            var image = File.ReadAllBytes(FilePath);
            // Per the PE format, offset 0x3C holds the PE header offset, and adding 24 skips the
            // 4-byte signature and the 20-byte file header. For example, a value of 0x80 gives an
            // optional header at 0x98, a checksum at 0xD8 and, for PE32, a certificate entry at
            // 0x118.
            var optionalHeader = BitConverter.ToInt32(image, 0x3C) + 24;
            var checksum = optionalHeader + 64;
            // The magic 0x20B marks a PE32+ image, whose data directories start 16 bytes later
            // than in PE32. The certificate table entry is a 4-byte file offset followed by a
            // 4-byte size.
            var certificateEntry = optionalHeader + (BitConverter.ToUInt16(image, optionalHeader) == 0x20B ? 144 : 128);
            var certificateTable = BitConverter.ToInt32(image, certificateEntry);
            var signedData = new SignedCms();
            // The first 4 bytes of the table hold its length, and the signed data starts after an
            // 8-byte header. So 8 bytes are skipped, and the length minus 8 is taken.
            signedData.Decode(image.Skip(certificateTable + 8).Take(BitConverter.ToInt32(image, certificateTable) - 8).ToArray());
            // With true, only the signature itself is verified, not the signer's certificate. A
            // failure throws CryptographicException, which IsSigningValid catches.
            signedData.CheckSignature(true);

            using (var hash = HashAlgorithm.Create(signedData.SignerInfos[0].DigestAlgorithm.FriendlyName))
            {
                // These three blocks hash everything from the start of the image up to the
                // certificate table. They skip the 4-byte checksum and the 8-byte certificate
                // entry, since both change when the signature is added.
                hash.TransformBlock(image, 0, checksum, null, 0);
                hash.TransformBlock(image, checksum + 4, certificateEntry - checksum - 4, null, 0);
                hash.TransformFinalBlock(image, certificateEntry + 8, certificateTable - certificateEntry - 8);
                var content = signedData.ContentInfo.Content;
                // The digest ends the signed content, so only its trailing bytes, of the hash's
                // length, are compared.
                return content.Skip(content.Length - hash.Hash.Length).SequenceEqual(hash.Hash);
            }
        }
    }
}
