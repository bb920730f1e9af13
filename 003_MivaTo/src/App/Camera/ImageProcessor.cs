using System;
using System.Drawing;
using System.IO;
using App.Camera;
using ScanEditor;
using TwCameraLib;

namespace Scanning
{
    /// <summary>
    /// The DirectX camera back-end: DxCameraControl shows the preview itself, so no live frames are
    /// raised; a still (cfs) arrives through the control's photo event as an image.
    /// </summary>
    internal class ImageProcessor : ICameraControl, IDisposable
    {
        private readonly DxCameraControl control;

        public event EventHandler<ImageEventArgs> OnStillImageCaptured;

        public event EventHandler<ImageEventArgs> OnImageReceived;

        internal ImageProcessor(DxCameraControl control)
        {
            this.control = control;
            this.control.OnTakePhoto += PhotoTaken;
        }

        public string[] GetCameraList()
        {
            return control.GetAvailableCameras().ToArray();
        }

        public string[] GetCameraResolutionList(string b)
        {
            return control.GetMediaTypeList(b).ToArray();
        }

        public string[] GetCameraStillResolutionList(string b)
        {
            return GetCameraResolutionList(b);
        }

        public void ShowProperties()
        {
        }

        /// <summary>Starts the preview of the camera in the media type whose name is given.</summary>
        public void Start(string b, string d, string e)
        {
            control.StartPreview(b, Math.Max(0, control.GetMediaTypeList(b).IndexOf(d)));
        }

        public void Stop()
        {
            control.StopPreview();
        }

        public void Unload()
        {
            Stop();
        }

        /// <summary>Takes a still.</summary>
        internal void cfs()
        {
            control.TakePhotoAsync();
        }

        private void PhotoTaken(byte[] imageData)
        {
            if (OnStillImageCaptured != null)
            {
                OnStillImageCaptured(this, new ImageEventArgs(Image.FromStream(new MemoryStream(imageData))));
            }
        }

        public void Dispose()
        {
            control.OnTakePhoto -= PhotoTaken;
            Stop();
        }
    }
}
