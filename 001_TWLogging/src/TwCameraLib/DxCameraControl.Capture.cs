using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;

namespace TwCameraLib
{
    /// <summary>
    /// A control that utilizes DirectX to provide image and video capture.
    /// </summary>
    public partial class DxCameraControl : Control
    {
        private static NativeAPI.LogMessage logCallback;

        /// <summary>
        /// The control constructor.
        /// </summary>
        public DxCameraControl()       
        {
            // Skipped in the designer so the native engine is never created inside the IDE.
            if (!IsInDesignMode)
            {
                if (IsDirectXSupported)
                {
                    TWLogging.TWLog.Instance.Initialize();
                    // Forces clear-text debug logging on for this control whatever the INI says.
                    TWLogging.TWLog.Instance.Settings.IsDebug = true;
                    TWLogging.TWLog.Instance.Settings.IsLoggingEnabled = true;
                    // Native log messages go to the .dbg.log file through the logger.
                    // The callback is kept in a field, so the collector does not free it while the
                    // engine still calls it.
                    logCallback = (string message) => {
                        TWLogging.TWLog.Instance.Debug(message, TWLogging.LogLevel.INFO, true);
                    };
                    NativeAPI.SetLogCallback(logCallback);
                    // Reading Handle creates the window, so the engine has a target for its WM_APP
                    // messages.
                    NativeAPI.CreateInstance(this.Handle);
                }

            }
        }
        /// <summary>
        /// Protected property to get/set whether or not control is in design mode
        /// </summary>
        protected bool IsInDesignMode
        {
            get
            {
                return (base.DesignMode == true || LicenseManager.UsageMode == LicenseUsageMode.Designtime);
            }
        }

        /// <summary>
        /// Disposes a control and closes the camera engine.
        /// </summary>
        /// <param name="disposing">Passed on to the base class.</param>
        protected override void Dispose(bool disposing)
        {
            if (!IsInDesignMode)
            {
                if (IsDirectXSupported)
                {
                    // Preview is stopped before the engine is closed; this runs whether disposing
                    // is true or false.
                    NativeAPI.StopPreview();
                    NativeAPI.CloseEngine();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the available cameras.
        /// </summary>
        /// <returns></returns>
        public List<string> GetAvailableCameras()
        {
            List<string> list = new List<string>();
            if (IsDirectXSupported)
            {
                string[] cameraNames;
                NativeAPI.GetCameraList(out cameraNames);
                if (cameraNames != null)
                {
                    list = new List<string>(cameraNames);
                }
            }
            return list;
        }
        /// <summary>
        /// Stops the preview.
        /// </summary>
        public void StopPreview()
        {
            if (IsDirectXSupported)
            {
                NativeAPI.StopPreview();
            }
            // Runs even without DirectX support, so any leftover preview panel is always removed.
            RemoveChildControls();
        }

        /// <summary>
        /// Takes Photo Async
        /// </summary>
        public void TakePhotoAsync()
        {
            if (IsDirectXSupported)
            {
                NativeAPI.TakePhotoAsync();
            }
        }
    }
}
