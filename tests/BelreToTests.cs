/*
 * Exercises the BelreTo window and controls: a TwTabForm is shown with one page and closed, the
 * flat tab strip's top menu button is hit through the strip's message filter after the window is
 * widened, and a track bar and a toggle switch raise their value-change events. Each test builds
 * its own controls and pumps messages or refreshes before it asserts, so layout and painting have
 * already happened.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Forms;
using Xunit;

namespace MivaTo.Tests
{
    public class BelreToTests
    {
        // The second window is a TwTabForm: its pages live in FlatTabControl and the side bar
        // selects them.
        [Fact]
        public void TabFormWithAPageIsShownAndClosed()
        {
            TwTabForm form = new TwTabForm();
            form.Title = "Title";
            TabPage page = new TabPage("Page") { Name = "page" };
            form.FlatTabControl.Controls.Add(page);
            form.Show();
            // DoEvents lets the messages from Show run, so Visible and SelectedTab are checked on
            // a window that has really been shown.
            Application.DoEvents();

            Assert.True(form.Visible);
            Assert.Same(page, form.FlatTabControl.SelectedTab);

            // A form opened with Show is disposed when it closes, so after the close messages are
            // pumped IsDisposed must be true.
            form.Close();
            Application.DoEvents();
            Assert.True(form.IsDisposed);
        }

        // A top menu button answers the strip's message filter where it is drawn, also after the
        // window has been widened.
        [Fact]
        public void AMenuButtonIsClickedWhereItIsDrawnAfterAResize()
        {
            TwTabForm form = new TwTabForm();
            TwFlatTabControl tabs = form.FlatTabControl;
            tabs.Controls.Add(new TabPage("Page"));
            tabs.AddTopMenuButton(new Bitmap(40, 40), "menu");
            string clicked = null;
            tabs.OnMenuButtonClick += (sender, e) => clicked = e.ItemName;
            form.Show();
            tabs.Refresh();
            form.Width += 200;
            // The second Refresh lays the strip out at its new width; the click point is measured
            // from the right edge (Width - 30, 20), so a button left at its old place would miss
            // it.
            tabs.Refresh();

            Cursor.Position = tabs.PointToScreen(new Point(tabs.Width - 30, 20));
            // 0x202 is the Windows left-button-up message; the cursor was moved onto the button
            // first, since the filter reads where the click happened from the cursor.
            Message up = Message.Create(tabs.Handle, 0x202, IntPtr.Zero, IntPtr.Zero);
            new TwFlatTabControlFilter(tabs).PreFilterMessage(ref up);

            Assert.Equal("menu", clicked);
            form.Close();
        }

        [Fact]
        public void TrackBarAndToggleSwitchValueChangesReachTheirSubscribers()
        {
            TwTrackBar trackBar = new TwTrackBar { MinValue = 0, MaxValue = 100 };
            TALBEVANTrackBarEventArgs received = null;
            trackBar.OnValueChanged += (sender, e) => received = e;
            // 150 lies above MaxValue 100, so the value is held at 100 and the event reports the
            // old value 0 and the new value 100.
            trackBar.Value = 150;
            Assert.Equal(0, received.OldValue);
            Assert.Equal(100, received.NewValue);

            TwToggleSwitch toggle = new TwToggleSwitch();
            int changes = 0;
            toggle.OnValueChanged += (sender, e) => changes++;
            // One change from false to true must raise the event exactly once.
            toggle.Value = true;
            Assert.Equal(1, changes);
        }
    }
}
