/*
 * Callback type that receives a captured photo as a byte array.
 */
namespace TwCameraLib
{
    public delegate void OnTakePhotoDelegate(byte[] imageData);

}
