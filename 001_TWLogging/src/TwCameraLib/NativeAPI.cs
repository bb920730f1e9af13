/*
 * Declares the P/Invoke bindings to the native TwCameraLib.dll: private window message IDs, a
 * logging callback type, and exported functions that list cameras and media types, create an
 * engine bound to an event window, initialize a camera, run a preview, take and fetch photos, and
 * close the engine. Every import uses the Cdecl convention, while the log callback is StdCall.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TwCameraLib
{
    internal class NativeAPI
    {
        /// <summary>
        /// Windows reserves WM_APP (0x8000) and above for application-private messages, so the
        /// capture messages are WM_APP + 1 to WM_APP + 3.
        /// </summary>
        public const int WM_APP = 0x8000;  
        public const int WM_APP_CAPTURE_EVENT = 0x8001;
        public const int WM_APP_CAPTURE_ENGINE_INITIALIZED = 0x8002;
        public const int WM_APP_CAPTURE_ENGINE_PHOTO_TAKEN = 0x8003;

        /// <summary>
        /// The marshaller does not keep this delegate alive, so the caller must hold a reference to
        /// it for as long as native code may still call it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void LogMessage([MarshalAs(UnmanagedType.LPWStr)]  string message);

        [DllImport("TwCameraLib.dll", EntryPoint = "SetLogCallback", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void SetLogCallback(LogMessage logcallback);

        /// <summary>
        /// The strings come back as a COM SAFEARRAY and are converted into a managed string[] on
        /// return.
        /// </summary>
        [DllImport("TwCameraLib.dll", EntryPoint = "GetCameraList", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void GetCameraList(
            [MarshalAs(UnmanagedType.SafeArray)]out string[] array);

        [DllImport("TwCameraLib.dll", EntryPoint = "GetMediaTypeList", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void GetMediaTypeList(
            [MarshalAs(UnmanagedType.SafeArray)]out string[] array);  

        /// <summary>
        /// Takes the three parts of a window message (ID, wParam, lParam), as received for the
        /// WM_APP capture messages above.
        /// </summary>
        [DllImport("TwCameraLib.dll", EntryPoint = "OnCaptureEvent", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void OnCaptureEvent(
             int dwMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The handle is the window that receives the WM_APP capture messages.
        /// </summary>
        [DllImport("TwCameraLib.dll", EntryPoint = "CreateInstance", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void CreateInstance(IntPtr wndEventHandle);

        /// <summary>
        /// With CharSet.Unicode the StringBuilder is passed as a wide-character buffer.
        /// </summary>
        [DllImport("TwCameraLib.dll", EntryPoint = "InitializeCamera", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void InitializeCamera(StringBuilder cameraName);

        /// <summary>
        /// The first argument is an index into the list returned by GetMediaTypeList; the handle is
        /// the window used for the preview.
        /// </summary>
        [DllImport("TwCameraLib.dll", EntryPoint = "StartPreview", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void StartPreview(int medaiTypeIndex, IntPtr wndHandle);

        [DllImport("TwCameraLib.dll", EntryPoint = "StopPreview", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void StopPreview();

        [DllImport("TwCameraLib.dll", EntryPoint = "TakePhotoAsync", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void TakePhotoAsync();

        /// <summary>
        /// Both arguments are filled in by reference: a pointer to native memory and its length in
        /// bytes.
        /// </summary>
        [DllImport("TwCameraLib.dll", EntryPoint = "GetLastPhoto", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void GetLastPhoto(ref IntPtr byteArray, ref int dataLength);

        [DllImport("TwCameraLib.dll", EntryPoint = "FreePhotoMemory", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void FreePhotoMemory();

        [DllImport("TwCameraLib.dll", EntryPoint = "CloseEngine", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void CloseEngine();
    }
}
