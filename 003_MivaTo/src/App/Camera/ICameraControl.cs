using System;
using ScanEditor;

namespace App.Camera
{
    /// <summary>A camera back-end: its cameras and their sizes, live frames and stills, start and stop.</summary>
    internal interface ICameraControl
    {
        event EventHandler<ImageEventArgs> OnStillImageCaptured;

        event EventHandler<ImageEventArgs> OnImageReceived;

        string[] GetCameraList();

        string[] GetCameraResolutionList(string b);

        string[] GetCameraStillResolutionList(string b);

        void ShowProperties();

        void Start(string b, string d, string e);

        void Stop();

        void Unload();
    }

    /// <summary>The camera back-ends: Touchless (DirectShow webcams) and the DirectX engine of DxCameraControl.</summary>
    internal enum BackendKind
    {
        Touchless,
        DirectX
    }
}
