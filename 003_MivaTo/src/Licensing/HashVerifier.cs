/*
 * Checks a license file by hashing its bytes with SHA-512 into a hex string and handing that, with
 * ExpectedHash, to the inherited VerifySignature. It plugs into the base class through its two
 * overrides, and the cleanup override does nothing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Computer = System.Windows.Forms.SystemInformation;
using System.Security.Cryptography;

namespace Licensing
{
    class HashVerifier : LicenseManager2
    {
        string expectedHash;

        internal string ExpectedHash
        {
            get { return expectedHash; }
            private set { expectedHash = value; }
        }

        public HashVerifier(string licensePath, string folder, string executableName) : base(licensePath, folder, executableName) { }

        private string ComputeFileHash(string path)
        {
            string hash = "";
            byte[] contents = File.ReadAllBytes(path);

            using (SHA512 sha = SHA512.Create())
            {
                // BitConverter.ToString gives the 64 hash bytes as uppercase hex pairs joined by
                // hyphens, and each occurrence of the string-table text dnq(1800) is then removed.
                hash = BitConverter.ToString(sha.ComputeHash(contents)).Replace(Localization.StringTable.dnq(1800), "");
            }
            return hash;
        }

        protected internal override bool ValidateLicenseFile(string path)
        {
            string expected = ExpectedHash;
            // The base class's VerifySignature decides the result from the computed hash and
            // ExpectedHash.
            return VerifySignature(ComputeFileHash(path), expected);
        }

        protected internal override void CleanupStaleFiles()
        {

        }
    }

}
