/*
 * Shows a read-only, scrollable text report of a camera back-end. Each camera's name is followed
 * by indented lines of its preview resolutions and its still resolutions.
 */
using System.Drawing;
using System.Windows.Forms;
using App.Camera;

namespace MivaToMain.Dialogs
{
    /// <summary>The camera report: each camera of the back-end with its preview and still sizes.</summary>
    internal class ReportDialog : Form
    {
        private readonly TextBox report = new TextBox();

        public ReportDialog()
        {
            ClientSize = new Size(420, 300);
            report.Multiline = true;
            report.ReadOnly = true;
            report.ScrollBars = ScrollBars.Vertical;
            report.Dock = DockStyle.Fill;
            Controls.Add(report);
        }

        /// <summary>
        /// Appends rather than replaces, so calling it twice lists every camera twice. A camera
        /// with an empty list gets an indented blank line.
        /// </summary>
        internal void SetBackend(ICameraControl backend)
        {
            foreach (string camera in backend.GetCameraList())
            {
                report.AppendText(camera + "\r\n");
                report.AppendText("  " + string.Join(", ", backend.GetCameraResolutionList(camera)) + "\r\n");
                report.AppendText("  " + string.Join(", ", backend.GetCameraStillResolutionList(camera)) + "\r\n");
            }
        }
    }
}
