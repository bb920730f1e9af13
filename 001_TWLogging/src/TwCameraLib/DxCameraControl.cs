/*
 * Connects a WinForms control to a native capture engine: support is detected once from the
 * Windows version and, on Windows 10 and later, a media-feature registry key. Camera setup sends
 * the engine a name, then waits while pumping messages for the initialization message to reach
 * this window. Engine notifications arrive as WM_APP-based window messages, and a taken photo is
 * copied into a managed array and passed to OnTakePhoto before the native buffer is released.
 * Preview renders into a docked child panel whose clicks are forwarded as the control's own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Threading;

namespace TwCameraLib
{
    public partial class DxCameraControl : Control
    {
        [DllImport("ntdll.dll", SetLastError = true)]
        internal static extern uint RtlGetVersion(ref OsVersionInfo versionInformation);

        /// <summary>
        /// Laid out for RtlGetVersion: five 32-bit fields, then a 128-character Unicode buffer, 276
        /// bytes in all; the size field must hold that count before the call, which is why the
        /// constructor takes it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct OsVersionInfo
        {
            internal OsVersionInfo(UInt32 size) : this()
            {
                OsVersionInfoSize = size;
            }
            private readonly UInt32 OsVersionInfoSize;
            internal readonly UInt32 MajorVersion;
            internal readonly UInt32 MinorVersion;
            private readonly UInt32 BuildNumber;
            private readonly UInt32 PlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            private readonly string CSDVersion;
        }
        /// <summary>
        /// Caches the result of the support check, so the version and registry lookups run only on
        /// the first query.
        /// </summary>
        short IsDirectXSupportedFlag = -1; // -1: info is not ready, 0: directX is not supported, 1: directX is supported
        const int INIT_INTERVAL_MS = 20;
        const int MAX_INIT_WAIT_MS = 3000;
        ManualResetEvent _engineInitializationEvent = new ManualResetEvent(false);
        /// <summary>
        /// Checks if the DirectX is supported.
        /// </summary>
        private bool IsDirectXSupported
        {
            get
            {
                // flag: -1: info is not ready, 0: no, 1: yes
                if (IsDirectXSupportedFlag == 1)
                {
                    return true;
                }
                if (IsDirectXSupportedFlag == 0)
                {
                    return false;
                }
                // RtlGetVersion reports the actual Windows version, while Environment.OSVersion,
                // used below for the older check, can report a lower one to a process without a
                // compatibility manifest.
                OsVersionInfo osv = new OsVersionInfo((UInt32)Marshal.SizeOf(typeof(OsVersionInfo)));
                RtlGetVersion(ref osv);
                // for windows 10 and later
                if (osv.MajorVersion >= 10)
                {
                    // On Windows 10 and later, support depends only on whether the media feature
                    // key exists; the check below is not reached.
                    if (IsMediaFeatureInstalled())
                    {
                        IsDirectXSupportedFlag = 1;
                        return true;
                    }
                    else
                    {
                        IsDirectXSupportedFlag = 0;
                        return false;
                    }
                }
                // for windows 8 and windows 8.1
                if (((Environment.OSVersion.Version.Major == 6)
                        && (Environment.OSVersion.Version.Minor > 1)) || (Environment.OSVersion.Version.Major > 6))
                {
                    IsDirectXSupportedFlag = 1;
                    return true;
                }
                IsDirectXSupportedFlag = 0;
                return false;
            }
        }

        private static bool IsMediaFeatureInstalled()
        {
            const string name =
                "SOFT" + "WARE\\Microsoft\\Windows\\CurrentVersion\\Setup\\WindowsFeatures\\WindowsMediaVersion";
            // Only the key's presence is tested; no value under it is read.
            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(name, false);
            if (key == null)
                return false;
            key.Close();
            return true;
        }

        /// <summary>
        /// OnTakePhoto event handler
        /// </summary>
        public event OnTakePhotoDelegate OnTakePhoto;

        /// <summary>
        /// Window process callback.
        /// </summary>
        /// <param name="m"></param>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            const int WM_APP = 0x8000;
            switch (m.Msg)
            {
                // WM_APP is 0x8000, so the engine's codes are 0x8001 for capture events, 0x8002
                // for initialization done and 0x8003 for photo taken.
                case WM_APP + 1:
                    NativeAPI.OnCaptureEvent(m.Msg, m.WParam, m.LParam);
                    break;
                case WM_APP + 2:
                    // Releases a WaitForEngineInitialization loop or the StartPreview wait blocked
                    // on this event.
                    _engineInitializationEvent.Set();
                    TWLogging.TWLog.Instance.Debug("Capture engine initialized event received.", TWLogging.LogLevel.INFO, true);
                    break;
                case WM_APP + 3:
                    // photo taken
                    int size = 0;
                    IntPtr photoAddress = IntPtr.Zero;
                    TWLogging.TWLog.Instance.Debug("Capture engine photo taken event received.", TWLogging.LogLevel.INFO, true);
                    NativeAPI.GetLastPhoto(ref photoAddress, ref size);
                    byte[] photoBuffer = new byte[size];
                    // The photo is copied into managed memory before the handler runs and
                    // FreePhotoMemory comes after it, so handlers may keep the array after the
                    // native buffer is gone.
                    Marshal.Copy(photoAddress, photoBuffer, 0, photoBuffer.Length);
                    if (OnTakePhoto != null)
                    {
                        OnTakePhoto(photoBuffer);
                    }
                    NativeAPI.FreePhotoMemory();
                    break;
                default:
                    break;
            }
            // Every message, handled or not, still reaches the base window procedure.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Process synchronization waits for the engine initialization event.
        /// WaitForEngineInitialization must be the first method that is called before any other engine method.
        /// </summary>
        private void WaitForEngineInitialization()
        {
            int totalWaitTimeMS = 0;
            // Counts only timed-out 20 ms waits up to 3000 ms, about 151 slices; time spent in
            // DoEvents is extra, and on timeout the method returns without reporting it.
            while (totalWaitTimeMS <= MAX_INIT_WAIT_MS)
            {
                try
                {
                    if (_engineInitializationEvent.WaitOne(INIT_INTERVAL_MS))
                    {
                        break;
                    }
                    else
                    {
                        // When called on the control's thread, pumping messages lets WndProc run
                        // and receive the initialization message that sets the event; a plain
                        // blocking wait would not see it.
                        System.Windows.Forms.Application.DoEvents();
                        totalWaitTimeMS += INIT_INTERVAL_MS;
                    }
                }
                catch (Exception e1)
                {
                    Console.WriteLine("WaitForEngineInitialization exception: " + e1.Message);
                    break;
                }
            }
        }

        /// <summary>
        /// Initializes the camera.
        /// </summary>
        /// <param name="cameraName"></param>
        private void InitializeCamera(string cameraName)
        {
            // Reset first, so a Set left from an earlier camera cannot satisfy the wait for this
            // one.
            _engineInitializationEvent.Reset();
            NativeAPI.InitializeCamera(new System.Text.StringBuilder(cameraName));
            WaitForEngineInitialization();
        }

        /// <summary>
        /// Gets the media type list.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <returns></returns>
        public List<string> GetMediaTypeList(string cameraName)
        {
            List<string> list = new List<string>();
            if (IsDirectXSupported)
            {
                // The media types are queried after the named camera is initialized, so the list
                // belongs to that camera.
                InitializeCamera(cameraName);
                string[] videoTypeNames;
                NativeAPI.GetMediaTypeList(out videoTypeNames);
                if (videoTypeNames != null)
                {
                    list = new List<string>(videoTypeNames);
                }
            }
            return list;
        }

        /// <summary>
        /// Removes all child control.
        /// </summary>
        private void RemoveChildControls()
        {
            // Goes from the last child to the first, because disposing a control removes it from
            // Controls and shifts later indices.
            for (int i = this.Controls.Count; i > 0; --i)
            {
                this.Controls[i - 1].Dispose();
            }
        }

        /// <summary>
        /// Adds a preview control.
        /// </summary>
        /// <returns></returns>
        private IntPtr AddPreviewControl()
        {
            Panel panel = new Panel();
            panel.Dock = DockStyle.Fill;
            panel.Margin = new Padding(0);
            panel.Padding = new Padding(0);
            panel.Click += new EventHandler(this.PreviewControl_Click);
            this.Controls.Add(panel);
            // The panel's window handle is what the engine receives as the preview target.
            return panel.Handle;
        }

        /// <summary>
        /// Previews the control_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PreviewControl_Click(object sender, EventArgs e)
        {
            // Raises this control's Click with the panel's event args, so subscribers see clicks
            // on the preview as clicks on the control.
            this.InvokeOnClick(this, e);
        }

        /// <summary>
        /// Starts the preview.
        /// </summary>
        public void StartPreview(string cameraName, int mediaType)
        {
            if (!IsDirectXSupported)
            {
                return;
            }
            if (cameraName == null || cameraName.Equals(""))
            {
                return;
            }
            InitializeCamera(cameraName);
            RemoveChildControls();
            IntPtr panelHandle = AddPreviewControl();
            // Returns at once when initialization already completed; otherwise waits up to one
            // more second before starting the preview.
            _engineInitializationEvent.WaitOne(1000); // wait for engine initialization
            NativeAPI.StartPreview(mediaType, panelHandle);
        }

    }
}
