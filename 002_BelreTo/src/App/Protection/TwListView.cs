/*
 * Gives a Details-view list view its own row painting and a hook on its column header window. When
 * the control's handle is created, StyledListView looks up the header handle, wraps it in
 * ListViewMessageWindow, seeds the wrapper's scroll offset from the bounds eh returns, and sets a
 * 24-pixel minimum row height through a placeholder image list. For each 0x1205 message on the
 * header, the wrapper rewrites the two structures it carries, setting rect.el to minus the stored
 * offset, and then queues a repaint of the list. Each row is painted into an off-screen bitmap
 * with an optional icon, a selection fill and trimmed text per column, then copied onto the
 * control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using BelreTo.Styles;

namespace App.Protection
{
    internal partial class ListViewMessageWindow : NativeWindow
    {
        private IntPtr headerHandle = default(IntPtr);
        private ListView owner;
        /// <summary>
        /// Set once from the header bounds in OnHandleCreated; WndProc writes its negation into
        /// rect.el.
        /// </summary>
        private int scrollOffset;

        /// <summary>
        /// Subclasses the list view's header window so that its layout messages come here.
        /// </summary>
        internal ListViewMessageWindow(IntPtr headerHandle, ListView owner)
        {
            this.headerHandle = headerHandle;
            this.SetOwner(owner);
            this.AssignHandle(headerHandle);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining), global::System.Runtime.CompilerServices.SpecialName]
        public ListView GetOwner()
        {
            return this.owner;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining), global::System.Runtime.CompilerServices.SpecialName]
        private void SetOwner(ListView a)
        {
            this.owner = a;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining), global::System.Runtime.CompilerServices.SpecialName]
        public int GetScrollOffset()
        {
            return this.scrollOffset;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining), global::System.Runtime.CompilerServices.SpecialName]
        internal void SetScrollOffset(int a)
        {
            this.scrollOffset = a;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message a)
        {
            // Other messages, and any message arriving while no owner is set, go to base handling
            // unchanged.
            if (a.Msg == 0x1205 && this.GetOwner() != null)
            {
                // lParam points to a LayoutBuffers whose fk and fl fields point to the two native
                // structures that are read here and written back below.
                NativeMethods.LayoutBuffers layout = (NativeMethods.LayoutBuffers) a.GetLParam(typeof(NativeMethods.LayoutBuffers));
                NativeMethods.HeaderItemInfo rect = (NativeMethods.HeaderItemInfo) Marshal.PtrToStructure(layout.fk, typeof(NativeMethods.HeaderItemInfo));
                NativeMethods.HeaderDrawInfo windowPos = (NativeMethods.HeaderDrawInfo) Marshal.PtrToStructure(layout.fl, typeof(NativeMethods.HeaderDrawInfo));
                Graphics graphics = this.GetOwner().CreateGraphics();
                try
                {
                    windowPos.fo = this.Handle;
                    windowPos.fp = IntPtr.Zero;
                    windowPos.fu = 0x20;
                    windowPos.fq = rect.ek;
                    // This must run before rect.el is overwritten, so fr gets the value that
                    // arrived with the message rather than the negated offset.
                    windowPos.fr = rect.el;
                    // A width taken from the rectangle's edges, e.g. ek 0 and em 300 give fs 300.
                    windowPos.fs = rect.em - rect.ek;
                    windowPos.ft = 0;
                    // With a stored offset of 25, el becomes -25.
                    rect.el = -this.GetScrollOffset();
                    // Passing false overwrites the native structure in place without first freeing
                    // what it held.
                    Marshal.StructureToPtr(rect, layout.fk, false);
                    Marshal.StructureToPtr(windowPos, layout.fl, false);
                }
                finally
                {
                    if (graphics != null)
                    {
                        graphics.Dispose();
                    }
                }
                // BeginInvoke posts the repaint, so the list invalidates only after this message
                // has been handled.
                this.GetOwner().BeginInvoke(new MethodInvoker(this.InvalidateOwner));
            }
            // Default handling runs after the rewrite, so it sees the modified structures.
            base.WndProc(ref a);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InvalidateOwner()
        {
            this.GetOwner().Invalidate();
        }

        internal static bool ShouldRedraw()
        {
            return true;
        }

        internal static bool ShouldSkipRedraw()
        {
            return false;
        }
    }

    internal class StyledListView : global::System.Windows.Forms.ListView
    {
        private const int DefaultSpacing = 10;

        private TextFormatFlags textFormatFlags = ((TextFormatFlags) 0);

        private ITwStyle style = new TwDefaultStyle();

        private Brush brush = null;

        private Pen pen = null;

        /// <summary>
        /// Keeps the header wrapper referenced. It stays null when no header handle was found.
        /// </summary>
        private ListViewMessageWindow headerWindow = null;

        [global::System.ComponentModel.Description("ListViewViewDescr"), global::System.ComponentModel.DefaultValue(global::System.Windows.Forms.View.Details)]
        public global::System.Windows.Forms.View ViewMode
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.View;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.View = value;
                // E.g. switching to LargeIcon turns owner drawing off so the control paints
                // itself. Details turns it on, so OnDrawItem paints the rows.
                if (value != global::System.Windows.Forms.View.Details)
                {
                    this.OwnerDraw = false;
                }
                else
                {
                    this.OwnerDraw = true;
                }
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyRowHeight(ListView listView, int height)
        {
            // Row height follows the small image height, and the 1-pixel width keeps the image
            // area narrow. Unlike EnsureRowHeight, this replaces any list already set.
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(1, height);
            this.SmallImageList = imageList;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message a)
        {
            base.WndProc(ref a);
            // Checked after base processing, so the control acts first. The message is forwarded
            // to the parent with the same arguments only when wParam is 0.
            if (a.Msg == 0x101D && (int) a.WParam == 0)
            {
                NativeMethods.eg(this.Parent.Handle, a.Msg, (int) a.WParam, a.LParam);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnHandleCreated(EventArgs a)
        {
            NativeMethods.HeaderItemInfo bounds = default(NativeMethods.HeaderItemInfo);
            // A zero result means no wrapper, no scroll offset and no 0x1208 message, but the row
            // height is still applied.
            IntPtr header = NativeMethods.eg(this.Handle, 0x101F, 0, IntPtr.Zero);
            if (header != IntPtr.Zero)
            {
                this.headerWindow = new ListViewMessageWindow(header, this);
                if (NativeMethods.eh(new HandleRef((object) null, header), out bounds))
                {
                    // E.g. el 5 and en 30 give an offset of 25.
                    this.headerWindow.SetScrollOffset(bounds.en - bounds.el);
                }
            }
            if (this.headerWindow != null && this.headerWindow.Handle != IntPtr.Zero)
            {
                NativeMethods.eg(this.headerWindow.Handle, 0x1208, 0, IntPtr.Zero);
            }
            // Runs before base.OnHandleCreated, so the row height is in place before
            // handle-created handlers run.
            this.EnsureRowHeight(24);
            base.OnHandleCreated(a);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnsureRowHeight(int a)
        {
            // An image list assigned by the caller wins, so the 24-pixel minimum is skipped in
            // that case.
            if (this.SmallImageList != null)
            {
                return;
            }
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(1, a);
            this.SmallImageList = imageList;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnDrawItem(global::System.Windows.Forms.DrawListViewItemEventArgs a)
        {
            int imageOffset = 0;
            int padding = 2;
            Rectangle itemBounds = a.Item.Bounds;
            // The bitmap is one row in size: drawing uses y 0, and the result is copied to the
            // item's Y at the end.
            Bitmap buffer = new Bitmap(itemBounds.Width, a.Item.Bounds.Height);
            Graphics graphics = Graphics.FromImage(buffer);
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.FillRectangle(new SolidBrush(this.BackColor), new Rectangle(new Point(a.Bounds.X, 0), a.Bounds.Size));
            if (a.Item.ImageList != null && a.Item.ImageIndex > -1)
            {
                // The icon is clipped to the smaller of row height and first column width, e.g. a
                // 24-pixel row with a 16-pixel column draws 16 pixels.
                int imageSize = a.Bounds.Height;
                if (this.Columns[0].Width < imageSize)
                {
                    imageSize = this.Columns[0].Width;
                }
                graphics.DrawImage(a.Item.ImageList.Images[a.Item.ImageIndex], new Rectangle(a.Bounds.X + padding, 2, imageSize, a.Bounds.Height - 2), new Rectangle(0, 0, imageSize, a.Bounds.Height), GraphicsUnit.Pixel);
                // The text shift uses the image's own width plus padding, not the clipped size, so
                // a clipped icon still moves the first column's text by its full width.
                imageOffset = a.Item.ImageList.Images[a.Item.ImageIndex].Width + padding;
            }
            if (a.Item.Selected)
            {
                // The fill covers the whole row and is drawn after the icon.
                graphics.FillRectangle(new SolidBrush(this.style.GetListItemSelectionColor()), new Rectangle(0, 0, buffer.Width, buffer.Height));
            }
            int columnIndex = 0;
            foreach (ListViewItem.ListViewSubItem subItem in a.Item.SubItems)
            {
                // Sub-items beyond the column count are not drawn.
                if (columnIndex >= this.Columns.Count)
                {
                    break;
                }
                // E.g. a 100-pixel column with an 18-pixel image offset in column 0 leaves a
                // 78-pixel text area starting 20 pixels in.
                Rectangle textBounds = new Rectangle(subItem.Bounds.X + 2, 3, this.Columns[columnIndex].Width - 4, a.Bounds.Height - 4);
                if (columnIndex == 0)
                {
                    textBounds.X += imageOffset;
                    textBounds.Width -= imageOffset;
                }
                Size textSize = new Size(textBounds.Width, textBounds.Height);
                textSize = TextRenderer.MeasureText(graphics, subItem.Text, this.Font, textSize, this.textFormatFlags);
                // Text is drawn in black with a new format from CreateTextFormat on each call: one
                // line, vertically centred, trimmed with an ellipsis.
                graphics.DrawString(subItem.Text, this.Font, new SolidBrush(Color.Black), textBounds, this.CreateTextFormat());
                columnIndex++;
            }
            // Both the graphics and the bitmap are disposed only after the copy to the control.
            a.Graphics.DrawImage(buffer, new Point(0, a.Item.Bounds.Location.Y));
            graphics.Dispose();
            buffer.Dispose();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private StringFormat CreateTextFormat()
        {
            StringFormat v = new StringFormat();
            v.Alignment = StringAlignment.Near;
            v.LineAlignment = StringAlignment.Center;
            v.Trimming = StringTrimming.EllipsisCharacter;
            v.FormatFlags = StringFormatFlags.NoWrap;
            return v;
        }

        internal static bool IsOwnerDrawActive()
        {
            return true;
        }

        internal static bool IsOwnerDrawSuppressed()
        {
            return false;
        }
    }
}
