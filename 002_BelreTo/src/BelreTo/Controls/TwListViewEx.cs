/*
 * Wraps a StyledListView in a control that paints its own column header band above the list and a
 * strip of image buttons along the bottom. The header can be resized by dragging the painted
 * column dividers. Buttons added through AddMenuButton are kept in a dictionary by key and shown
 * as PictureBox children whose Name is the key with a prefix. Clicking one raises
 * OnMenuButtonClick with that key. Each OnPaint rebuilds the divider hit rectangles that the mouse
 * handlers use to find and drag a column border. WndProc keeps a horizontal offset that shifts
 * where the header text starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Protection;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Controls;

/// <summary>
/// Represents a control that hosts a ListView with a custom drawn header and a row of menu buttons
/// </summary>
public partial class TwListViewEx : Control
{
    /// <summary>
    /// DPI-scaled height of the painted header band; DoResize and OnPaint also use it as the height
    /// of the button strip.
    /// </summary>
    private readonly int headerHeight;

    /// <summary>
    /// Prefix of the menu buttons' control names, before the key they were added under.
    /// </summary>
    private const string EmojiKeyName = "menuButton_";

    public TwListViewEx()
    {
        headerHeight = TwUtil.GetDPIScaledValue(25);
        // The style is created before the pen and brush because both take their colors from it.
        style = new TwDefaultStyle();
        outlinePen = new Pen(style.GetControlBorderColor());
        outlineBrush = new SolidBrush(style.GetControlHighlightDarkColor());
        imageDictionary = new Dictionary<string, Bitmap>();
        buttonClickEventDelegates = new EventHandlerList();
        listView = new StyledListView();
        listView.BorderStyle = BorderStyle.None;
        // Set last because the View setter writes to listView; Details also turns owner drawing
        // on.
        View = View.Details;
    }

    /// <summary>
    /// ListView that this control extends
    /// </summary>
    private StyledListView listView;
    /// <summary>
    /// Style
    /// </summary>
    private ITwStyle style;
    /// <summary>
    /// Default Outline Pen
    /// </summary>
    private Pen outlinePen;
    /// <summary>
    /// Default Outline Brush
    /// </summary>
    private Brush outlineBrush;

    /// <summary>
    /// Dictionary containing Image and Name of Image for Buttons
    /// </summary>
    private Dictionary<string, Bitmap> imageDictionary = null;

    /// <summary>
    /// Dictionary.Add throws on a duplicate key before any button changes. UpdateButtons then
    /// re-lays out every button, not just the new one.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddMenuButton(string keyName, Bitmap icon)
    {
        imageDictionary.Add(keyName, icon);
        UpdateButtons();
    }

    /// <summary>
    /// Hit areas of the painted column dividers, rebuilt on every paint; index i is the right
    /// border of column i.
    /// </summary>
    private List<Rectangle> columnBorderPosition = new();

    /// <summary>
    /// Mouse position at the last drag step; each move resizes by the distance from here and then
    /// moves the anchor.
    /// </summary>
    private Point initialColumnBorderPos;
    /// <summary>
    /// Index of the column whose divider is hovered or being dragged, or -1 when none is.
    /// </summary>
    private int selectedBorder = -1;

    /// <summary>
    /// Key under which OnMenuButtonClick handlers are stored in buttonClickEventDelegates.
    /// </summary>
    private static readonly object EventMenuButtonClick = new();

    protected EventHandlerList buttonClickEventDelegates;

    /// <summary>
    /// Value read back in WndProc; OnPaint starts the first header cell at this x offset.
    /// </summary>
    private int scrollOffset;

    /// <summary>
    /// Gets the collection of columns that contains when the details view is enabled.
    /// </summary>
    /// <returns>A <see cref="T:System.Windows.Forms.ListView.ColumnHeaderCollection"></see> that contains one <see cref="T:System.Windows.Forms.ColumnHeader"></see> for each column header being displayed when the <see cref="T:System.Windows.Forms.ListView"></see> control is in <see cref="F:System.Windows.Forms.View.Details"></see> mode.</returns>
    [Localizable(true)]
    [MergableProperty(false)]
    [Editor("System.Windows.Forms.Design.ColumnHeaderCollectionEditor, " +
      "System.Design, Version=2.0.0.0, Culture=neutral, " +
      "PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [IODescription("ListViewColumnsDescr")]
    public ListView.ColumnHeaderCollection Columns
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => listView.Columns;
    }
    /// <summary>
    /// Gets the items in the list view
    /// </summary>
    /// <returns>A <see cref="T:System.Windows.Forms.ListView.ListViewItemCollection"></see> that contains the <see cref="T:System.Windows.Forms.ListViewItem"></see> objects in the control.</returns>
    [Localizable(true)]
    [MergableProperty(false)]
    [Editor("System.Windows.Forms.Design.ListViewItemCollectionEditor, " +
      "System.Design, Version=2.0.0.0, Culture=neutral, " +
      "PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("ListViewItemsDescr")]
    public ListView.ListViewItemCollection Items
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => listView.Items;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // Replaces the whole list: the inner collection is cleared, then every item of value
            // is added in order.
            listView.Items.Clear();

            foreach(ListViewItem item in value)
            {
                listView.Items.Add(item);
            }
        }
    }
    /// <summary>
    /// Gets a collection containing the currently selected items in the list view
    /// </summary>
    /// <returns>A collection of type <see cref="T:System.Windows.Forms.ListView.SelectedListViewItemCollection"></see> containing the currently selected <see cref="T:System.Windows.Forms.ListViewItem"></see> controls in the list view, or an empty collection if no items are selected.</returns>
    public ListView.SelectedListViewItemCollection SelectedItems
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => listView.SelectedItems;
    }

    /// <summary>
    /// Occurs when one of the menu buttons is clicked
    /// </summary>
    public event EventHandler<TwListEventArgs> OnMenuButtonClick
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        add => buttonClickEventDelegates.AddHandler(EventMenuButtonClick, value);
        [MethodImpl(MethodImplOptions.NoInlining)]
        remove => buttonClickEventDelegates.RemoveHandler(EventMenuButtonClick, value);
    }

    /// <summary>
    /// Occurs when the list view is double clicked
    /// </summary>
    public new event EventHandler DoubleClick
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        add => listView.DoubleClick += value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        remove => listView.DoubleClick -= value;
    }

    [DefaultValue(null)]
    public ImageList LargeImageList
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => listView.LargeImageList;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => listView.LargeImageList = value;
    }

    [DefaultValue(null)]
    public ImageList SmallImageList
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => listView.SmallImageList;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => listView.SmallImageList = value;
    }

    /// <summary>
    /// Gets or sets how items are displayed in the list view; the details view is owner drawn
    /// </summary>
    [DefaultValue(View.Details)]
    [Description("ListViewViewDescr")]
    public View View
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => listView.ViewMode;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            listView.ViewMode = value;

            // Owner drawing is on only in Details; every other view uses the list view's normal
            // drawing.
            if(value == View.Details)
            {
                listView.OwnerDraw = true;
            }
            else
            {
                listView.OwnerDraw = false;
            }
        }
    }

    /// <summary>
    /// Occurs when the selected index of the list view changes
    /// </summary>
    public event EventHandler SelectionIndexChanged
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        add => listView.SelectedIndexChanged += value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        remove => listView.SelectedIndexChanged -= value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateButtons()
    {
        // Slot index in the dictionary's enumeration order; CreateLabel turns it into the x
        // position.
        int buttonPos = 0;
        foreach(string name in imageDictionary.Keys)
        {
            CreateLabel(name, imageDictionary[name], buttonPos);
            buttonPos++;
        }
    }

    /// <summary>
    /// Creates or gets an existing PictureBox
    /// </summary>
    /// <param name="name">Name of PictureBox</param>
    /// <returns>A new instance or an existing instance PictureBox</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private PictureBox GetPictureBox(string name)
    {
        // Reusing the child found by name lets repeated layouts update one PictureBox per key. The
        // mouse handlers are attached only when a new box is created, so they are never attached
        // twice.
        if(Controls.ContainsKey(name))
        {
            return (PictureBox) Controls[name];
        }

        PictureBox pictureBox = new();

        pictureBox.MouseEnter += PictureBox_MouseEnter;
        pictureBox.MouseLeave += PictureBox_MouseLeave;
        pictureBox.MouseClick += PictureBox_Click;

        return pictureBox;
    }

    /// <summary>
    /// Creates or updates a PictureBox
    /// </summary>
    /// <param name="text">tooltip text</param>
    /// <param name="img">image displayed</param>
    /// <param name="pos">place</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CreateLabel(string text, Image img, int pos)
    {
        int x, y;
        string name = EmojiKeyName + text;

        PictureBox label = GetPictureBox(name);

        // Slots sit 35 pixels apart after a scaled left margin: slot 0 at scaled(15), slot 3 at
        // scaled(15) + 105. The y position is scaled(21) above the current bottom edge, so it
        // depends on Height at the time of the call.
        x = TwUtil.GetDPIScaledValue(15) + 35 * pos;
        y = Height - TwUtil.GetDPIScaledValue(21);

        label.Name = name;

        label.Location = new Point(x, y);

        label.Size = new Size(TwUtil.GetDPIScaledValue(16), 16);

        label.BackColor = Color.Transparent;
        label.BackgroundImageLayout = ImageLayout.Center;

        label.BackgroundImage = img;

        // Text keeps the key; the click handler recovers the key from Name instead.
        label.Text = text;

        // An existing child has just been updated in place, so only a new box is added.
        if(Controls.Contains(label))
        {
            return;
        }

        Controls.Add(label);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PictureBox_Click(object sender, MouseEventArgs e)
    {
        // With no subscribers the lookup yields null, the pattern fails and the click is ignored.
        if(buttonClickEventDelegates[EventMenuButtonClick] is not EventHandler<TwListEventArgs> eventDelegate)
        {
            return;
        }

        // Strips the prefix from the control name to give back the key that AddMenuButton
        // received.
        string sname = ((Control) sender).Name.Replace(EmojiKeyName, "");
        eventDelegate(this, new TwListEventArgs(sname));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PictureBox_MouseEnter(object sender, EventArgs e) => ((PictureBox) sender).BackColor = style.GetControlBorderColor();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PictureBox_MouseLeave(object sender, EventArgs e) => ((PictureBox) sender).BackColor = style.GetControlForeColor();

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void WndProc(ref Message m)
    {
        IntPtr lParam;

        // The base handles the message first, so the offset is read after normal processing.
        base.WndProc(ref m);

        if(m.Msg != 4125)
        {
            return;
        }

        // Only message 4125 with a zero WParam triggers the offset refresh.
        if(m.WParam != IntPtr.Zero)
        {
            return;
        }

        NativeMethods.HeaderItemInfo tempLhr = default;
        // An unmanaged buffer the size of HeaderItemInfo is filled with a default struct and
        // passed with message 4110 to the list view. The reply is then copied back into a managed
        // struct before the buffer is freed.
        lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.HeaderItemInfo)));
        Marshal.StructureToPtr(tempLhr, lParam, false);
        NativeMethods.SendMessage(listView.Handle, 4110, 0, lParam);

        NativeMethods.HeaderItemInfo lhr = (NativeMethods.HeaderItemInfo) Marshal.PtrToStructure(lParam, typeof(NativeMethods.HeaderItemInfo));
        Marshal.FreeHGlobal(lParam);

        // Repaints only when the offset actually changed.
        if(scrollOffset == lhr.IItem)
        {
            return;
        }

        scrollOffset = lhr.IItem;
        Invalidate();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DoResize()
    {
        int pos;

        // In Details the list sits below the painted header band; otherwise only the 1-pixel
        // border is left above it.
        if(listView.ViewMode == View.Details)
        {
            listView.Location = new Point(1, headerHeight);
        }
        else
        {
            listView.Location = new Point(1, 1);
        }

        // Height reserved outside the list. With Height 200, headerHeight 25, buttons and Details:
        // pos = 50, so the list is 148 high. With neither buttons nor Details: pos = 0, so it is
        // 198 high.
        pos = 0;

        if(imageDictionary.Count > 0)
        {
            pos = headerHeight;

            if(listView.ViewMode == View.Details)
            {
                pos = headerHeight * 2;
            }
        }
        else if(listView.ViewMode == View.Details)
        {
            pos = headerHeight;
        }

        // The 2 pixels leave room for the 1-pixel outline on both sides.
        listView.Size = new Size(Width - 2, Height - pos - 2);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnCreateControl()
    {
        base.OnCreateControl();
        // Layout is computed before the list view becomes a child, using the control's size at
        // creation.
        DoResize();

        Controls.Add(listView);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AdjustColumns()
    {
        ColumnHeader[] headers = new ColumnHeader[Columns.Count];
        ((System.Collections.ICollection)Columns).CopyTo(headers, 0);

        foreach(ColumnHeader header in headers)
        {
            listView.Columns.Add(header.Text);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private StringFormat GetStringFormat() => new()
    {
        FormatFlags = StringFormatFlags.NoWrap,
        Trimming = StringTrimming.None,
        Alignment = StringAlignment.Near,
        LineAlignment = StringAlignment.Near
    };

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnPaint(PaintEventArgs e)
    {
        int columnPos, pos;

        pos = headerHeight;
        // Divider hit areas are rebuilt from the current widths so mouse hit-testing matches what
        // was last drawn.
        columnBorderPosition.Clear();
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        if(listView.ViewMode == View.Details)
        {
            // The header band is filled only in Details, but the loop below draws column text in
            // every view.
            e.Graphics.FillRectangle(outlineBrush, 1, 1, Width - 2, headerHeight);
        }

        e.Graphics.DrawRectangle(outlinePen, 0, 0, Width - 1, Height - 1);

        columnPos = scrollOffset;

        foreach(ColumnHeader header in listView.Columns)
        {
            // With scrollOffset 0 and widths 100 and 80, the first text starts at x 6. columnPos
            // becomes 101, the divider is drawn at 102 and the hit area spans 101 to 104. The
            // second text starts at 107.
            Rectangle dr = new(1 + columnPos + 5, TwUtil.GetDPIScaledValue(10), header.Width - 4, headerHeight);
            e.Graphics.DrawString(header.Text, Font, Brushes.Black, dr, GetStringFormat());

            columnPos += header.Width + 1;
            e.Graphics.DrawLine(new Pen(Color.LightGray, 2), 1 + columnPos, 1, 1 + columnPos, headerHeight);
            columnBorderPosition.Add(new Rectangle(columnPos, 1, 3, headerHeight));
        }

        if(imageDictionary.Count > 0)
        {
            if(listView.ViewMode == View.Details)
            {
                pos = headerHeight * 2;
            }

            // The strip is filled from one header height above the bottom edge, with height pos:
            // headerHeight, or twice that in Details.
            e.Graphics.FillRectangle(outlineBrush, 1, Height - headerHeight - 1, Width - 2, pos);
        }

        base.OnPaint(e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        // Dragging: the VSplit cursor was set by hovering over a divider, and OnMouseDown stored
        // the anchor.
        if(Cursor == Cursors.VSplit && e.Button == MouseButtons.Left)
        {
            int changeY = e.Location.X - initialColumnBorderPos.X;

            // A resize that would leave the column 1 pixel wide or less is rejected, and the
            // anchor stays put.
            if(listView.Columns[selectedBorder].Width + changeY <= 1)
            {
                return;
            }

            listView.Columns[selectedBorder].Width += changeY;

            // The anchor moves to the current point, so the next move applies only the new
            // distance.
            initialColumnBorderPos = e.Location;
            Invalidate();
            return;
        }

        // Not dragging: hit-test the divider areas from the last paint; the first match selects
        // the column and shows the split cursor.
        for(int i = 0; i < columnBorderPosition.Count; i++)
        {
            if(!columnBorderPosition[i].Contains(e.Location))
            {
                continue;
            }

            selectedBorder = i;
            Cursor = Cursors.VSplit;
            Invalidate();
            return;
        }

        // No divider under the mouse, so the selection and cursor are reset.
        selectedBorder = -1;
        Cursor = DefaultCursor;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnMouseLeave(EventArgs e)
    {
        // While the left button is held the split cursor stays, so a drag that leaves the control
        // keeps its cursor.
        if(Control.MouseButtons != MouseButtons.Left)
        {
            Cursor = DefaultCursor;
        }
        base.OnMouseLeave(e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);

        // Starts a drag only when the press lands on a hovered divider; the point becomes the
        // first anchor for OnMouseMove.
        if(Cursor == Cursors.VSplit)
        {
            initialColumnBorderPos = e.Location;
        }
    }
}
