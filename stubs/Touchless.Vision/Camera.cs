// Stand-in for Touchless.Vision.Camera: a webcam is a device, so there is one virtual camera. Its
// frames are generated pictures (a moving bar and the frame number) at the asked capture size and
// frame rate, made on a timer thread and, like a capture driver that posts its frames to the
// message loop, handed to the thread that started the capture when that thread runs Windows Forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Touchless.Vision.Contracts;

namespace Touchless.Vision.Camera
{
    public static class CameraService
    {
        public static IList<Camera> AvailableCameras
        {
            get { return new List<Camera> { new Camera("Virtual Camera") }; }
        }
    }

    public class Camera : IDisposable
    {
        private static readonly List<string> Resolutions = new List<string> { "640x480", "1280x720", "320x240" };

        internal Camera(string name)
        {
            Name = name;
            CaptureWidth = 640;
            CaptureHeight = 480;
            Fps = 30;
        }

        public string Name { get; private set; }

        /// <summary>Like a camera whose driver lists no modes: it captures at the size it is given.</summary>
        public IList<string> SupportedResolutions { get { return new List<string>(); } }

        public List<string> SupportedCapturePinResolutions { get { return new List<string>(Resolutions); } }

        public List<string> SupportedStillPinResolutions { get { return new List<string>(Resolutions); } }

        public int CaptureWidth { get; set; }

        public int CaptureHeight { get; set; }

        /// <summary>The preview pin is the capture size.</summary>
        public int CapturePinWidth { get { return CaptureWidth; } set { CaptureWidth = value; } }

        public int CapturePinHeight { get { return CaptureHeight; } set { CaptureHeight = value; } }

        public int StillPinWidth { get; set; }

        public int StillPinHeight { get; set; }

        public int Fps { get; set; }

        public void ShowPropertiesDialog()
        {
            MessageBox.Show(Name + ": " + CaptureWidth + "x" + CaptureHeight + ", " + Fps + " fps", Name);
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class CameraFrameSource : IFrameSource
    {
        private System.Threading.Timer timer;
        private SynchronizationContext context;
        private int frameNumber;

        public CameraFrameSource(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; private set; }

        public event Action<IFrameSource, Frame, double> NewFrame;

        /// <summary>Still-pin frames; the virtual camera has no still button, so none come.</summary>
        public event Action<IFrameSource, Frame, double> StillFrame;

        public bool StartFrameCapture()
        {
            context = SynchronizationContext.Current as WindowsFormsSynchronizationContext;
            int fps = Camera.Fps > 0 ? Camera.Fps : 30;
            timer = new System.Threading.Timer(OnTick, null, 0, 1000 / fps);
            return true;
        }

        public void StopFrameCapture()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void OnTick(object state)
        {
            if (context != null)
            {
                context.Post(Deliver, null);
            }
            else
            {
                Deliver(null);
            }
        }

        private void Deliver(object state)
        {
            // A frame that was still on its way when the capture stopped is dropped.
            Action<IFrameSource, Frame, double> handler = NewFrame;
            if (handler != null && timer != null)
            {
                handler(this, new Frame(Generate(Camera.CaptureWidth, Camera.CaptureHeight, Interlocked.Increment(ref frameNumber))), Camera.Fps);
            }
        }

        private static Bitmap Generate(int width, int height, int number)
        {
            Bitmap image = new Bitmap(Math.Max(width, 1), Math.Max(height, 1));
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.FromArgb(40, 60, 90));
                int bar = Math.Max(image.Width / 10, 1);
                graphics.FillRectangle(Brushes.Orange, number * 8 % image.Width, 0, bar, image.Height);
                graphics.DrawString("Frame " + number, SystemFonts.DefaultFont, Brushes.White, 10, 10);
            }
            return image;
        }
    }
}
