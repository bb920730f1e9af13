/*
 * Turns the frames of image files into thumbnail records and manages the pagesPanel grid of
 * CustomPictureBox thumbnails on the form. LoadMultiPageImage makes one BitmapInfo per readable
 * frame, nq builds and places one thumbnail box, nh and ni act on the panel's boxes, and nk walks
 * the boxes and passes each BitmapInfo to pl. no and nn work as a pair: no(true) sets gf and
 * stores values read from the controls into the fields fq through ge before disabling them, and nn
 * writes those fields back and clears gf. nj, nl and nq each check a flag read from a control;
 * when it is set they re-queue themselves with the same arguments and return.
 */
#region Using Directives

using System;
using System.IO;
using FreeImageAPI;
using System.Runtime.CompilerServices;

using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using System.Reflection;

using System.Windows.Forms.VisualStyles;
using O2S.Components.PDFRender4NET;
using System.Management;


#endregion

namespace MivaTo
{
    public partial class MivaToForm : Form
    {
        /// <summary>
        /// Returns an empty list for files under 100 bytes or files neither loader can read.
        /// Otherwise it returns one entry per page frame that converts without throwing, each
        /// holding a thumbnail made by ResizeBitmap from 150 and CalculateScaledWidth(150, frame).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<BitmapInfo> LoadMultiPageImage(string fileName)
        {
            appLog.fh(j.bg.aje(2308) + fileName);
            List<BitmapInfo> pages = new List<BitmapInfo>();
            Bitmap bitmap;
            FileInfo fileInfo = new FileInfo(fileName);
            // A file this small is never opened. FileInfo.Length throws for a missing file, and
            // that exception is not caught here.
            if (fileInfo.Length < 100L)
            {
                return pages;
            }
            FIBITMAP dib;
            try
            {
                // GDI+ throws OutOfMemoryException for formats it cannot decode, so only that
                // exception moves on to the FreeImage path. Other exceptions from FromFile leave
                // this method uncaught.
                bitmap = (Bitmap)Image.FromFile(fileName);
            }
            catch (OutOfMemoryException)
            {
                try
                {
                    // If FreeImage also fails, the message is shown and the caller gets the empty
                    // list.
                    dib = FreeImage.LoadEx(fileName);
                    bitmap = FreeImage.GetBitmap(dib);
                    FreeImage.UnloadEx(ref dib);
                }
                catch (Exception)
                {
                    MessageBox.Show(j.bg.aje(2354));
                    return pages;
                }
            }
            // Each frame is saved to a PNG in memory and reloaded, so the thumbnail comes from a
            // standalone single-frame bitmap instead of the multi-page source.
            int frameCount = bitmap.GetFrameCount(FrameDimension.Page);
            int page = 0;
            while (page < frameCount)
            {
                // A frame that throws is skipped silently, and page still advances below. Later
                // frames keep their true indexes, so Page values in the result can have gaps, for
                // example 0, 2, 3.
                try
                {
                    bitmap.SelectActiveFrame(FrameDimension.Page, page);
                    MemoryStream stream = new MemoryStream();
                    bitmap.Save(stream, ImageFormat.Png);
                    Bitmap frame = (Bitmap)Image.FromStream(stream);
                    Bitmap thumbnail = BelreTo.Utils.TwUtil.ResizeBitmap(frame, 150, Colors.ImageHelpers.CalculateScaledWidth(150, frame));
                    // The full-size frame and its stream are released once the thumbnail exists.
                    // Only the thumbnail is kept in the BitmapInfo.
                    frame.Dispose();
                    stream.Close();
                    BitmapInfo info = new BitmapInfo();
                    info.FileName = fileName;
                    info.Page = page;
                    info.Thumbnail = thumbnail;
                    // The colour type is read from the thumbnail, not from the full-size frame.
                    info.OriginalColorType = ImageUtil.GetColorType(info.Thumbnail);
                    pages.Add(info);
                }
                catch
                {
                }
                page++;
            }
            // The source bitmap is disposed only after every frame has been visited.
            bitmap.Dispose();
            return pages;
        }

        /// <summary>
        /// Logs, passes vm(pagesPanel) to bcz, then finishes with qe on pagesPanel and
        /// UpdateButtons, the same closing pair ni uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void nh(object sender, EventArgs e)
        {
            vm((object)appLog, (object)j.bg.aje(2420));
            bcz(vm((object)pagesPanel));
            qe(pagesPanel);
            UpdateButtons();
        }

        /// <summary>
        /// Acts on each box whose SelectionShape is visible. Indexes run downward, so any shift
        /// that bkc causes at or above index cannot move the lower indexes still to be visited.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ni(object sender, EventArgs e)
        {
            vm((object)appLog, (object)j.bg.aje(2476));
            for (int index = bbs(vm((object)pagesPanel)) - 1; index > -1; index--)
            {
                // Unlike nk, this cast is unchecked, so a control in pagesPanel that is not a
                // CustomPictureBox throws InvalidCastException here.
                CustomPictureBox box = (CustomPictureBox)vm(vm((object)pagesPanel), index);
                if (box.SelectionShape.Visible)
                {
                    bkc(vm((object)pagesPanel), index);
                }
            }
            qe(pagesPanel);
            UpdateButtons();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void nj(bool visible)
        {
            // When the flag read through bda cannot be obtained, the call ends quietly. When it is
            // set, the same visible value is re-queued through panel5 and any failure there is
            // swallowed.
            vm((object)appLog, ayu((object)j.bg.aje(2542), (object)visible.ToString()));
            bool invokeRequired;
            try
            {
                invokeRequired = bda((object)panel5);
            }
            catch
            {
                return;
            }
            if (invokeRequired)
            {
                try
                {
                    vm((object)panel5, (object)new Action<bool>(nj), (object)new object[] { visible });
                }
                catch (Exception)
                {
                }
                return;
            }
            bhp((object)panel5, visible);
        }

        /// <summary>
        /// Runs pl once for each CustomPictureBox whose bcy(bcx(box)) check passes. label25 and
        /// progressBar1 report progress against the total from GetImagesFromPanel(pagesPanel,
        /// true).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void nk()
        {
            vm((object)appLog, (object)j.bg.aje(2596));
            bhp((object)kn, false);
            bhp((object)label28, false);
            label26.Visible = false;
            int total = GetImagesFromPanel(pagesPanel, true);
            int done = 0;
            // The bound is read again on every pass instead of being cached.
            for (int index = 0; index < bbs(vm((object)pagesPanel)); index++)
            {
                // The stopLoading flag stops the run between pages; once the loop finishes it is set, so a
                // finished run looks the same as a stopped one.
                if (stopLoading)
                {
                    return;
                }
                if (!(((Control.ControlCollection)vm((object)pagesPanel))[index] is CustomPictureBox))
                {
                    continue;
                }
                CustomPictureBox box = (CustomPictureBox)vm(vm((object)pagesPanel), index);
                if (box == null || !bcy(bcx((object)box)))
                {
                    continue;
                }
                box = (CustomPictureBox)bdb((object)box);
                // Progress is shown before pl runs. With a total of 3, the first handled box shows
                // vm(0, 3) and label number 1, and the last shows vm(2, 3) and number 3.
                bkd((object)progressBar1, vm(done, total));
                azb((object)label25, blh((object)j.bg.aje(2658), (object)(done + 1), (object)total));
                done++;
                pl((BitmapInfo)bco((object)box));
            }
            stopLoading = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void nl()
        {
            vm((object)appLog, (object)j.bg.aje(2696));
            bool invokeRequired;
            try
            {
                invokeRequired = bda((object)editingColumn);
            }
            catch
            {
                // If the flag cannot be read, nk is not run.
                return;
            }
            // On the UI thread the processing runs directly; otherwise this method is re-queued
            // through editingColumn and runs nk there.
            if (!invokeRequired)
            {
                nk();
                return;
            }
            try
            {
                azc((object)editingColumn, (object)new MethodInvoker(nl));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns paths of up to 80 characters unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string nm(string path)
        {
            if (path.Length <= 80)
            {
                return path;
            }
            // For longer paths, removeCount is bdc(path) minus 80, so a bdc value of 100 gives 20.
            // vm is then called at position 40 with that count, and again at position 40 with the
            // text from aje(2752).
            int removeCount = bdc((object)path) - 80;
            path = (string)vm((object)path, 40, removeCount);
            path = (string)vm((object)path, 40, (object)j.bg.aje(2752));
            return path;
        }

        /// <summary>
        /// Writes back the values that no(true) stored. If no(true) has not run, the fields still
        /// hold whatever they held before.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void nn()
        {
            vm((object)appLog, (object)j.bg.aje(2762));
            vm((object)editingColumn, fq);
            vm((object)menuStrip1, fr);
            vm((object)button24, fs);
            vm((object)button25, ft);
            button8.Enabled = fu;
            vm((object)toolStripButton4, fv);
            vm((object)button3, fw);
            vm((object)button6, fx);
            vm((object)button5, fy);
            vm((object)button10, fz);
            vm((object)button7, ga);
            bhq(bke(bdd((object)tabControl1), 0), gb);
            bhq(bke(bdd((object)tabControl1), 2), gc);
            bhq(bke(bdd((object)tabControl1), 3), gd);
            vm((object)toolStripContainer1, ge);
            // Clearing gf lets the next nq call, through no(!gf), store fresh values again.
            gf = false;
        }

        /// <summary>
        /// nq calls this with !gf, so values are stored only on the first call after nn. Storing
        /// again while disabled would record the values read after the disable pass, and nn could
        /// no longer return the earlier ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void no(bool saveState = false)
        {
            vm((object)appLog, (object)string.Concat(j.bg.aje(2784), saveState.ToString()));
            if (saveState)
            {
                gf = true;
                fq = bde((object)editingColumn);
                fr = bde((object)menuStrip1);
                fs = bde((object)button24);
                ft = bde((object)button25);
                fu = bde((object)button8);
                fv = bde((object)toolStripButton4);
                fw = bde((object)button3);
                fx = bde((object)button6);
                fy = bde((object)button5);
                fz = bde((object)button10);
                ga = bde((object)button7);
                gb = bdf(bke(bdd((object)tabControl1), 0));
                gc = bdf(bke(bdd((object)tabControl1), 2));
                gd = bdf(bke(bdd((object)tabControl1), 3));
                ge = bde((object)toolStripContainer1);
            }
            vm((object)editingColumn, false);
            menuStrip1.Enabled = false;
            vm((object)button24, false);
            vm((object)button25, false);
            vm((object)button8, false);
            vm((object)toolStripButton4, false);
            vm((object)button3, false);
            vm((object)button6, false);
            vm((object)button5, false);
            vm((object)button10, false);
            vm((object)button7, false);
            // Only tab pages 0, 2 and 3 are touched. Page 1 keeps its state.
            bhq(bke(bdd((object)tabControl1), 0), false);
            bhq(bke(bdd((object)tabControl1), 2), false);
            ((TabPage)bke(bdd((object)tabControl1), 3)).Enabled = false;
            vm((object)toolStripContainer1, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void np(bool disable)
        {
            // The flag and the form are carried in a state object so the delegate queued on tabControl1 can
            // read them on the UI thread.
            ae state = new ae();
            state.disable = disable;
            state.vp = this;
            vm((object)appLog, (object)(j.bg.aje(2846) + state.disable.ToString()));
            try
            {
                // If queuing the state's vq fails, the exception is swallowed and nothing else
                // happens.
                azc((object)tabControl1, (object)new MethodInvoker(state.vq));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Must run on the thread the flag check allows. Otherwise the call is re-queued with all
        /// six arguments and this pass returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void nq(Bitmap bitmap, string fileName, int page, int pageCount, int fileNumber, int fileCount)
        {
            vm((object)appLog, (object)j.bg.aje(2886));
            bool invokeRequired;
            try
            {
                invokeRequired = bda((object)pagesPanel);
            }
            catch
            {
                return;
            }
            if (invokeRequired)
            {
                try
                {
                    vm((object)pagesPanel, (object)new Action<Bitmap, string, int, int, int, int>(nq), (object)new object[] { bitmap, fileName, page, pageCount, fileNumber, fileCount });
                }
                catch
                {
                }
                return;
            }
            // Disabling happens before the box is added, and the stored values are taken only when
            // gf is clear.
            no(!gf);
            // The bitmap is reassigned to the resized copy from bln, sized 150 by the height from
            // bkf(bitmap, 150).
            int height = bkf((object)bitmap, 150);
            bitmap = (Bitmap)bln((object)bitmap, 150, height);
            BitmapInfo info = new BitmapInfo();
            ayv((object)info, (object)fileName);
            bjy((object)info, page);
            CustomPictureBox box = new CustomPictureBox();
            azd(bdg((object)box), (object)bitmap);
            vm(bdg((object)box), ImageLayout.Stretch);
            ayz((object)info, (object)bitmap);
            ayw((object)info, bdh(bcl((object)info)));
            box.BitmapInfo = info;
            // Layout starts at (10, 10); each new box is placed relative to the last control in
            // pagesPanel.
            int x = 10;
            int y = 10;
            // rowHeight comes from GetPictureBoxPosition for the current control count and is used
            // only when a new row starts.
            int rowHeight = GetPictureBoxPosition(bbs(vm((object)pagesPanel)));
            if (bbs(vm((object)pagesPanel)) > 0)
            {
                Point last = bdi(vm(vm((object)pagesPanel), bbs(vm((object)pagesPanel)) - 1));
                x = last.X;
                y = last.Y;
            }
            int count = bbs(vm((object)pagesPanel));
            // Example: with no controls the box stays at (10, 10). With one control at (10, 10),
            // the next box goes to (180, 10). With four controls, the next box goes to x = 10, y =
            // rowHeight + 10.
            if (count != 0)
            {
                // Four boxes fit in a row. After every fourth box the next one starts a new row at
                // x = 10, 10 pixels below the previous row. Otherwise it is placed 170 pixels to the right,
                // which is the 150-pixel thumbnail plus a 20-pixel gap.
                if (count % 4 == 0)
                {
                    y = rowHeight + 10;
                    x = 10;
                }
                else
                {
                    x += 170;
                }
            }
            vm((object)box, new Point(x, y));
            aze(bdg((object)box), (object)new EventHandler(Pic_MouseDoubleClick));
            azf(vm((object)pagesPanel), (object)box);
            qe(pagesPanel);
            // kn shows file progress and progressBar1 shows page progress. label25 shows page + 1
            // of pageCount, so page 0 of 5 reads as number 1.
            bkd((object)kn, vm(fileNumber, fileCount));
            bkd((object)progressBar1, vm(page, pageCount));
            azb((object)label28, azg((object)j.bg.aje(2930), bdj((object)fileName)));
            azb((object)label25, blh((object)j.bg.aje(2940), (object)(page + 1), (object)pageCount));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit dispose, never from the finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base disposal runs on both the explicit and the finalizer path.
            base.Dispose(disposing);
        }
    }
}
