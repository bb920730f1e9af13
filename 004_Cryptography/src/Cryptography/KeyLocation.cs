/*
 * Lists three places a key can come from, with fixed values 0 to 2.
 */
namespace Cryptography
{
    internal enum KeyLocation
    {
        [System.Reflection.ObfuscationAttribute(StripAfterObfuscation = false, Exclude = true)]
        Inbuilt = 0,

        [System.Reflection.ObfuscationAttribute(StripAfterObfuscation = false, Exclude = true)]
        ExternalAssembly = 1,

        [System.Reflection.ObfuscationAttribute(StripAfterObfuscation = false, Exclude = true)]
        HDD = 2,
    }
}
