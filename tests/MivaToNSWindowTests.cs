/*
 * Tests the second window through its private members, building a new window in each test. The
 * scanner registry and the joystick manager are reached through GetInstance, so handlers and
 * devices that a test subscribes or starts must be released before the window goes. WaitFor pumps
 * the message loop for results that arrive on other threads, such as camera frames, a phone's TCP
 * connection and joystick polling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Data;
using Xunit;

namespace MivaTo.Tests
{
    /// <summary>The second window's jobs, on the window as MivaToNS.exe builds it (behind its gate).</summary>
    public class MivaToNSWindowTests : IDisposable
    {
        private readonly MivaToNS.MivaTo window = new MivaToNS.MivaTo();

        public MivaToNSWindowTests()
        {
            // Reading Handle creates the window handle at once, so later calls that use it do not
            // fail.
            IntPtr handle = window.Handle;
        }

        /// <summary>The scanners are one for the program: the window's handlers leave them with the window.</summary>
        public void Dispose()
        {
            MivaToMain.Scanning.ScannerRegistry registry = MivaToMain.Scanning.ScannerRegistry.GetInstance();
            // Delegates built from the same target and method compare equal, so -= removes the
            // handlers the window added to the shared registry.
            registry.PageScanned -= Handler("AddThumbnail");
            registry.ImageReady -= Handler("HandleImageReady");
            window.Dispose();
        }

        private EventHandler<ScanEditor.ImageEventArgs> Handler(string name)
        {
            return (EventHandler<ScanEditor.ImageEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<ScanEditor.ImageEventArgs>), window, typeof(MivaToNS.MivaTo).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance));
        }

        private object Field(string name)
        {
            return typeof(MivaToNS.MivaTo).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        }

        private object Call(string name, params object[] arguments)
        {
            foreach (MethodInfo method in typeof(MivaToNS.MivaTo).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (method.Name == name && method.GetParameters().Length == arguments.Length)
                {
                    return method.Invoke(window, arguments);
                }
            }
            throw new MissingMethodException(name);
        }

        private TwImageListView Strip
        {
            get { return (TwImageListView)Field("ImageList"); }
        }

        private static Bitmap Picture(Color color)
        {
            Bitmap picture = new Bitmap(40, 30);
            using (Graphics graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(color);
            }
            return picture;
        }

        /// <summary>Lets the window's message loop run until the condition holds (at most five seconds).</summary>
        internal static void WaitFor(Func<bool> condition)
        {
            // The loop makes at most 100 checks, 50 ms apart, so about five seconds. It returns
            // without failing when time runs out.
            for (int wait = 0; wait < 100 && !condition(); wait++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void ImportingWritesOneRecordPerPictureInTheChosenColourModeForTheHost()
        {
            // The variable named by the string table is pointed at the temp folder before the
            // import runs.
            Environment.SetEnvironmentVariable(Localization.StringTable.dnq(10668), Path.GetTempPath());
            Strip.AddImage(Picture(Color.Orange));
            Strip.AddImage(Picture(Color.Navy));

            Call("ImportImages", Strip.Items, ImageExport.ColorType.Color);

            List<Image> pictures = ApplicationHost.asu().ReadImport();
            Assert.Equal(2, pictures.Count);
            Assert.All(pictures, picture => Assert.Equal(PixelFormat.Format24bppRgb, picture.PixelFormat));
            // The second record keeps the order of the strip: Navy is (0, 0, 128) and comes out
            // unchanged in 24-bit RGB.
            Assert.Equal(Color.FromArgb(0, 0, 128), ((Bitmap)pictures[1]).GetPixel(5, 5));
        }
        [Fact]
        public void AScanThroughTheScanTabsScannerReachesTheStripInTheChosenSizeAndColour()
        {
            Call("ApplyScannerSelection", "Virtual Scanner");
            ((ComboBox)Field("colorTypeBox")).SelectedItem = "Gray";
            ((ComboBox)Field("colorModeCombo2")).SelectedItem = "100";
            ((TwNumInputBoxNew)Field("brightnessInput")).Value = 2;

            // StartScan is called directly with the options the window builds, and the assertions
            // expect the strip to hold both pages once it returns.
            MivaToMain.Scanning.ScannerRegistry.GetInstance().StartScan((a.ScanOptions)Call("BuildScanOptions"), false);

            Assert.Equal(2, Strip.Items.Count);
            using (Bitmap page = Strip.Items[1].GetOrginalBitmap())
            {
                Assert.Equal(827, page.Width);
                Color bar = page.GetPixel(page.Width / 2, 105);
                Assert.True(bar.R == 64 && bar.G == 64 && bar.B == 64, bar.ToString());
            }
        }

        [Fact]
        public void TheCameraPopupsPreviewFramesAreTakenIntoTheStrip()
        {
            Call("InitializeSource");
            Call("CreatePopup");
            PictureBox preview = (PictureBox)Field("previewBox");
            // The popup is ready only once a frame has reached the preview, so the test waits for
            // it.
            WaitFor(() => preview.BackgroundImage != null);

            Call("RunPostScanProcessing");
            WaitFor(() => Strip.Items.Count == 1);
            ((Filters.ScanOptions)Field("age")).aag();

            Assert.Single(Strip.Items);
        }

        [Fact]
        public void APictureSentByThePhoneReachesTheMobileView()
        {
            Call("ConnectToSession");
            byte[] picture;
            using (MemoryStream stream = new MemoryStream())
            {
                Picture(Color.Teal).Save(stream, ImageFormat.Png);
                picture = stream.ToArray();
            }
            // The port comes from MobileSessionPort in the app settings, or 18735 when that
            // setting is absent.
            using (TcpClient phone = new TcpClient("127.0.0.1", int.Parse(System.Configuration.ConfigurationManager.AppSettings["MobileSessionPort"] ?? "18735")))
            using (BinaryWriter writer = new BinaryWriter(phone.GetStream()))
            {
                // BinaryWriter writes the length as a four-byte little-endian int, followed by the
                // image bytes. Disposing the writer and the client closes the connection.
                writer.Write(picture.Length);
                writer.Write(picture);
            }
            TwImagePageView view = (TwImagePageView)Field("ImageView");
            WaitFor(() => view.ImageCount == 1);
            Call("UnsubscribeFromSession");

            Assert.Equal(1, view.ImageCount);
        }

        [Fact]
        public void AJoystickButtonTakesTheCameraPictureIntoTheStrip()
        {
            string button = Path.GetTempFileName();
            File.WriteAllText(button, "0");
            // The variable maps the name Pedal to the temp file, which holds "0" to begin with.
            Environment.SetEnvironmentVariable("SLIMDX_JOYSTICKS", "Pedal=" + button);
            ((PictureBox)Field("previewBox")).BackgroundImage = Picture(Color.Olive);
            Input.JoystickManager.GetInstance().InitializeDevices();

            // Changing the file to "1" is the press that is expected to add the preview picture to
            // the strip.
            File.WriteAllText(button, "1");
            WaitFor(() => Strip.Items.Count == 1);
            Input.JoystickManager.GetInstance().ReleaseDevices();
            // The devices are released and the variable is cleared, so later tests find no
            // joystick.
            Environment.SetEnvironmentVariable("SLIMDX_JOYSTICKS", null);

            Assert.Single(Strip.Items);
        }

        [Fact]
        public void TheStripMovesAndDiscardsItsPictures()
        {
            Strip.AddImage(Picture(Color.Red));
            Strip.AddImage(Picture(Color.Green));
            Strip.AddImage(Picture(Color.Blue));
            string first = Strip.Items[0].StorageKey;

            Strip.MoveRight(Strip.Controls[0].Name);
            // After MoveRight on the first control, the first picture sits at index 1.
            Assert.Equal(first, Strip.Items[1].StorageKey);
            // The last picture's edit history, as EditImage keeps it, follows the picture down.
            object history = new Filters.ImageFilter();
            Strip.AddImageCustomData(2, history);
            Strip.Discard(Strip.Controls[0].Name);

            Assert.Equal(2, Strip.Items.Count);
            // Discarding index 0 moves the picture at index 2 to index 1, and its custom data goes
            // with it, leaving nothing at index 2.
            Assert.Same(history, Strip.GetImageCustomData(1));
            Assert.Null(Strip.GetImageCustomData(2));
        }
        [Fact]
        public void DocumentPagesSelectedOnTheDocumentsTabReachTheStripInOrder()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            string notAnImage = Path.GetTempFileName();
            File.WriteAllText(notAnImage, "text");
            TwImagePageView documents = (TwImagePageView)Field("documentView");

            documents.AddDocuments(new[] { Path.Combine(data, "three.tif"), notAnImage, Path.Combine(data, "two.pdf") });
            // three.tif gives 3 pages and two.pdf gives 2, and the text file adds none, so 5 pages
            // are expected.
            WaitFor(() => documents.ImageCount == 5);
            Button add = (Button)typeof(TwPageView).GetField("customFooterButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(documents);
            // OnClick is protected on Control, so it is invoked by reflection to press the footer
            // button.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(add, new object[] { EventArgs.Empty });

            Assert.Equal(5, Strip.Items.Count);
            Assert.Equal(new[] { 40, 40, 40 }, Array.ConvertAll(Strip.Items.GetRange(0, 3).ToArray(), item => item.GetOrginalBitmap().Width));
            // The last item is expected to be the PDF's second page, and its storage key ends with
            // the file name and "___2".
            Assert.EndsWith("two.pdf___2", Strip.Items[4].StorageKey);
            Assert.NotNull(Strip.Items[4].GetThumbnailImage());
        }
        [Fact]
        public void TheScanSnapChoicesReachTheDriversSettingsFile()
        {
            Call("PopulateCombos");
            ((ComboBox)Field("paperSizeCombo")).SelectedItem = "A5";
            Type builderType = typeof(MivaToNS.MivaTo).GetNestedType("ScanOptionsBuilder", BindingFlags.NonPublic);
            object worker = Activator.CreateInstance(typeof(MivaToNS.MivaTo).GetNestedType("ScanWorker", BindingFlags.NonPublic));
            worker.GetType().GetField("Owner").SetValue(worker, window);
            object builder = Activator.CreateInstance(builderType);
            // The builder's Parent is a worker whose Owner is this window, set up the same way as
            // the window's own worker.
            builderType.GetField("Parent").SetValue(builder, worker);
            builderType.GetField("scanSnapUIOptions").SetValue(builder, new ScanSnapAutomation.ScanSettings2());

            builderType.GetMethod("ApplyUiOptions", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(builder, null);
            string file = Path.GetTempFileName();
            // The options changed by ApplyUiOptions are written to a temp file, which is then read
            // back as an INI file.
            new ScanSnapAutomation.ScanSettings((ScanSnapAutomation.ScanSettings2)builderType.GetField("scanSnapUIOptions").GetValue(builder)).WriteSettingsFile(file);

            Diagnostics2.IniFile settings = new Diagnostics2.IniFile(file);
            string section = Localization.StringTable.dnq(13314);
            // The section and key come from the string table. After choosing A5 in the combo, the
            // value stored there is expected to be "2".
            Assert.Equal("2", settings.cfz(section, Localization.StringTable.dnq(13668), ""));
        }
    }
}
