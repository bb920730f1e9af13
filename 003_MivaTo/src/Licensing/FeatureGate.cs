using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;

namespace Licensing
{
    /// <summary>
    /// Helpers of the licence scheme: the digest that machine keys are made of, the text and date
    /// forms of licence data, and the checks on its files.
    /// </summary>
    internal static class FeatureGate
    {
        /// <summary>The upper-case hex MD5 digest of the text (32 characters).</summary>
        internal static string Hash(string text)
        {
            return BitConverter.ToString(Localization.StringTable.Hash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        }

        /// <summary>Dates in licence files are written and read culture-independently.</summary>
        internal static IFormatProvider GetCulture()
        {
            return CultureInfo.InvariantCulture;
        }

        internal static DateTime ParseDate(string text)
        {
            return DateTime.Parse(text, GetCulture());
        }

        internal static string ToText(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        internal static byte[] ToBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        internal static void AppendToFile(string path, byte[] data)
        {
            using (FileStream stream = new FileStream(path, FileMode.Append, FileAccess.Write))
            {
                stream.Write(data, 0, data.Length);
            }
        }

        /// <summary>A licence data file is valid when it can be read and holds more than its header.</summary>
        internal static bool IsFileValid(string path)
        {
            try
            {
                return File.ReadAllBytes(path).Length > Constants.HeaderSize;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Key registration goes to the vendor over the network, so it needs one.</summary>
        internal static bool IsAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>A text slot of the licence module's record.</summary>
        internal static string der(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>A date slot of the licence module's record (DateTime.ToBinary form).</summary>
        internal static DateTime des(byte[] data)
        {
            return DateTime.FromBinary(BitConverter.ToInt64(data, 0));
        }
    }
}
