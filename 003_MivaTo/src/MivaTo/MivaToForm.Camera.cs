/*
 * Runs a live camera preview in the form and captures still frames from it, and also sets up a
 * TWAIN scanning path. th picks the camera selected in li, wraps it in a CameraFrameSource, sets
 * the capture size and 20 fps, hooks OnNewFrame and OnPreviewPaint, and starts capture. Each frame
 * is kept in latestFrame and repainted into pictureBox1, scaled to fit 640x480. Choosing a new
 * resolution calls StopCamera, which unhooks and disposes the source, and then calls th again.
 * InitializeTwain starts a worker thread that lists sources and sends its UI updates through
 * jk.Invoke.
 */
namespace MivaTo
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Touchless.Vision.Camera;
    using Touchless.Vision.Contracts;

    public partial class MivaToForm : Form
    {
        #region "Methods"

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void tg(Boolean state)
        {
            this.button1.Enabled = state;
            this.button2.Enabled = state;
            this.button3.Enabled = state;
            this.li.Enabled = state;
            this.lm.Enabled = state;
            this.button4.Enabled = state;
        }

        /// <summary>
        /// Function to initialize Camera.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void th(int width = 0, int height = 0)
        {
            // When this check is false the method does nothing and the buttons keep their current
            // state.
            if (j.bg.ajd(236))
            {
                try
                {
                    object[] message = new object[4];
                    message[0] = j.bg.aje(17840);
                    message[1] = width;
                    message[2] = j.bg.aje(17898);
                    message[3] = height;
                    Console.WriteLine(string.Concat(message));

                    // Matches UpdateCameraButtons(false): button1 is disabled while button2 and
                    // button3 are enabled during capture.
                    this.button2.Enabled = true;
                    this.button1.Enabled = false;
                    this.button3.Enabled = true;

                    // If nothing is selected the cast yields null and camera.Name throws, which
                    // the catch below handles.
                    Camera camera = (Camera)this.li.SelectedItem;
                    Helper.WriteLine(j.bg.aje(17922));
                    Console.WriteLine(j.bg.aje(17970) + camera.Name);

                    this.SetFrameSource(new CameraFrameSource(camera));
                    Console.WriteLine(j.bg.aje(18022));

                    // A width of 0 is the default call. Height is then ignored and the first
                    // supported resolution is used; if the camera lists none, its own default size
                    // stays.
                    if (width == 0)
                    {
                        Console.WriteLine(j.bg.aje(18134));
                        if (this.cameraSource.Camera.SupportedResolutions != null && this.cameraSource.Camera.SupportedResolutions.Count() > 0)
                        {
                            Console.WriteLine(j.bg.aje(18172));
                            Size size = this.ParseResolution(this.cameraSource.Camera.SupportedResolutions[0]);
                            Console.WriteLine(j.bg.aje(18210));
                            this.cameraSource.Camera.CaptureWidth = size.Width;
                            this.cameraSource.Camera.CaptureHeight = size.Height;
                            Console.WriteLine(j.bg.aje(18250));
                        }
                        Console.WriteLine(j.bg.aje(18290));
                    }
                    else
                    {
                        Helper.WriteLine(j.bg.aje(18058));
                        this.cameraSource.Camera.CaptureWidth = width;
                        this.cameraSource.Camera.CaptureHeight = height;
                        Console.WriteLine(j.bg.aje(18096));
                    }

                    this.cameraSource.Camera.Fps = 20;
                    // tl removes this handler, so each stop and restart pair leaves exactly one
                    // subscription.
                    this.cameraSource.NewFrame += new Action<IFrameSource, Frame, double>(this.OnNewFrame);
                    Console.WriteLine(j.bg.aje(18328));
                    this.pictureBox1.Paint += new PaintEventHandler(this.OnPreviewPaint);
                    // Capture starts only after both handlers are attached, so the first frames
                    // are shown.
                    this.cameraSource.StartFrameCapture();
                    Console.WriteLine(j.bg.aje(18364));

                    this.lm.SelectedIndexChanged -= new EventHandler(this.OnResolutionChanged);
                    this.lm.DataSource = this.cameraSource.Camera.SupportedResolutions;
                    Helper.WriteLine(j.bg.aje(18400));
                    this.SelectCurrentResolution(camera);
                    Console.WriteLine(j.bg.aje(18436));
                    this.lm.SelectedIndexChanged += new EventHandler(this.OnResolutionChanged);
                    Console.WriteLine(j.bg.aje(18472));
                }
                catch (Exception e)
                {
                    // Any failure above lands here, including a missing selection or a bad
                    // resolution string.
                    this.li.Text = j.bg.aje(18508);
                    MessageBox.Show(e.Message);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Size ParseResolution(string resolution)
        {
            // Splits the string on the separator. Part 0 is the width and part 1 the height. A
            // string without the separator makes parts[1] throw, and a non-numeric part makes
            // int.Parse throw.
            string[] parts = resolution.Split(new string[] { j.bg.aje(18542) }, StringSplitOptions.None);
            int width = int.Parse(parts[0]);
            int height = int.Parse(parts[1]);
            return new Size(width, height);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnResolutionChanged(object sender, EventArgs e)
        {
            // The camera is stopped first so the old source's handlers and device are released
            // before th builds a new source at this size. Exceptions here are not caught.
            Size size = this.ParseResolution(this.lm.SelectedItem.ToString());
            this.StopCamera();
            this.th(size.Width, size.Height);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SelectCurrentResolution(Camera camera)
        {
            // The string built here must match a list entry exactly for IndexOf to find it. When
            // there is no match the index is -1 and the selection is left alone.
            string resolution = string.Concat(camera.CaptureWidth, j.bg.aje(18552), camera.CaptureHeight);
            int index = this.lm.Items.IndexOf(resolution);
            if (index > -1 && this.lm.SelectedIndex != index)
            {
                this.lm.SelectedIndex = index;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void tl()
        {
            appLog.fh(j.bg.aje(18562));
            if (this.cameraSource != null)
            {
                // The frame handler is removed before Dispose so no frame arrives for a disposed
                // camera. latestFrame keeps the last image after this.
                this.cameraSource.NewFrame -= new Action<IFrameSource, Frame, double>(this.OnNewFrame);
                this.cameraSource.Camera.Dispose();
                this.SetFrameSource(null);
                this.pictureBox1.Paint -= new PaintEventHandler(this.OnPreviewPaint);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPreviewPaint(object sender, PaintEventArgs e)
        {
            // Before the first frame arrives there is nothing to draw, and the box is left
            // unpainted.
            if (latestFrame != null)
            {
                Size size = this.FitPreviewSize(latestFrame.Width, latestFrame.Height);
                e.Graphics.DrawImage(latestFrame, 0, 0, size.Width, size.Height);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnNewFrame(IFrameSource source, Frame frame, double fps)
        {
            // Only the reference is stored and no copy is made. CaptureFrame clones it when it
            // needs a stable image.
            latestFrame = (Bitmap)frame.Image;
            // Invalidate schedules a repaint, and OnPreviewPaint then draws this frame.
            this.pictureBox1.Invalidate();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetFrameSource(CameraFrameSource frameSource)
        {
            // Passing null clears the source; tl uses this after disposing the camera.
            if (this.cameraSource == frameSource)
            {
                return;
            }
            this.cameraSource = frameSource;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void tp()
        {
            // All exceptions are swallowed, for example when cameraSource is null or
            // FitPreviewSize throws on a zero size.
            try
            {
                appLog.fh(j.bg.aje(18600));
                int height = this.cameraSource.Camera.CaptureHeight;
                int width = this.cameraSource.Camera.CaptureWidth;
                Size size = this.FitPreviewSize(width, height);
                this.pictureBox1.Height = size.Height;
                this.pictureBox1.Width = size.Width;
                // Height and Width were already set to the same values, so this reassigns the same
                // size.
                this.pictureBox1.Size = size;
            }
            catch
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Size FitPreviewSize(int width, int height)
        {
            // Scales to a width of 640 first. For 1280x720 the ratio is 2, giving 640x360. For
            // 800x800 the height of 640 is over 480, so it rescales to a height of 480 with a
            // ratio of 1.667 and a width of 480, giving 480x480. A width of 0 makes the ratio 0,
            // and the conversion of the infinite or NaN result throws.
            double ratio = width / 640d;
            int previewWidth = 640;
            int previewHeight = Convert.ToInt32(Math.Round(height / ratio));

            if (previewHeight > 480)
            {
                ratio = height / 480d;
                previewWidth = Convert.ToInt32(Math.Round(width / ratio));
                previewHeight = 480;
            }

            return new Size(previewWidth, previewHeight);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnStartClick(object sender, EventArgs e)
        {
            this.tf();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateCameraButtons(Boolean stopped)
        {
            // true means stopped: only button1 is enabled. false gives the reverse.
            appLog.fh(string.Concat(j.bg.aje(18660), stopped.ToString()));
            this.button1.Enabled = stopped;
            this.button2.Enabled = !stopped;
            this.button3.Enabled = !stopped;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StopCamera()
        {
            appLog.fh(j.bg.aje(18722));
            this.tl();
            this.UpdateCameraButtons(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnStopClick(object sender, EventArgs e)
        {
            this.StopCamera();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CaptureFrame()
        {
            appLog.fh(j.bg.aje(18746));
            // Returns when the camera is stopped, even though latestFrame may still hold the last
            // image.
            if (this.cameraSource == null || latestFrame == null)
            {
                return;
            }

            BitmapInfo info = new BitmapInfo();
            // The frame is cloned so later frames replacing the stored image do not change the
            // captured copy. The check above also returns while no frame has arrived yet and the
            // stored frame is still null.
            info.BitmapImage = (Bitmap)latestFrame.Clone();
            // These calls read info.BitmapImage and info, so the cloned image must be assigned
            // first.
            ayz(info, bge(info.BitmapImage));
            ayw(info, bdh(bcl(info)));
            this.pl(info);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnCaptureClick(object sender, EventArgs e)
        {
            this.CaptureFrame();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnCameraSettingsClick(object sender, EventArgs e)
        {
            try
            {
                // Does nothing when no camera is running. Any exception from the properties dialog
                // is ignored.
                appLog.fh(j.bg.aje(18776));
                if (this.cameraSource != null)
                {
                    this.cameraSource.Camera.ShowPropertiesDialog();
                }
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeTwain()
        {
            appLog.fh(j.bg.aje(18804));
            this.ms = new m.bc(this);
            vm(true);
            // Detached so the worker's later rebinding of jk's data source does not fire
            // refreshButton_Click.
            this.jk.SelectedIndexChanged -= new EventHandler(this.refreshButton_Click);
            ayq(this, bjr());
            Atalasoft.EZTwain.EZTwain.UniversalLicense(j.bg.aje(18834), 0);
            Atalasoft.EZTwain.EZTwain.SetAppTitle(j.bg.aje(18864));
            this.toolStripContainer1.Enabled = true;
            this.mn = new Colors.DeviceOptions();
            // Listing sources runs on its own thread. Every UI change it makes goes through
            // jk.Invoke.
            this.mq = new Thread(new ThreadStart(this.LoadSourcesWorker));
            this.mq.Start();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadSourcesWorker()
        {
            if (!j.bg.ajd(240))
            {
                return;
            }

            appLog.fh(j.bg.aje(18884));
            this.np(false);
            this.jk.Invoke(new MethodInvoker(this.uu));
            this.jk.Invoke(new ShowAutoCorrectation(this.SetConnectionState), new object[] { true });

            this.mp = Colors.DeviceOptions.ListSourceNames();
            // With no sources the state is set to disconnected, uv runs and the method returns
            // before binding, so the earlier DataSource stays.
            if (this.mp.Count == 0)
            {
                this.jk.Invoke(new ShowAutoCorrectation(this.SetConnectionState), new object[] { false });
                this.jk.Invoke(new MethodInvoker(this.uv));
                return;
            }

            this.jk.Invoke(new RefreshControlsDelegate(this.BindSourceList));
            // Unlike the surrounding steps, this call runs directly on the worker thread rather
            // than through Invoke.
            this.selectDefaultSource();
            this.jk.Invoke(new MethodInvoker(this.uw));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BindSourceList()
        {
            this.jk.DataSource = this.mp;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetConnectionState(Boolean connected)
        {
            vm(connected);
            // vm is first given the new state. The value passed to ayq comes from vm() when
            // connected and from bji() otherwise.
            ayq(this, connected ? vm() : bji());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ConfigureTrackBar(Colors.ScanRange setting, TrackBar trackBar)
        {
            appLog.fh(j.bg.aje(18926));

            // Each value is turned into text, parsed as a double and rounded, and the rounded text
            // is parsed as an int. For example 12.6 becomes 13. Math.Round rounds halves to even,
            // so 2.5 becomes 2, and a value outside the int range makes int.Parse throw.
            double first = Math.Round(double.Parse(bgw(setting).ToString()));
            bkm(trackBar, int.Parse(first.ToString()));

            double second = Math.Round(double.Parse(bgy(setting).ToString()));
            bkl(trackBar, int.Parse(second.ToString()));

            double third = Math.Round(double.Parse(bgz(setting).ToString()));
            bkk(trackBar, int.Parse(third.ToString()));

            double fourth = Math.Round(double.Parse(bha(setting).ToString()));
            blg(trackBar, int.Parse(fourth.ToString()));
        }

        #endregion
    }
}
