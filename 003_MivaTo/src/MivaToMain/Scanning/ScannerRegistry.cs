using System;
using System.Collections.Generic;
using System.Drawing;
using a;
using Atalasoft.EZTwain;
using Colors;
using m;
using ScanEditor;

namespace MivaToMain.Scanning
{
    /// <summary>
    /// The TWAIN scanners of the Scan tab, through EZTwain as the other window uses it: their
    /// names, what the chosen one offers, and the scan, whose pages come back one by one as
    /// ImageReady (a preview) or PageScanned.
    /// </summary>
    internal class ScannerRegistry
    {
        private static readonly ScannerRegistry instance = new ScannerRegistry();

        public event EventHandler<ImageEventArgs> ImageReady;

        public event EventHandler<ImageEventArgs> PageScanned;

        internal static ScannerRegistry GetInstance()
        {
            return instance;
        }

        internal static ScannerRegistry azf()
        {
            return instance;
        }

        internal string[] GetScannerNames()
        {
            return DeviceOptions.ListSourceNames().ConvertAll(name => name.ToString()).ToArray();
        }

        /// <summary>
        /// What the scanner offers and what it is set to: its sources (flatbed, feeder), paper
        /// sizes, pixel types and resolutions, with the index of each current value.
        /// </summary>
        internal ScanBatch azh(string name)
        {
            Open(name);
            DeviceOptions device = new DeviceOptions();
            ScanBatch batch = new ScanBatch();
            List<string> sources = new List<string>();
            if (EZTwain.ProbablyHasFlatbed())
            {
                sources.Add("Flatbed");
            }
            if (EZTwain.HasFeeder())
            {
                sources.Add("Feeder");
            }
            batch.SetFiles(sources);
            batch.SetWidth(EZTwain.IsFeederSelected() ? sources.Count - 1 : 0);
            List<string> sizes = device.GetOptionNames().ConvertAll(size => size.ToString());
            batch.SetPages(sizes);
            batch.SetHeight(Math.Max(0, sizes.IndexOf(device.GetCurrentOption())));
            List<string> types = device.GetOptionLabels().ConvertAll(type => type.ToString());
            batch.SetWarnings(types);
            batch.SetIndex(Math.Max(0, EZTwain.CONTAINER_CurrentValueInt(EZTwain.GetCurrent(257))));
            List<string> resolutions = new List<string>();
            object options = device.GetResolutionOptions();
            if (options is ScanRange)
            {
                ScanRange range = (ScanRange)options;
                for (double dpi = Convert.ToDouble(range.GetMinimum()); dpi <= Convert.ToDouble(range.GetMaximum()); dpi += Math.Max(1, Convert.ToDouble(range.GetStep())))
                {
                    resolutions.Add(dpi.ToString());
                }
            }
            else
            {
                resolutions = ((List<object>)options).ConvertAll(dpi => dpi.ToString());
            }
            batch.SetTags(resolutions);
            batch.SetCount(Math.Max(0, resolutions.IndexOf(EZTwain.GetXResolution().ToString())));
            EZTwain.CloseSource();
            return batch;
        }

        /// <summary>Scans with the options: one page for a preview, else the pages asked for (all for none).</summary>
        internal void StartScan(ScanOptions options, bool preview)
        {
            Open(options.GetDeviceName());
            DeviceOptions device = new DeviceOptions();
            EZTwain.SetPixelType(Math.Max(0, device.GetOptionLabels().IndexOf(options.ColorType)));
            double resolution;
            if (double.TryParse(options.Resolution, out resolution))
            {
                device.SetResolution(resolution);
            }
            int paper = device.GetOptionNames().IndexOf(options.PageSize);
            if (paper >= 0)
            {
                EZTwain.SetPaperSize(EZTwain.CONTAINER_IntValue(EZTwain.Get(4386), paper));
            }
            int pages = preview ? 1 : (options.NumImagesToScan is int ? (int)options.NumImagesToScan : 0);
            EZTwain.SetMultiTransfer(!preview);
            AcquirePages(pages, options.GetWindowHandle(), delegate (Image image, int page)
            {
                EventHandler<ImageEventArgs> handler = preview ? ImageReady : PageScanned;
                if (handler != null)
                {
                    handler(this, new ImageEventArgs(image));
                }
                return true;
            });
            EZTwain.CloseSource();
        }

        /// <summary>
        /// Acquires from the open source up to the number of pages (all it has for none), handing
        /// each page on with its index until the taker returns false.
        /// </summary>
        internal static void AcquirePages(int pages, IntPtr window, Func<Image, int, bool> take)
        {
            for (int page = 0; pages < 1 || page < pages; page++)
            {
                IntPtr dib = EZTwain.Acquire(window);
                if (dib == IntPtr.Zero)
                {
                    break;
                }
                Image image = EZTwain.DIB_ToImage(dib);
                EZTwain.DIB_Free(dib);
                if (!take(image, page))
                {
                    break;
                }
            }
        }

        private static void Open(string name)
        {
            EZTwain.CloseSource();
            if (!EZTwain.OpenSource(name))
            {
                throw new ScanException(name);
            }
        }
    }
}
