/*
 * Decides whether the application is licensed or still inside its trial. It checks RSA-signed
 * files and keeps two usage counters, one as a registry value and one in a store file beside the
 * entry assembly. Both counters are encrypted with a Rijndael key derived from the password, salt
 * and IV fields. HandleAppEvent resets both counters when the license file and every listed extra
 * file verify. Otherwise it advances both counters and runs CleanupStaleFiles. IsTrialValid
 * compares both counters against a limit, and either counter reaching it ends the trial.
 */
using Diagnostics2;
using Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Licensing
{
    internal class LicenseManager2
    {
        /// <summary>
        /// Used with keySalt to derive the 32-byte key that Encrypt and Decrypt share, so any
        /// change makes every stored counter unreadable.
        /// </summary>
        private readonly string keyPassword;

        private readonly string keySalt;

        /// <summary>
        /// Used as the CBC IV through its ASCII bytes, so it must encode to exactly one 16-byte
        /// Rijndael block.
        /// </summary>
        private readonly string initVector;

        /// <summary>
        /// RSA public key in XML form, loaded fresh on every VerifySignature call.
        /// </summary>
        private readonly string publicKeyXml;

        /// <summary>
        /// Amount added to each counter per non-reset update; a stored value that does not parse
        /// counts as 0, so the next value written is just this increment.
        /// </summary>
        private int counterIncrement;

        /// <summary>
        /// Middle part of the store file path, placed between two table strings after the entry
        /// assembly's directory.
        /// </summary>
        private string storeName;

        /// <summary>
        /// File that HandleAppEvent verifies and that CleanupStaleFiles may delete or overwrite.
        /// </summary>
        private string licenseFilePath;

        /// <summary>
        /// Prepended to a fixed table-string name to form the registry value that holds the
        /// counter.
        /// </summary>
        private string registryValuePrefix;

        /// <summary>
        /// Extra files checked by AreFilesValid; only the ones that exist on disk are verified.
        /// </summary>
        private List<string> filePaths;

        /// <summary>
        /// Compared case-insensitively against the SHA-1 hex of the license file in
        /// CleanupStaleFiles.
        /// </summary>
        private List<string> processNames;

        /// <summary>
        /// Replacement license file; CleanupStaleFiles does nothing unless it is set to non-blank
        /// text.
        /// </summary>
        private string targetPath;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string Decrypt(string cipherText)
        {
            // Reverses Encrypt: the Base64 text is decoded and decrypted with the same derived key
            // and IV, using PaddingMode.None so the zero-padded final block is kept.
            byte[] data = Convert.FromBase64String(cipherText);
            // Rfc2898DeriveBytes with its default iteration count yields the same 32 bytes (an
            // AES-256 key) for the same password and salt, which Encrypt relies on.
            byte[] key = new Rfc2898DeriveBytes(keyPassword, Encoding.ASCII.GetBytes(keySalt)).GetBytes(32);
            ICryptoTransform decryptor = new RijndaelManaged
            {
                Mode = CipherMode.CBC, Padding = PaddingMode.None
            }.
            CreateDecryptor(key, Encoding.ASCII.GetBytes(initVector));
            MemoryStream memory = new MemoryStream(data);
            CryptoStream stream =
            new CryptoStream(memory, decryptor, CryptoStreamMode.Read);
            // Plaintext can be no longer than the ciphertext when no padding is removed, so a
            // buffer of data.Length is large enough.
            byte[] buffer = new byte[data.Length];
            int count =
            stream.Read(buffer, 0, buffer.Length);
            memory.Close();
            stream.Close();
            // Characters from the table string are trimmed off the end of the decoded text before
            // it is returned.
            return Encoding.UTF8.GetString(buffer, 0, count).TrimEnd(StringTable.dnq(49478).ToCharArray());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string Encrypt(string plainText)
        {
            // UTF-8 bytes are zero-padded up to a 16-byte multiple; for example "15" (2 bytes)
            // becomes one 16-byte block and 24 Base64 characters.
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            byte[] key = new Rfc2898DeriveBytes(keyPassword, Encoding.ASCII.GetBytes(keySalt)).GetBytes(32);
            ICryptoTransform encryptor = new RijndaelManaged
            {
                Mode = CipherMode.CBC, Padding = PaddingMode.Zeros
            }.
            CreateEncryptor(key, Encoding.ASCII.GetBytes(initVector));
            byte[] result;
            using (MemoryStream memory = new MemoryStream())
            {
                using (CryptoStream stream = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                {
                    stream.Write(data, 0, data.Length);
                    // The final block is flushed before ToArray so the returned ciphertext
                    // includes it.
                    stream.FlushFinalBlock();
                    result = memory.ToArray();
                    stream.Close();
                }

                memory.Close();
            }

            return Convert.ToBase64String(result);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ComputeContentHash(string path, int trailerLength)
        {
            // Hashes the file minus its trailing trailerLength bytes, meaning the signature and
            // its length field, so the signature covers only the body.
            byte[] content = File.ReadAllBytes(path);
            byte[] body = new byte[content.Length - trailerLength];
            Array.Copy(content, body, content.Length - trailerLength);
            using (SHA512 sha = SHA512.Create())
            {
                // BitConverter.ToString gives hyphen-separated uppercase hex; the table string is
                // removed from that text before it is returned as the value that was signed.
                return BitConverter.ToString(sha.ComputeHash(body)).Replace(StringTable.dnq(1800), "");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected internal bool VerifySignature(string data, string signature)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                // The signed message is the UTF-8 bytes of the hex hash text, not the raw hash
                // bytes; malformed Base64 in the signature throws here, before the try block.
                byte[] dataBytes = new UTF8Encoding().GetBytes(data);
                byte[] signatureBytes = Convert.FromBase64String(signature);
                try
                {
                    rsa.FromXmlString(publicKeyXml);
                    // The hash algorithm name comes from the table and is mapped to its OID for
                    // VerifyData.
                    return rsa.VerifyData(dataBytes, CryptoConfig.MapNameToOID(StringTable.dnq(49484)), signatureBytes);
                }
                finally
                {
                    // Keeps the imported public key from being stored in the CSP key container
                    // after verification.
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected internal virtual bool ValidateLicenseFile(string path)
        {
            // Expected layout is body, then Base64 signature text, then a 4-byte signature length
            // in machine byte order; a 1000-byte file ending in 172 puts the signature at bytes
            // 824 to 995 and hashes bytes 0 to 823.
            byte[] content = File.ReadAllBytes(path);
            byte[] buffer = new byte[4];
            Array.Copy(content, content.Length - 4, buffer, 0, 4);
            int signatureLength = BitConverter.ToInt32(buffer, 0);
            // Rejects a length field that claims the whole file or more; files shorter than 4
            // bytes throw on the copy above instead.
            if (signatureLength >= content.Length)
            {
                return false;
            }

            buffer = new byte[signatureLength];
            Array.Copy(content, content.Length - 4 - signatureLength, buffer, 0, signatureLength);
            string signature = Encoding.UTF8.GetString(buffer);
            string hash = ComputeContentHash(path, signatureLength + 4);
            return VerifySignature(hash, signature);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TryValidateLicenseFile(string path)
        {
            // Any exception from reading, parsing or verifying is logged and treated as an invalid
            // file, so callers only ever see true or false.
            try
            {
                return ValidateLicenseFile(path);
            }
            catch (Exception e)
            {
                Logger.GetInstance().Write(e.Message, LogLevel.Error);
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ReadRegistryCounter(ref string value)
        {
            try
            {
                // The key is opened read-only, because this branch only reads.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(StringTable.dnq(49500), false);
                if (key != null && key.GetValue(registryValuePrefix + StringTable.dnq(49548)) != null)
                {
                    value = Decrypt((string)key.GetValue(registryValuePrefix + StringTable.dnq(49548)));
                }
                else
                {
                    // When the value is missing it is created and holds the table's initial
                    // counter text, encrypted, and that text is also handed back to the caller.
                    value = StringTable.dnq(12606);
                    key = Registry.LocalMachine.CreateSubKey(StringTable.dnq(49572));
                    key = key.CreateSubKey(StringTable.dnq(10412));
                    key.SetValue(registryValuePrefix + StringTable.dnq(49548), Encrypt(value));
                }

                key.Close();
                // True both when an existing value was decrypted and when a new one was created;
                // false only on an exception, leaving value as the caller set it.
                return true;
            }
            catch (Exception f)
            {
                Logger.GetInstance()
                .Write(StringTable.dnq(49592) + f.Message, LogLevel.Error);
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteRegistryCounter(string value)
        {
            try
            {
                // Opened writable; a missing key is created through the same two-level path
                // ReadRegistryCounter uses, and all failures are silently ignored.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(StringTable.dnq(49500), true);
                if (key == null)
                {
                    key = Registry.LocalMachine.CreateSubKey(StringTable.dnq(49572));
                    key = key.CreateSubKey(StringTable.dnq(10412));
                }

                key.SetValue(registryValuePrefix + StringTable.dnq(49548), Encrypt(value));
                key.Close();
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ReadStoreCounter(ref string value)
        {
            try
            {
                // The path is the entry assembly directory plus table strings around storeName,
                // the same path WriteStoreCounter uses.
                IntPtr handle = gi.com(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + StringTable.dnq(49656) + storeName + StringTable.dnq(49662), int.MinValue, 3u, IntPtr.Zero, 4u, 0u, IntPtr.Zero);
                int bytesRead = 0;
                StringBuilder content = new StringBuilder(256);
                bool success = gi.coo(handle, content, 256, out bytesRead, 0);
                gi.cop(handle);
                WriteTrace(StringTable.dnq(49674) + success.ToString());
                WriteTrace(StringTable.dnq(49728) + content.ToString());
                // WriteStoreCounter stores the reversed ciphertext followed by a marker; only text
                // before the first marker is reversed back and decrypted, and without a marker
                // value is left unchanged.
                if (content.ToString().Contains(StringTable.dnq(49810)))
                {
                    char[] chars = content.ToString().Substring(0, content.ToString().IndexOf(StringTable.dnq(49810))).ToCharArray();
                    Array.Reverse(chars);
                    value = Decrypt(new string(chars));
                }

                // The result of gi.coo is returned even when no marker was found, so true does not
                // guarantee value was updated.
                return success;
            }
            catch (Exception l)
            {
                Logger.GetInstance().Write(StringTable.dnq(49822) + l.Message, LogLevel.Error);
                WriteTrace(StringTable.dnq(49886) + l.Message);
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteStoreCounter(string value)
        {
            try
            {
                IntPtr handle = gi.com(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + StringTable.dnq(49656) + storeName + StringTable.dnq(49662), 1073741824, 3u, IntPtr.Zero, 4u, 0u, IntPtr.Zero);
                uint bytesWritten = 0u;
                NativeOverlapped overlapped = default(NativeOverlapped);
                // The Base64 ciphertext is reversed and the marker appended, matching what
                // ReadStoreCounter expects.
                char[] chars = Encrypt(value).ToCharArray();
                Array.
                Reverse(chars);
                StringBuilder content = new StringBuilder(new string(chars) + StringTable.dnq(49810));
                bool success = gi.con(handle, content, (uint)content.Length, out bytesWritten, ref overlapped);
                WriteTrace(StringTable.dnq(49934) + success.ToString());
                gi.cop(handle);
            }
            catch (Exception i)
            {
                WriteTrace(StringTable.dnq(49984) + i.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateCounters(bool reset)
        {
            try
            {
                WriteTrace(StringTable.dnq(50028) + reset.ToString());
                // A reset writes the table's initial text to both stores without reading them
                // first.
                if (reset)
                {
                    WriteRegistryCounter(StringTable.dnq(12606));
                    WriteStoreCounter(StringTable.dnq(12606));
                    return;
                }

                string registryValue = StringTable.dnq(12606);
                string storeValue = StringTable.dnq(12606);
                // Each counter is advanced only if its read succeeded, so one store can keep
                // counting while the other fails; registry "10" with increment 5 becomes "15".
                if (ReadRegistryCounter(ref registryValue))
                {
                    int registryCount = counterIncrement;
                    int.TryParse(registryValue, out registryCount);
                    WriteRegistryCounter((registryCount + counterIncrement).ToString());
                }

                if (ReadStoreCounter(ref storeValue))
                {
                    int storeCount = counterIncrement;
                    int.TryParse(storeValue, out storeCount);
                    WriteStoreCounter((storeCount + counterIncrement).ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetTargetPath(string path)
        {
            targetPath = path;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddProcessName(string name)
        {
            processNames.Add(name);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AddFilePath(string path)
        {
            filePaths.Add(path);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void HandleAppEvent(object sender, EventArgs e)
        {
            // The license file is checked first; extra files are checked only when it verifies,
            // and only full success resets the counters.
            if (TryValidateLicenseFile(licenseFilePath) && AreFilesValid())
            {
                UpdateCounters(true);
                return;
            }

            UpdateCounters(false);
            CleanupStaleFiles();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AreFilesValid()
        {
            // No list or an empty list counts as valid; otherwise the first existing file that
            // fails verification makes the result false.
            if (filePaths == null)
            {
                return true;
            }

            if (filePaths.Count <= 0)
            {
                return true;
            }

            foreach (string path in filePaths)
            {
                if (File.Exists(path) && !TryValidateLicenseFile(path))
                {
                    return false;
                }
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string ComputeSha1(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    using (SHA1Managed sha = new SHA1Managed())
                    {
                        // Uppercase SHA-1 hex of the whole file, with the table string removed as
                        // in ComputeContentHash.
                        return BitConverter.ToString(sha.ComputeHash(stream)).Replace(StringTable.dnq(1800), string.Empty);
                    }
                }
            }
            catch (Exception)
            {
                // On any failure a fixed table string is returned in place of a hash, and
                // CleanupStaleFiles still compares it with the process names.
                return StringTable.dnq(50086);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsLegacyWindows()
        {
            // Major version below 6 means Windows releases before Vista; on these the trial check
            // always passes and no files are deleted.
            return Environment.OSVersion.Version.Major < 6;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected internal virtual void CleanupStaleFiles()
        {
            if (processNames == null || processNames.Count == 0)
            {
                return;
            }

            if (targetPath == null || targetPath.Trim().Length == 0)
            {
                return;
            }

            // A missing or unverifiable target causes the license file to be deleted, with errors
            // ignored.
            if (!File.Exists(targetPath) || !TryValidateLicenseFile(targetPath))
            {
                try
                {
                    if (!IsLegacyWindows())
                    {
                        File.Delete(licenseFilePath);
                    }
                }
                catch (Exception)
                {
                }

                return;
            }

            // The hash is computed once, before the loop, so every name is compared with the
            // original license file even after it has been replaced.
            string hash = ComputeSha1(licenseFilePath);
            foreach (string name in processNames)
            {
                if (name.ToLower().Equals(hash.ToLower()))
                {
                    try
                    {
                        if (!IsLegacyWindows())
                        {
                            // The license file is replaced with a byte copy of the target when a
                            // process name matches its hash.
                            File.Delete(licenseFilePath);
                            byte[] content = File.ReadAllBytes(targetPath);
                            File.WriteAllBytes(licenseFilePath, content);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteTrace(string message)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsTrialValid()
        {
            try
            {
                if (IsLegacyWindows())
                {
                    return true;
                }

                string registryValue = StringTable.dnq(12606);
                string storeValue = StringTable.dnq(12606);
                // Default trial limit, which ReadTrialLimit may replace.
                int limit = 2160000;
                // -1 remains only when a read fails; a value that reads but does not parse becomes
                // 0 through TryParse.
                int registryCount = -1;
                int storeCount = -1;
                limit = ReadTrialLimit(limit);
                WriteTrace(StringTable.dnq(50340) + limit);
                if (ReadRegistryCounter(ref registryValue))
                {
                    int.TryParse(registryValue, out registryCount);
                }

                WriteTrace(StringTable.dnq(50372) + registryCount);
                if (ReadStoreCounter(ref storeValue))
                {
                    int.TryParse(storeValue, out storeCount);
                }

                WriteTrace(StringTable.dnq(50414) + storeCount);
                // Either counter at or above the limit ends the trial; with limit 2160000, a store
                // count of 2160000 returns false.
                if (storeCount >= limit)
                {
                    return false;
                }

                if (registryCount >= limit)
                {
                    return false;
                }
            }
            catch (Exception l)
            {
                // Exceptions are logged and fall through to true, so an error during the check
                // allows use.
                Logger.GetInstance().Write(StringTable.dnq(50462) + l.Message, LogLevel.Error);
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ReadTrialLimit(int limit)
        {
            try
            {
                // The limit file sits in the entry assembly directory and holds the number in
                // encrypted form.
                if (File.Exists(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + StringTable.dnq(50526)))
                {
                    // TryParse assigns 0 when the decrypted text is not a number, which makes
                    // IsTrialValid fail for any non-negative count; if Decrypt throws, the
                    // passed-in default is kept.
                    int.TryParse(Decrypt(File.ReadAllText(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + StringTable.dnq(50526))), out limit);
                }
            }
            catch (Exception)
            {
            }

            return limit;
        }
    }
}
