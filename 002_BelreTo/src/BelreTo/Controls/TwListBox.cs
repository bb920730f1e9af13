/*
 * Wraps a detail-view ListView in a TwPanel and exposes it as plain strings: Items reads and
 * replaces the texts, AddItem appends one, and every item shows image 0 of a single-image list
 * when DefaultItemIcon is set.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BelreTo.Controls
{
    /// <summary>
    /// List of text items, each with the default icon, under an optional header.
    /// </summary>
    public class TwListBox : TwPanel
    {
        private readonly ListView listView = new ListView();
        private readonly ImageList icons = new ImageList();

        public TwListBox()
        {
            listView.Dock = DockStyle.Fill;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.BorderStyle = BorderStyle.None;
            listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listView.SmallImageList = icons;
            // A single column holds the text; width -2 asks ListView to size it automatically.
            listView.Columns.Add("", -2);
            Controls.Add(listView);
        }

        public string HeaderName
        {
            get { return listView.Columns[0].Text; }
            set { listView.Columns[0].Text = value; }
        }

        public bool HeaderVisible
        {
            get { return listView.HeaderStyle != ColumnHeaderStyle.None; }
            // The getter counts any style but None as visible; showing the header always uses
            // Nonclickable.
            set { listView.HeaderStyle = value ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None; }
        }

        public bool CheckboxEnabled
        {
            get { return listView.CheckBoxes; }
            set { listView.CheckBoxes = value; }
        }

        public Image DefaultItemIcon
        {
            get { return icons.Images.Count > 0 ? icons.Images[0] : null; }
            set
            {
                // The list holds at most one image, so replacing it changes the icon of every item
                // already using index 0.
                icons.Images.Clear();
                if (value != null)
                {
                    icons.Images.Add(value);
                }
            }
        }

        public string[] Items
        {
            // Builds a new array on each read, so changing it does not change the list.
            get { return listView.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray(); }
            set
            {
                listView.Items.Clear();
                foreach (string text in value)
                {
                    AddItem(text);
                }
            }
        }

        public void AddItem(string text)
        {
            // Index -1 means no image, so items added while no icon is set stay without one even
            // after an icon is set later.
            listView.Items.Add(text, icons.Images.Count > 0 ? 0 : -1);
        }
    }
}
