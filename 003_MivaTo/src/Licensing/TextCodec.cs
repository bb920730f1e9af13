/*
 * Converts licence texts to and from their stored form. Encode and Decode only wrap UTF-8 bytes in
 * Base64, which any reader can undo. Encrypt and Decrypt pass the bytes through a cipher whose key
 * comes from the product number alone. Text encrypted for one product must therefore be decrypted
 * with that same number.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
    /// <summary>
    /// The text forms of the licence scheme's files: licence and key files are Base64 text, the
    /// history file is encrypted per product (AES, keyed by the product's number).
    /// </summary>
    internal static class TextCodec
    {
        internal static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        internal static string Decode(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        /// <summary>
        /// TransformFinalBlock processes the whole text in one call, including padding. Base64
        /// turns the cipher bytes into storable text.
        /// </summary>
        internal static string Encrypt(string text, int product)
        {
            using (SymmetricAlgorithm algorithm = CreateCipher(product))
            using (ICryptoTransform encryptor = algorithm.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// Input that is not Base64 throws FormatException. A product number different from the one
        /// used to encrypt generally fails the padding check with CryptographicException.
        /// </summary>
        internal static string Decrypt(string text, int product)
        {
            using (SymmetricAlgorithm algorithm = CreateCipher(product))
            using (ICryptoTransform decryptor = algorithm.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        /// <summary>
        /// The key is the hash of the product number's decimal text, so product 7 hashes the single
        /// byte of "7". The IV is fixed, so Decrypt can rebuild exactly the cipher Encrypt used.
        /// </summary>
        private static SymmetricAlgorithm CreateCipher(int product)
        {
            SymmetricAlgorithm algorithm = Localization.StringTable.dnn();
            algorithm.Key = Localization.StringTable.Hash(Encoding.UTF8.GetBytes(product.ToString()));
            algorithm.IV = new byte[16];
            return algorithm;
        }
    }
}
