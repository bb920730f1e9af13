/*
 * Keeps a vertical column of thumbnail boxes in editingColumn, paired with the editingPages list
 * of BitmapInfo entries that must stay in the same order as the boxes. pl stacks a new box under
 * the lowest one, click handlers manage which boxes show their selection shape, and the delete
 * handlers remove a box and its page by the same index before shifting the boxes below it up.
 * Moves either swap a box with its neighbour or wrap it to the other end, then rebuild
 * editingPages from the column. Every method works on the sorted list from GetPictures, so its
 * indexes are the ones shared with editingPages.
 */
namespace MivaTo
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public partial class MivaToForm : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pl(BitmapInfo bitmapInfo)
        {
            if (j.bg.ajd(56))
            {
                return;
            }
            appLog.fh(j.bg.aje(11774));
            // Thumbnail must really be a Bitmap, since any other Image type makes this cast throw
            // InvalidCastException.
            Bitmap source = (Bitmap)bitmapInfo.Thumbnail;
            CustomPictureBox picture = new CustomPictureBox();
            // The thumbnail is a clone, so the box owns its own copy apart from bitmapInfo.Thumbnail.
            Bitmap thumb = (Bitmap)source.Clone();
            // editingPages gets the entry before the box joins editingColumn, so the two stay
            // index-aligned; the delete handlers remove from editingPages by the same index as the
            // sorted picture list.
            this.editingPages.Add(bitmapInfo);
            picture.BitmapInfo = bitmapInfo;
            picture.PictureBox.BackgroundImage = thumb;
            picture.PictureBox.BackgroundImageLayout = ImageLayout.Stretch;
            // Width is fixed at 150 and height keeps the thumbnail's aspect ratio; a 300x200
            // thumbnail gives 200*150/300 = 100, so the box is 150x100.
            picture.Size = new Size(150, (int)(((double)(thumb.Height * 150)) / ((double)thumb.Width)));

            List<CustomPictureBox> pictures = this.GetPictures();
            CustomPictureBox last = null;
            try
            {
                // On an empty column this index is -1, the list throws, the catch swallows it and
                // last stays null, so the first box starts at top 0.
                last = pictures[pictures.Count - 1];
            }
            catch
            {
            }
            int top = 0;
            if (last != null)
            {
                // The new box starts where the lowest box ends, so with a last box at Y 100 and
                // height 80 it lands at Y 180, always at X 15.
                top = last.Location.Y + last.Height;
            }
            picture.Location = new Point(15, top);
            // The handlers and context menu go on the inner PictureBox, which is why other
            // handlers reach the CustomPictureBox through Parent.
            picture.PictureBox.DoubleClick += new EventHandler(this.OnPictureDoubleClick);
            picture.PictureBox.ContextMenuStrip = this.contextMenuStrip2;
            picture.PictureBox.Click += new EventHandler(this.OnPictureClick);
            picture.SelectionShape.Visible = false;
            this.editingColumn.Controls.Add(picture);
            this.qe(this.editingColumn);
            this.editingColumn.Refresh();
            this.qf();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPictureClick(object sender, EventArgs e)
        {
            if (!j.bg.ajd(60))
            {
                return;
            }
            appLog.fh(j.bg.aje(11810));
            PictureBox box = sender as PictureBox;
            if (box != null)
            {
                CustomPictureBox target = box.Parent as CustomPictureBox;
                // This is true only when Ctrl is the sole modifier held, so Ctrl+Shift counts as a
                // plain click.
                bool flag = (Control.ModifierKeys == Keys.Control);
                if (target != null && !target.Focused)
                {
                    target.Focus();
                }
                if (!flag)
                {
                    // Every child is cast to CustomPictureBox here, so editingColumn is expected
                    // to hold only these boxes.
                    foreach (CustomPictureBox current in this.editingColumn.Controls)
                    {
                        // Without Ctrl, every other box loses its selection shape; the clicked box
                        // and any focused box are left as they are.
                        if (current == target || current.Focused)
                        {
                            continue;
                        }
                        current.SelectionShape.Visible = false;
                    }
                }
            }
            this.qe(this.editingColumn);
            this.qf();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ArrangeFrom(CustomPictureBox picture)
        {
            if (j.bg.ajd(64))
            {
                return;
            }
            appLog.fh(j.bg.aje(11890));
            List<CustomPictureBox> list = this.GetPictures();
            // Each box after picture is placed right under the one before it, keeping that box's
            // X; with picture at Y 0 and height 100, the next box goes to Y 100, and its bottom
            // sets the one after.
            for (int index = list.IndexOf(picture); index < list.Count - 1; index++)
            {
                Point location = list[index].Location;
                int top = location.Y + list[index].Height;
                list[index + 1].Location = new Point(location.X, top);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSelectedImage()
        {
            appLog.fh(j.bg.aje(11954));
            // The returned count decides the path: zero and more than one each show a message, and
            // only exactly one selected box reaches rp.
            int count = this.GetImagesFromPanel(this.editingColumn, true);
            if (count == 0)
            {
                MessageBox.Show(j.bg.aje(12004));
                return;
            }
            if (count > 1)
            {
                MessageBox.Show(j.bg.aje(12052));
                return;
            }
            // The count check above guarantees exactly one box is selected when this lookup runs.
            CustomPictureBox selected = this.GetSelectedPictureBox();
            this.rp(selected);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPictureDoubleClick(object sender, EventArgs e)
        {
            appLog.fh(j.bg.aje(12150));
            // sender here is the inner PictureBox that was double-clicked, whereas
            // ShowSelectedImage passes the CustomPictureBox itself.
            this.rp(sender);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeleteSelectedClick(object sender, EventArgs e)
        {
            if (!j.bg.ajd(68))
            {
                return;
            }
            appLog.fh(j.bg.aje(12202));
            List<CustomPictureBox> list = this.GetPictures();
            // The walk goes from the end, so removing an item does not shift the indexes of items
            // still to be checked, and editingPages stays aligned with the list.
            for (int index = list.Count - 1; index > -1; index--)
            {
                CustomPictureBox item = list[index];
                if (!item.SelectionShape.Visible)
                {
                    continue;
                }
                // An editable box triggers rm before it is taken out of the column.
                if (item.IsEditable)
                {
                    this.rm();
                }
                // The height is read before removal because every box from this index down moves
                // up by it; with boxes at Y 0, 100 and 200, all 100 high, deleting index 1 moves
                // the last box from 200 to 100.
                int height = item.Height;
                this.editingPages.RemoveAt(index);
                this.editingColumn.Controls.Remove(item);
                // This loops over the list taken before any removal, so boxes already removed in
                // this pass are moved too; they are no longer in editingColumn.
                for (int i = index; i < list.Count; i++)
                {
                    CustomPictureBox next = list[i];
                    next.Location = new Point(next.Location.X, next.Location.Y - height);
                }
            }
            this.hw.BackgroundImage = null;
            this.qe(this.editingColumn);
            this.panel3.Refresh();
            this.editingColumn.Refresh();
            this.qf();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CustomPictureBox GetMenuSourcePicture(object sender)
        {
            appLog.fh(j.bg.aje(12238));
            // The sender must be a ToolStripMenuItem, or this cast throws; its Owner is the menu
            // that was opened on a box.
            ContextMenuStrip strip = ((ToolStripMenuItem)sender).Owner as ContextMenuStrip;
            if (strip != null)
            {
                // This assumes the menu was opened on the inner PictureBox, whose parent is the
                // CustomPictureBox set up in pl.
                return (CustomPictureBox)strip.SourceControl.Parent;
            }
            // Null comes back when the item's owner is not a ContextMenuStrip.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeleteClick(object sender, EventArgs e)
        {
            if (j.bg.ajd(72))
            {
                return;
            }
            appLog.fh(j.bg.aje(12286));
            List<CustomPictureBox> list = this.GetPictures();
            CustomPictureBox selectedControl = this.GetMenuSourcePicture(sender);
            // A focused box triggers rm before it is removed.
            if (selectedControl.Focused)
            {
                this.rm();
            }
            int height = selectedControl.Height;
            int index = list.IndexOf(selectedControl);
            // index comes from the sorted list and is used directly on editingPages, which relies
            // on both being in the same order.
            this.editingPages.RemoveAt(index);
            this.editingColumn.Controls.Remove(selectedControl);
            // The loop starts at the removed box itself, so it is moved along with the boxes below
            // it.
            for (int i = index; i < list.Count; i++)
            {
                CustomPictureBox next = list[i];
                next.Location = new Point(next.Location.X, next.Location.Y - height);
            }
            this.hw.BackgroundImage = null;
            this.qe(this.editingColumn);
            this.panel3.Refresh();
            this.editingColumn.Refresh();
            this.qf();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasSingleSelection()
        {
            appLog.fh(j.bg.aje(12336));
            // Only a count of exactly one returns true; both more than one and zero show a message
            // and return false.
            if (this.GetImagesFromPanel(this.editingColumn, true) > 1)
            {
                MessageBox.Show(j.bg.aje(12358));
                return false;
            }
            if (this.GetImagesFromPanel(this.editingColumn, true) != 0)
            {
                return true;
            }
            MessageBox.Show(j.bg.aje(12446));
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MoveToOtherEnd(IList<CustomPictureBox> list, Control control, bool toTop)
        {
            if (!j.bg.ajd(76))
            {
                return;
            }
            appLog.fh(j.bg.aje(12498) + toTop.ToString());
            // Moving the last box down wraps it to the top: all other boxes move down by its
            // height and it takes the first box's old place. With boxes at Y 0, 100 and 200 and a
            // last box 50 high, the others go to 50 and 150 and it goes to 0.
            if (toTop)
            {
                Point first = list[0].Location;
                for (int index = 0; index < list.Count - 1; index++)
                {
                    Point location = list[index].Location;
                    list[index].Location = new Point(location.X, location.Y + control.Height);
                }
                control.Location = first;
                return;
            }
            // Wrap to the bottom: the boxes after the first move up by its height, and the first
            // box is placed right below the last box's new bottom, so the column stays packed.
            Point last = list[list.Count - 1].Location;
            for (int index = 1; index < list.Count; index++)
            {
                Point location = list[index].Location;
                list[index].Location = new Point(location.X, location.Y - control.Height);
            }
            control.Location = new Point(last.X, last.Y + list[list.Count - 1].Height - control.Height);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SwapPositions(Control control, Control other)
        {
            if (!j.bg.ajd(80))
            {
                return;
            }
            appLog.fh(j.bg.aje(12558));
            Point otherLocation = other.Location;
            // Whichever box is higher, the lower one takes its top and the higher one moves down
            // by the lower one's height; with other at Y 100 and 80 high and control at Y 180 and
            // 40 high, control goes to 100 and other to 140, still ending at 220.
            if (otherLocation.Y < control.Location.Y)
            {
                Point location = new Point(other.Location.X, other.Location.Y);
                other.Location = new Point(other.Location.X, other.Location.Y + control.Height);
                control.Location = location;
            }
            else
            {
                Point location = new Point(control.Location.X, control.Location.Y);
                control.Location = new Point(control.Location.X, control.Location.Y + other.Height);
                other.Location = location;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pw(bool up, object sender)
        {
            appLog.fh(string.Concat(j.bg.aje(12588), up.ToString()));
            List<CustomPictureBox> list = this.GetPictures();
            CustomPictureBox picture = this.GetMenuSourcePicture(sender);
            this.MovePicture(list, picture, up);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MovePicture(List<CustomPictureBox> list, CustomPictureBox picture, bool up)
        {
            if (!j.bg.ajd(84))
            {
                return;
            }
            appLog.fh(j.bg.aje(12664) + up.ToString());
            int index = list.IndexOf(picture);
            // A single box has nowhere to move, so nothing changes and editingPages is left as it
            // is.
            if (list.Count < 2)
            {
                return;
            }
            if (up)
            {
                int previous = index - 1;
                // Moving the first box up wraps it to the bottom of the column.
                if (previous == -1)
                {
                    MoveToOtherEnd(list, picture, false);
                }
                else
                {
                    SwapPositions(picture, list[previous]);
                }
            }
            else
            {
                int next = index + 1;
                // Moving the last box down wraps it to the top of the column.
                if (next == list.Count)
                {
                    MoveToOtherEnd(list, picture, true);
                }
                else
                {
                    SwapPositions(picture, list[next]);
                }
            }
            // editingPages follows the column's new order, so later deletes and saves take the
            // pages shown.
            this.editingPages.Clear();
            // The new order is read back from the column in the order GetPictures sorts it, rather
            // than by swapping entries in editingPages.
            foreach (CustomPictureBox box in this.GetPictures())
            {
                this.editingPages.Add(box.BitmapInfo);
            }
            // The moved box is scrolled into view, which matters after a wrap sends it to the far
            // end of a long column.
            this.editingColumn.ScrollControlIntoView(picture);
            this.editingColumn.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MoveSelected(bool up)
        {
            if (!j.bg.ajd(88))
            {
                return;
            }
            appLog.fh(string.Concat(j.bg.aje(12752), up.ToString()));
            if (!this.HasSingleSelection())
            {
                return;
            }
            List<CustomPictureBox> list = this.GetPictures();
            CustomPictureBox selected = null;
            // The first box in Controls order with a visible selection shape is moved;
            // HasSingleSelection has already checked that only one is selected.
            foreach (CustomPictureBox picture in this.editingColumn.Controls)
            {
                if (picture.SelectionShape.Visible)
                {
                    selected = picture;
                    break;
                }
            }
            this.MovePicture(list, selected, up);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMoveUpClick(object sender, EventArgs e)
        {
            this.MoveSelected(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMoveDownClick(object sender, EventArgs e)
        {
            this.MoveSelected(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectAllClick(object sender, EventArgs e)
        {
            this.rb(this.editingColumn, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectNoneClick(object sender, EventArgs e)
        {
            this.rb(this.editingColumn, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowImageClick(object sender, EventArgs e)
        {
            this.ShowSelectedImage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<CustomPictureBox> GetPictures()
        {
            appLog.fh(j.bg.aje(12790));
            List<CustomPictureBox> list = new List<CustomPictureBox>();
            // Children that are not CustomPictureBox are left out of the returned list.
            foreach (object control in this.editingColumn.Controls)
            {
                CustomPictureBox picture = control as CustomPictureBox;
                if (picture != null)
                {
                    list.Add(picture);
                }
            }
            // The comparison is built from us on the first call and kept in mt, so later calls
            // reuse it.
            if (mt == null)
            {
                mt = new Comparison<CustomPictureBox>(us);
            }
            list.Sort(mt);
            return list;
        }
    }
}
