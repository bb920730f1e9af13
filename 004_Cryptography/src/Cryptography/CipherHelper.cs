/*
 * Builds a cipher object from a string key and runs a byte array through it. It also has two
 * predicates with fixed results and a constructor that runs a static initializer.
 */
namespace Cryptography
{
    class CipherHelper
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] ApplyCipher(string key, byte[] data)
        {
            // A new cipher instance is built from the key on each call.
            var cipher = new Dispatcher.s(key);
            return cipher.so(data);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CipherHelper()
        {
            Initializer.SLV0fFIsptsZtjvFft17();
        }
        internal static bool AlwaysEnabled()
        {
            return true;
        }
        internal static bool NeverEnabled()
        {
            return false;
        }
    }
}
