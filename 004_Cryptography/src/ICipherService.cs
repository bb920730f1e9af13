/*
 * Declares a WCF service contract with one operation that maps a byte array to another byte array.
 */
using System.ServiceModel.Security;
using System.ServiceModel;

[System.Reflection.ObfuscationAttribute(StripAfterObfuscation = false, Exclude = true)]
[ServiceContract]
public interface ICipherService
{
    [System.Reflection.ObfuscationAttribute(StripAfterObfuscation = false, Exclude = true)]
    [OperationContract]
    byte[] TransformBytes(byte[] data);
}
