/*
 * Assembles a two-by-two TableLayoutPanel inside ContainterForm. The side bar fills the left
 * column across both rows, the flat tab control sits top right and the bottom panel bottom right,
 * in a row kept at zero height until UseBottomBar is set. Page buttons are not kept in step with
 * the tabs one by one: UpdatePageButtons discards and rebuilds them all whenever a page is added
 * or removed, the selection changes, the image list is replaced or the bar is collapsed. Bottom
 * buttons are rebuilt only when SideBottomButtons is replaced. The first column's width drives the
 * side bar's size, and button widths are read back from it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Properties;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Forms
{
    /// <summary>
    /// TwForm whose content is a side bar and a flat tab control: the side bar shows Title and
    /// SubTitle, one button per tab page (its image from SideButtonImageList under the page's
    /// name) and the SideBottomButtons (one per image key, raising SideBarButtonClick with the key
    /// as sender); under the tabs sits the BottomPanel when UseBottomBar is set.
    /// </summary>
    public class TwTabForm : TwForm
    {
        /// <summary>
        /// Unscaled widths; both go through GetDPIScaledValue before becoming the first column's
        /// width.
        /// </summary>
        private const int SideBarWidth = 240;
        private const int CollapsedSideBarWidth = 48;

        protected TableLayoutPanel flatTabTableLayout = new TableLayoutPanel();
        private readonly TwFlatTabControl flatTabControl = new TwFlatTabControl();
        private readonly Panel bottomPanel = new Panel();
        private readonly Panel sideBar = new Panel();
        private readonly Label titleLabel = new Label();
        private readonly Label subTitleLabel = new Label();
        private readonly FlowLayoutPanel pageButtons = new FlowLayoutPanel();
        private readonly FlowLayoutPanel bottomButtons = new FlowLayoutPanel();
        private readonly ITwStyle style = new TwDefaultStyle();
        private ImageList sideButtonImageList;
        private ImageList sideBottomButtons;
        /// <summary>
        /// Used in pixels as given, without the DPI scaling that the other sizes get.
        /// </summary>
        private int bottomPanelHeight = 110;
        private bool useBottomBar;
        private bool isSideBarCollapsed;

        public event EventHandler SideBarToggled;

        /// <summary>Raised by a side bar bottom button, with its image key as sender.</summary>
        public event EventHandler SideBarButtonClick;

        public TwTabForm()
        {
            flatTabTableLayout.Dock = DockStyle.Fill;
            flatTabTableLayout.Margin = new Padding(0);
            flatTabTableLayout.ColumnCount = 2;
            flatTabTableLayout.RowCount = 2;
            flatTabTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, TwUtil.GetDPIScaledValue(SideBarWidth)));
            flatTabTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            flatTabTableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            // Row 1 starts at zero height, so the bottom panel takes no space until UseBottomBar
            // is set.
            flatTabTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 0f));

            sideBar.Dock = DockStyle.Fill;
            sideBar.Margin = new Padding(0);
            sideBar.BackColor = style.GetControlHighlightDarkColor();
            titleLabel.Dock = DockStyle.Top;
            titleLabel.Height = TwUtil.GetDPIScaledValue(40);
            titleLabel.Font = new Font(style.GetFontFamily(), 14f);
            titleLabel.TextAlign = ContentAlignment.BottomLeft;
            subTitleLabel.Dock = DockStyle.Top;
            subTitleLabel.Height = TwUtil.GetDPIScaledValue(30);
            subTitleLabel.ForeColor = style.GetControlForeColor();
            pageButtons.Dock = DockStyle.Fill;
            pageButtons.FlowDirection = FlowDirection.TopDown;
            pageButtons.WrapContents = false;
            bottomButtons.Dock = DockStyle.Bottom;
            bottomButtons.Height = TwUtil.GetDPIScaledValue(40);
            // Docked controls are laid out from the last one added. The bottom row takes the
            // bottom first, then the title and subtitle stack at the top, and the Fill panel,
            // added first, gets what is left.
            sideBar.Controls.Add(pageButtons);
            sideBar.Controls.Add(subTitleLabel);
            sideBar.Controls.Add(titleLabel);
            sideBar.Controls.Add(bottomButtons);

            // Anchored rather than docked: the tab control pins a docked self to the origin.
            flatTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            flatTabControl.Margin = new Padding(0);
            // Any change to the tab pages or the selection rebuilds the side buttons so they match
            // the tabs.
            flatTabControl.ControlAdded += (sender, e) => UpdatePageButtons();
            flatTabControl.ControlRemoved += (sender, e) => UpdatePageButtons();
            flatTabControl.SelectedIndexChanged += (sender, e) => UpdatePageButtons();
            bottomPanel.Dock = DockStyle.Fill;
            bottomPanel.Margin = new Padding(0);

            flatTabTableLayout.Controls.Add(sideBar, 0, 0);
            // The side bar spans both rows, so the bottom bar only ever sits under the tabs.
            flatTabTableLayout.SetRowSpan(sideBar, 2);
            flatTabTableLayout.Controls.Add(flatTabControl, 1, 0);
            flatTabTableLayout.Controls.Add(bottomPanel, 1, 1);
            ContainterForm.Controls.Add(flatTabTableLayout);
        }

        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        public string SubTitle
        {
            get { return subTitleLabel.Text; }
            set { subTitleLabel.Text = value; }
        }

        public TwFlatTabControl FlatTabControl
        {
            get { return flatTabControl; }
        }

        public Panel BottomPanel
        {
            get { return bottomPanel; }
        }

        public int BottomPanelHeight
        {
            get { return bottomPanelHeight; }
            set
            {
                bottomPanelHeight = value;
                UpdateBottomRow();
            }
        }

        public bool UseBottomBar
        {
            get { return useBottomBar; }
            set
            {
                useBottomBar = value;
                UpdateBottomRow();
            }
        }

        public ImageList SideButtonImageList
        {
            get { return sideButtonImageList; }
            set
            {
                sideButtonImageList = value;
                UpdatePageButtons();
            }
        }

        public ImageList SideBottomButtons
        {
            get { return sideBottomButtons; }
            set
            {
                sideBottomButtons = value;
                UpdateBottomButtons();
            }
        }

        public bool IsSideBarCollapsed
        {
            get { return isSideBarCollapsed; }
        }

        /// <summary>Narrows the side bar to its icons, or widens it again.</summary>
        public void CollapseSideBar(bool collapse)
        {
            isSideBarCollapsed = collapse;
            // Only the first column's width changes, from 240 to 48 before DPI scaling; the
            // buttons are rebuilt because their widths are read from this column.
            flatTabTableLayout.ColumnStyles[0].Width = TwUtil.GetDPIScaledValue(collapse ? CollapsedSideBarWidth : SideBarWidth);
            titleLabel.Visible = !collapse;
            subTitleLabel.Visible = !collapse;
            UpdatePageButtons();
            // Raised after the layout has changed, so handlers see the new width and
            // IsSideBarCollapsed.
            SideBarToggled?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateBottomRow()
        {
            // Setting the row height and hiding the panel together means switching the bar off
            // leaves no gap.
            flatTabTableLayout.RowStyles[1].Height = useBottomBar ? bottomPanelHeight : 0;
            bottomPanel.Visible = useBottomBar;
        }

        private void UpdatePageButtons()
        {
            // Rebuilt from scratch each time, in tab order, with the collapse toggle always last.
            pageButtons.Controls.Clear();
            foreach (TabPage page in flatTabControl.TabPages)
            {
                TabPage target = page;
                // Collapsed buttons have no text and show only the image stored under the page's
                // Name.
                Button button = NewSideButton(isSideBarCollapsed ? "" : page.Text, sideButtonImageList, page.Name);
                // Six pixels narrower than the side column, taken from its current width.
                button.Width = (int)flatTabTableLayout.ColumnStyles[0].Width - 6;
                // The selected page's button is white, and the others blend with the side bar.
                button.BackColor = page == flatTabControl.SelectedTab ? Color.White : sideBar.BackColor;
                // target belongs to this button alone, so each button selects its own tab.
                button.Click += (sender, e) => flatTabControl.SelectedTab = target;
                pageButtons.Controls.Add(button);
            }
            // The toggle has no image, and its arrows point the way the bar will move when
            // clicked.
            Button toggle = NewSideButton(isSideBarCollapsed ? ">>" : "<<", null, null);
            toggle.Click += (sender, e) => CollapseSideBar(!isSideBarCollapsed);
            pageButtons.Controls.Add(toggle);
        }

        private void UpdateBottomButtons()
        {
            bottomButtons.Controls.Clear();
            if (sideBottomButtons == null)
            {
                return;
            }
            // One square button per key, in the image list's key order.
            foreach (string key in sideBottomButtons.Images.Keys)
            {
                string action = key;
                Button button = NewSideButton("", sideBottomButtons, key);
                button.Width = button.Height;
                // The key is passed as sender instead of the button, so handlers can tell the
                // actions apart by the string.
                button.Click += (sender, e) => SideBarButtonClick?.Invoke(action, EventArgs.Empty);
                // The key doubles as the tooltip text.
                new ToolTip().SetToolTip(button, key);
                bottomButtons.Controls.Add(button);
            }
        }

        private Button NewSideButton(string text, ImageList images, string imageKey)
        {
            Button button = new Button();
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.FlatAppearance.MouseOverBackColor = style.GetSideBarMouseOver();
            button.Height = TwUtil.GetDPIScaledValue(36);
            button.Text = text;
            button.TextAlign = ContentAlignment.MiddleLeft;
            button.TextImageRelation = TextImageRelation.ImageBeforeText;
            // Without a list or a matching key, the button stays text-only.
            if (images != null && imageKey != null && images.Images.ContainsKey(imageKey))
            {
                button.ImageList = images;
                button.ImageKey = imageKey;
            }
            return button;
        }
    }
}
