/*
 * Drives a camera back-end for a popup window. SetBackend connects the back-end's frame and still
 * events to the popup's own events, raised again with the popup as sender, and then fills the
 * camera list. Choosing a camera refills the size list. Choosing a size, or finding that there are
 * none, starts that camera at that size. The popup reports each show and hide through
 * StateChanged, and aag stops the camera and asks the owner to clear its preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Camera;
using ScanEditor;

namespace Filters
{
    /// <summary>
    /// The camera popup of the Camera tab: the camera and its size, the preview's layout, taking a
    /// picture and the camera's settings. It runs the back-end the window hands it: live frames go
    /// out as PreviewRequested, stills as DataReceived, the picture button as RunPostScanClick.
    /// </summary>
    internal class ScanOptions : Form
    {
        public event EventHandler<FlagEventArgs> StateChanged;

        public event EventHandler RunPostScanClick;

        public event EventHandler<ImageEventArgs> DataReceived;

        public event EventHandler<ImageEventArgs> PreviewRequested;

        public event MethodInvoker PreviewCleared;

        private ICameraControl backend;
        private readonly ComboBox cameraCombo = new ComboBox();
        private readonly ComboBox resolutionCombo = new ComboBox();
        private readonly CheckBox fitCheck = new CheckBox();
        private readonly Button pictureButton = new Button();
        private readonly Button propertiesButton = new Button();

        public ScanOptions()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(220, 150);
            cameraCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            cameraCombo.SetBounds(10, 10, 200, 21);
            cameraCombo.SelectedIndexChanged += CameraChanged;
            resolutionCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            resolutionCombo.SetBounds(10, 40, 200, 21);
            resolutionCombo.SelectedIndexChanged += ResolutionChanged;
            fitCheck.Text = "Fit";
            fitCheck.Checked = true;
            fitCheck.SetBounds(10, 70, 200, 21);
            pictureButton.Text = "Take picture";
            pictureButton.SetBounds(10, 100, 95, 32);
            // The picture button only raises RunPostScanClick and takes no still itself; a still
            // that is taken comes back through DataReceived.
            pictureButton.Click += delegate { if (RunPostScanClick != null) RunPostScanClick(this, EventArgs.Empty); };
            propertiesButton.Text = "Settings";
            propertiesButton.SetBounds(115, 100, 95, 32);
            propertiesButton.Click += delegate { backend.ShowProperties(); };
            Controls.AddRange(new Control[] { cameraCombo, resolutionCombo, fitCheck, pictureButton, propertiesButton });
            // Raised on every show and hide, carrying the new Visible value.
            VisibleChanged += delegate { if (StateChanged != null) StateChanged(this, new FlagEventArgs(Visible)); };
        }

        /// <summary>Takes the back-end, lists its cameras and starts the first one.</summary>
        internal void SetBackend(ICameraControl backend)
        {
            this.backend = backend;
            // Each call adds another pair of forwarding handlers to the back-end it is given.
            backend.OnImageReceived += delegate (object sender, ImageEventArgs e) { if (PreviewRequested != null) PreviewRequested(this, e); };
            backend.OnStillImageCaptured += delegate (object sender, ImageEventArgs e) { if (DataReceived != null) DataReceived(this, e); };
            cameraCombo.Items.AddRange(backend.GetCameraList());
            if (cameraCombo.Items.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, so this chains through
                // CameraChanged and ResolutionChanged to StartCamera; with no cameras, nothing
                // starts.
                cameraCombo.SelectedIndex = 0;
            }
        }

        /// <summary>Stretch fills the preview with the frame; otherwise the frame keeps its size.</summary>
        internal ImageLayout GetImageLayout()
        {
            return fitCheck.Checked ? ImageLayout.Stretch : ImageLayout.Center;
        }

        private void CameraChanged(object sender, EventArgs e)
        {
            resolutionCombo.Items.Clear();
            resolutionCombo.Items.AddRange(backend.GetCameraResolutionList((string)cameraCombo.SelectedItem));
            if (resolutionCombo.Items.Count > 0)
            {
                // Selecting the first size starts the camera through ResolutionChanged.
                resolutionCombo.SelectedIndex = 0;
            }
            else
            {
                // With no sizes the camera still starts, with a null size. ImageProcessor's
                // IndexOf then gives -1, and Math.Max turns that into media type 0.
                StartCamera();
            }
        }

        private void ResolutionChanged(object sender, EventArgs e)
        {
            StartCamera();
        }

        private void StartCamera()
        {
            string resolution = (string)resolutionCombo.SelectedItem;
            // One size serves as both the preview size and the still size; ImageProcessor reads
            // only the second argument.
            backend.Start((string)cameraCombo.SelectedItem, resolution, resolution);
        }

        /// <summary>Stops the camera and clears the preview before the popup closes.</summary>
        internal void aag()
        {
            // backend stays null until SetBackend runs, so closing a popup that never got one
            // skips the stop.
            if (backend != null)
            {
                backend.Stop();
            }
            if (PreviewCleared != null)
            {
                // The owner is asked to clear its preview whether or not a back-end was set.
                PreviewCleared();
            }
        }
    }
}
