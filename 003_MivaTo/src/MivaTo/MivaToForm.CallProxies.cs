/*
 * Wraps single framework and project calls in small static methods that take receivers and
 * arguments as object and cast them back. Because of those casts, a wrong argument type shows up
 * as InvalidCastException at run time, not as a build error. The vm overloads share one name, and
 * the compiler chooses among them by the static argument types. Passing an int where an object is
 * expected therefore selects a different overload. None of the methods keep state; they act only
 * on what the form passes in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelreTo.Utils;
using Colors;

namespace MivaTo
{
    /// <summary>
    /// The obfuscator's call proxies: each stands for one framework or project call, and vm for
    /// several, told apart by their argument types.
    /// </summary>
    public partial class MivaToForm : Form
    {
        private static void ayq(object control, object cursor) { ((Control)control).Cursor = (Cursor)cursor; }
        /// <summary>
        /// The comparison is ordinal, and two nulls compare equal.
        /// </summary>
        private static bool ayr(object a, object b) { return string.Equals((string)a, (string)b); }
        /// <summary>
        /// string.Concat(object, object) treats null as empty, so a null part adds nothing.
        /// </summary>
        private static string ayu(object a, object b) { return string.Concat(a, b); }
        private static void ayv(object info, object fileName) { ((BitmapInfo)info).FileName = (string)fileName; }
        private static void ayw(object info, object colorType) { ((BitmapInfo)info).OriginalColorType = (string)colorType; }
        private static void ayz(object info, object thumbnail) { ((BitmapInfo)info).Thumbnail = (Bitmap)thumbnail; }
        private static void azb(object control, object text) { ((Control)control).Text = (string)text; }
        /// <summary>
        /// Blocks until the UI thread has run the delegate, then returns its result. Pair it with
        /// bda so it is used only off the UI thread.
        /// </summary>
        private static object azc(object control, object method) { return ((Control)control).Invoke((Delegate)method); }
        private static void azd(object pictureBox, object image) { ((PictureBox)pictureBox).BackgroundImage = (Image)image; }
        private static void aze(object pictureBox, object handler) { ((PictureBox)pictureBox).DoubleClick += (EventHandler)handler; }
        private static void azf(object controls, object control) { ((Control.ControlCollection)controls).Add((Control)control); }
        private static string azg(object a, object b) { return string.Concat(a, b); }
        /// <summary>
        /// These forward the form's mouse events to bc in press, move, release order, which its
        /// drag tracking depends on.
        /// </summary>
        private static void baq(m.bc frame, MouseEventArgs e) { frame.OnMouseDown(e); }
        private static void bar(m.bc frame, MouseEventArgs e) { frame.OnMouseMove(e); }
        private static void bas(m.bc frame, MouseEventArgs e) { frame.OnMouseUp(e); }
        private static string baz(object a, object b) { return string.Concat(a, b); }
        private static void bba(object panel, object handler) { ((Panel)panel).MouseEnter += (EventHandler)handler; }
        private static void bbi(object comboBox, object list) { ((ComboBox)comboBox).DataSource = list; }
        private static void bbq(object range, object value) { ((ScanRange)range).Value = value; }
        private static int bbs(object controls) { return ((Control.ControlCollection)controls).Count; }
        private static void bck(object text) { MessageBox.Show((string)text); }
        private static object bcl(object info) { return ((BitmapInfo)info).Thumbnail; }
        private static object bco(object box) { return ((CustomPictureBox)box).BitmapInfo; }
        private static object bcx(object box) { return ((CustomPictureBox)box).SelectionShape; }
        private static bool bcy(object mark) { return ((Microsoft.VisualBasic.PowerPacks.RectangleShape)mark).Visible; }
        private static void bcz(object controls) { ((Control.ControlCollection)controls).Clear(); }
        private static bool bda(object control) { return ((Control)control).InvokeRequired; }
        private static object bdb(object box) { return ClonePictureBox((CustomPictureBox)box); }
        private static int bdc(object text) { return ((string)text).Length; }
        private static object bdd(object tabControl) { return ((TabControl)tabControl).TabPages; }
        /// <summary>
        /// ToolStripItem does not derive from Control, so it is tested first. Anything else must be
        /// a Control or the cast throws.
        /// </summary>
        private static bool bde(object control) { return control is ToolStripItem ? ((ToolStripItem)control).Enabled : ((Control)control).Enabled; }
        private static bool bdf(object tabPage) { return ((TabPage)tabPage).Enabled; }
        private static object bdg(object box) { return ((CustomPictureBox)box).PictureBox; }
        private static string bdh(object bitmap) { return ImageUtil.GetColorType((Bitmap)bitmap); }
        private static Point bdi(object control) { return ((Control)control).Location; }
        private static string bdj(object path) { return Path.GetFileName((string)path); }
        private static bool bea(object box) { return ((CustomPictureBox)box).SelectionShape.Visible; }
        private static void bej(object config) { ((ConfigUtil)config).SaveConfigValues(); }
        private static object bey(object comboBox) { return ((ComboBox)comboBox).SelectedItem; }
        private static void bfa(object button) { ((Button)button).PerformClick(); }
        /// <summary>
        /// Throws FormatException on text that is not a number in the current culture's format.
        /// </summary>
        private static float bgc(object text) { return float.Parse((string)text); }
        private static object bge(object bitmap) { return ImageUtil.CreateThumbnail((Bitmap)bitmap); }
        private static object bgw(object range) { return ((ScanRange)range).Value; }
        private static object bgy(object range) { return ((ScanRange)range).GetMinimum(); }
        private static object bgz(object range) { return ((ScanRange)range).GetMaximum(); }
        private static object bha(object range) { return ((ScanRange)range).GetStep(); }
        private static object bhb(object device) { return ((DeviceOptions)device).GetSpecialOptions(); }
        private static object bhc(object device) { return ((DeviceOptions)device).GetPageOptions(); }
        /// <summary>
        /// Returns the bare type name, without its namespace.
        /// </summary>
        private static object bhd(object type) { return ((Type)type).Name; }
        private static object bhe(object device) { return ((DeviceOptions)device).GetColorOptions(); }
        private static object bhf(object device) { return ((DeviceOptions)device).GetResolutionOptions(); }
        private static void bhp(object control, bool visible) { ((Control)control).Visible = visible; }
        private static void bhq(object tabPage, bool enabled) { ((TabPage)tabPage).Enabled = enabled; }
        private static Color bip() { return Color.Red; }
        private static object bjn() { return Path.GetTempPath(); }
        private static object bjo() { return GetTempFilePath(); }
        private static object bji() { return Cursors.Default; }
        private static object bjr() { return Cursors.WaitCursor; }
        private static object bjs() { return DeviceOptions.GetDefaultSourceName(); }
        /// <summary>
        /// RemoveAt shifts later controls down one index. A loop that removes must run from the
        /// end, or not advance after a removal.
        /// </summary>
        private static void bkc(object controls, int index) { ((Control.ControlCollection)controls).RemoveAt(index); }
        /// <summary>
        /// ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum to Maximum.
        /// </summary>
        private static void bkd(object progressBar, int value) { ((ProgressBar)progressBar).Value = value; }
        private static object bke(object tabPages, int index) { return ((TabControl.TabPageCollection)tabPages)[index]; }
        private static int bkf(object bitmap, int width) { return ImageHelpers.CalculateScaledWidth(width, (Bitmap)bitmap); }
        /// <summary>
        /// TrackBar.Value throws outside Minimum to Maximum, so set both bounds through bkk and bkl
        /// before bkm.
        /// </summary>
        private static void bkk(object trackBar, int value) { ((TrackBar)trackBar).Maximum = value; }
        private static void bkl(object trackBar, int value) { ((TrackBar)trackBar).Minimum = value; }
        private static void bkm(object trackBar, int value) { ((TrackBar)trackBar).Value = value; }
        private static void blg(object trackBar, int value) { ((TrackBar)trackBar).SmallChange = value; }
        private static string blh(object format, object a, object b) { return string.Format((string)format, a, b); }
        private static void blj(object cameras, object resolutions, object resolution) { Helper.SetResolution((ComboBox)cameras, (ComboBox)resolutions, (string)resolution); }
        private static object bln(object bitmap, int width, int height) { return TwUtil.ResizeBitmap((Bitmap)bitmap, width, height); }

        private static void vm(object logger, object text) { ((m.p)logger).fh((string)text); }
        private static object vm(object control) { return ((Control)control).Controls; }
        /// <summary>
        /// index must be below the collection's Count, which bbs returns, or the indexer throws.
        /// </summary>
        private static object vm(object controls, int index) { return ((Control.ControlCollection)controls)[index]; }
        private static object vm(object control, object method, object arguments) { return ((Control)control).Invoke((Delegate)method, (object[])arguments); }
        /// <summary>
        /// Integer percentage that truncates: 3 of 8 gives 300 / 8 = 37. A whole of 0 throws
        /// DivideByZeroException, and a part above 21,474,836 overflows the multiplication.
        /// </summary>
        private static int vm(int part, int whole) { return part * 100 / whole; }
        /// <summary>
        /// Strings are immutable, so the edited copy is returned and the original is unchanged.
        /// </summary>
        private static object vm(object text, int start, int count) { return ((string)text).Remove(start, count); }
        private static object vm(object text, int start, object value) { return ((string)text).Insert(start, (string)value); }
        private static void vm(object pictureBox, ImageLayout layout) { ((PictureBox)pictureBox).BackgroundImageLayout = layout; }
        private static void vm(object control, Point location) { ((Control)control).Location = location; }
        /// <summary>
        /// Application.UseWaitCursor switches the cursor of every open form at once, whereas ayq
        /// changes a single control.
        /// </summary>
        private static void vm(bool wait) { Application.UseWaitCursor = wait; }
        private static object vm() { return Cursors.WaitCursor; }

        /// <summary>
        /// Makes the same ToolStripItem test as bde, here to set Enabled rather than read it.
        /// </summary>
        private static void vm(object control, bool enabled)
        {
            if (control is ToolStripItem)
            {
                ((ToolStripItem)control).Enabled = enabled;
            }
            else
            {
                ((Control)control).Enabled = enabled;
            }
        }
    }
}
