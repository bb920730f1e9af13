/*
 * Hands out one shared camera backend per process and wraps Touchless webcam capture behind
 * ICameraControl. GetCameraService creates a CameraManager or an ImageProcessor on first request
 * and returns the same instance afterwards. Release stops or disposes whichever instances exist
 * and clears them, so the next request builds fresh ones. CameraManager fills a name-to-camera map
 * by enumeration; Start refreshes that map, builds a frame source with the parsed pin sizes, hooks
 * its frame events and starts capture. Incoming frames go to the single handler registered for
 * each event and are dropped while a stop is under way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Colors;
using Diagnostics2;
using Localization;
using ScanEditor;
using Scanning;
using Touchless.Vision.Contracts;
using TwCameraLib;
using TouchlessCamera = Touchless.Vision.Camera.Camera;
using TouchlessCameraService = Touchless.Vision.Camera.CameraService;
using TouchlessFrameSource = Touchless.Vision.Camera.CameraFrameSource;

namespace App.Camera
{
    static class CameraServiceProvider
    {
        /// <summary>
        /// The cached instances live in static fields, so every caller shares them until Release
        /// clears them.
        /// </summary>
        private static CameraManager cameraManager;

        private static ImageProcessor dxCameraHost;

        internal static ICameraControl GetCameraService(BackendKind kind, Control control)
        {
            // When compatibility mode is not needed, the requested kind is overridden, so DirectX
            // is only ever reached in compatibility mode.
            if (!PlatformInfo.NeedsCompatibilityMode())
            {
                kind = BackendKind.Touchless;
            }
            if (kind == BackendKind.Touchless)
            {
                if (cameraManager == null)
                {
                    cameraManager = new CameraManager();
                }
                Logger.GetInstance().WriteMessage(StringTable.dnq(41996), LogLevel.Info, true);
                return cameraManager;
            }
            if (kind == BackendKind.DirectX)
            {
                if (dxCameraHost == null)
                {
                    // The control is only used when the host is first created; later calls reuse
                    // that host and ignore the control they pass. It must be a DxCameraControl, or
                    // the cast throws InvalidCastException.
                    dxCameraHost = new ImageProcessor((DxCameraControl)control);
                }
                Logger.GetInstance().WriteMessage(StringTable.dnq(42050), LogLevel.Info, true);
                return dxCameraHost;
            }
            // Any other kind yields null, so callers must check the result.
            return null;
        }

        internal static void Release()
        {
            Logger.GetInstance().WriteMessage(StringTable.dnq(42090), LogLevel.Info, true);
            // The webcam manager is stopped before it is dropped, so a running capture is halted by
            // Release.
            if (cameraManager != null)
            {
                cameraManager.Stop();
            }
            // Clearing the field makes the next Touchless request construct a new CameraManager.
            cameraManager = null;
            if (dxCameraHost != null)
            {
                dxCameraHost.Dispose();
            }
            // The DirectX host is disposed rather than stopped, and it is likewise rebuilt on the
            // next request.
            dxCameraHost = null;
            Logger.GetInstance().WriteMessage(StringTable.dnq(42160), LogLevel.Info, true);
        }
    }

    internal class CameraManager : ICameraControl
    {
        private bool isStopInProgress;

        /// <summary>
        /// The keys are static and shared by all instances, while each instance keeps its own
        /// handler list.
        /// </summary>
        private static readonly object imageReceivedKey;
        private EventHandlerList imageReceivedHandlers;
        private static readonly object stillImageCapturedKey;
        private EventHandlerList stillImageCapturedHandlers;
        private Dictionary<string, TouchlessCamera> cameras;
        private TouchlessFrameSource frameSource;

        public bool IsStopInProgress { get { return isStopInProgress; } set { isStopInProgress = value; } }

        public event EventHandler<ImageEventArgs> OnStillImageCaptured
        {
            add
            {
                // Each add disposes the list and starts a new one, so only the most recently added
                // handler stays registered and earlier subscribers stop receiving events.
                stillImageCapturedHandlers.Dispose();
                stillImageCapturedHandlers = new EventHandlerList();
                stillImageCapturedHandlers.AddHandler(stillImageCapturedKey, value);
            }

            remove
            {
                // Removing a handler that is not the current one leaves the list unchanged.
                stillImageCapturedHandlers.RemoveHandler(stillImageCapturedKey, value);
            }
        }

        public event EventHandler<ImageEventArgs> OnImageReceived
        {
            add
            {
                imageReceivedHandlers.Dispose();
                imageReceivedHandlers = new EventHandlerList();
                imageReceivedHandlers.AddHandler(imageReceivedKey, value);
            }

            remove
            {
                imageReceivedHandlers.RemoveHandler(imageReceivedKey, value);
            }
        }

        public string[] GetCameraList()
        {
            // The map is rebuilt on every call, so a camera that has disappeared can no longer be
            // looked up by name.
            cameras.Clear();
            List<string> names = new List<string>();
            using (IEnumerator<TouchlessCamera> enumerator = TouchlessCameraService.AvailableCameras.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TouchlessCamera camera = enumerator.Current;
                    Logger.GetInstance().WriteMessage(StringTable.dnq(42226) + camera.Name, LogLevel.Info, true);
                    // Duplicate names are logged but skipped, so if two devices report the same
                    // name, the name maps to the first one enumerated.
                    if (names.Contains(camera.Name))
                    {
                        continue;
                    }
                    names.Add(camera.Name);
                    cameras.Add(camera.Name, camera);
                }
            }
            return names.ToArray();
        }

        public string[] GetCameraResolutionList(string b)
        {
            // An unknown name returns an empty array rather than throwing.
            if (cameras.ContainsKey(b))
            {
                return cameras[b].SupportedCapturePinResolutions.ToArray();
            }
            return new string[0];
        }

        public string[] GetCameraStillResolutionList(string b)
        {
            if (!cameras.ContainsKey(b))
            {
                return new string[0];
            }
            TouchlessCamera camera = cameras[b];
            // A null list and an empty list both produce an empty array, so callers only need to
            // check Length.
            if (camera.SupportedStillPinResolutions == null)
            {
                return new string[0];
            }
            if (camera.SupportedStillPinResolutions.Count <= 0)
            {
                return new string[0];
            }
            return camera.SupportedStillPinResolutions.ToArray();
        }

        public void ShowProperties()
        {
            try
            {
                // The dialog can only be opened while a capture source exists; any exception from
                // it is logged and swallowed.
                if (frameSource != null)
                {
                    frameSource.Camera.ShowPropertiesDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().WriteMessage(StringTable.dnq(42286) + ex.Message, LogLevel.Info, true);
            }
        }

        private Size ParseSize(string resolution)
        {
            // Null or empty input yields 0 by 0 without logging.
            if (resolution == null || resolution.Equals(""))
            {
                return new Size(0, 0);
            }
            try
            {
                // Only the first two parts are used, and extra parts are ignored. If there is no
                // separator, parts[1] throws, and a non-numeric part makes int.Parse throw; either
                // way the exception is logged and 0 by 0 is returned.
                string[] parts = resolution.Split(new string[] { StringTable.dnq(42364) }, StringSplitOptions.None);
                int width = int.Parse(parts[0]);
                int height = int.Parse(parts[1]);
                return new Size(width, height);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().WriteMessage(StringTable.dnq(42374) + ex.Message, LogLevel.Info, true);
            }
            return new Size(0, 0);
        }

        /// <summary>
        /// b is the camera name, d the capture resolution and e the still resolution, each as text
        /// that ParseSize reads.
        /// </summary>
        public void Start(string b, string d, string e)
        {
            // When this check fails, Start returns without logging or touching any state.
            if (!StringTable.dnp(504))
            {
                return;
            }
            Logger.GetInstance().WriteMessage(StringTable.dnq(42474) + b + StringTable.dnq(37510) + d, LogLevel.Info, true);
            // Calling Start while capturing first tears down the current source, so a restart
            // never leaves two sources running.
            if (frameSource != null)
            {
                Stop();
            }
            IsStopInProgress = false;
            // The map is refreshed so that newly attached cameras can be found; an unknown name
            // leaves frameSource null and returns silently.
            GetCameraList();
            TouchlessCamera camera;
            cameras.TryGetValue(b, out camera);
            if (camera == null)
            {
                return;
            }
            frameSource = new TouchlessFrameSource(camera);
            frameSource.Camera.CapturePinWidth = ParseSize(d).Width;
            frameSource.Camera.CapturePinHeight = ParseSize(d).Height;
            frameSource.Camera.StillPinWidth = ParseSize(e).Width;
            frameSource.Camera.StillPinHeight = ParseSize(e).Height;
            // The frame rate is fixed at 20 regardless of the chosen resolution.
            frameSource.Camera.Fps = 20;
            frameSource.NewFrame += new Action<IFrameSource, Frame, double>(OnNewFrame);
            frameSource.StillFrame += new Action<IFrameSource, Frame, double>(OnStillFrame);
            frameSource.StartFrameCapture();
            Logger.GetInstance().WriteMessage(StringTable.dnq(42540), LogLevel.Info, true);
        }

        public void Stop()
        {
            if (frameSource == null)
            {
                return;
            }
            // The flag stays set for the whole shutdown, so frames that arrive mid-teardown are
            // dropped by the frame handlers.
            IsStopInProgress = true;
            // A new delegate with the same target and method compares equal, so this unsubscribe
            // removes the one added in Start.
            frameSource.NewFrame -= new Action<IFrameSource, Frame, double>(OnNewFrame);
            frameSource.StillFrame -= new Action<IFrameSource, Frame, double>(OnStillFrame);
            frameSource.StopFrameCapture();
            frameSource.Camera.Dispose();
            // Nulling the source makes later Stop calls no-ops and lets ShowProperties detect that
            // capture is idle.
            frameSource = null;
            IsStopInProgress = false;
        }

        private void OnStillFrame(IFrameSource b, Frame d, double e)
        {
            Logger.GetInstance().WriteMessage(StringTable.dnq(42616), LogLevel.Info, true);
            // The event args are built before the flag check, so a frame arriving during a stop is
            // wrapped and then discarded.
            ImageEventArgs args = new ImageEventArgs(d.Image);
            if (IsStopInProgress)
            {
                return;
            }
            RaiseStillImageCaptured(args);
        }

        private void RaiseStillImageCaptured(ImageEventArgs b)
        {
            EventHandler<ImageEventArgs> handler = (EventHandler<ImageEventArgs>)stillImageCapturedHandlers[stillImageCapturedKey];
            if (handler != null)
            {
                // Handlers receive a null sender, so they cannot tell which manager raised the
                // event.
                handler(null, b);
            }
        }

        private void OnNewFrame(IFrameSource b, Frame d, double e)
        {
            ImageEventArgs args = new ImageEventArgs(d.Image);
            if (IsStopInProgress)
            {
                return;
            }
            RaiseImageReceived(args);
        }

        private void RaiseImageReceived(ImageEventArgs b)
        {
            EventHandler<ImageEventArgs> handler = (EventHandler<ImageEventArgs>)imageReceivedHandlers[imageReceivedKey];
            if (handler != null)
            {
                handler(null, b);
            }
        }

        /// <summary>
        /// Unload is identical to Stop; the camera map and the registered handlers survive it.
        /// </summary>
        public void Unload() { Stop(); }

        public CameraManager()
        {
            cameras = new Dictionary<string, TouchlessCamera>();
            imageReceivedHandlers = new EventHandlerList();
            stillImageCapturedHandlers = new EventHandlerList();
        }

        /// <summary>
        /// The keys are created once per process, before any instance can use them.
        /// </summary>
        static CameraManager()
        {
            imageReceivedKey = new object();
            stillImageCapturedKey = new object();
        }
    }
}
