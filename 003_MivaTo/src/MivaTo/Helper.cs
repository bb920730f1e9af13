using System;
using System.Windows.Forms;
using Touchless.Vision.Camera;

namespace MivaTo
{
    /// <summary>The main window's helpers: the start-up trace, the camera lists and the install folder.</summary>
    internal static class Helper
    {
        internal static void WriteLine(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>The index of the camera of that name in the list, or -1.</summary>
        internal static int FindCameraIndex(ComboBox cameras, string name)
        {
            for (int i = 0; i < cameras.Items.Count; i++)
            {
                if (cameras.Items[i].ToString() == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Lists the chosen camera's resolutions and selects the given one when it is there.</summary>
        internal static void SetResolution(ComboBox cameras, ComboBox resolutions, string resolution)
        {
            Camera camera = cameras.SelectedItem as Camera;
            if (camera == null)
            {
                return;
            }
            resolutions.DataSource = camera.SupportedResolutions;
            int index = resolutions.Items.IndexOf(resolution);
            if (index > -1)
            {
                resolutions.SelectedIndex = index;
            }
        }

        internal static string GetInstallDir()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
