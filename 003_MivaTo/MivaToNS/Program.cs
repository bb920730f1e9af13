using System;
using System.Windows.Forms;

namespace MivaToNS
{
    /// <summary>The second program's start: its licence gate, then the window.</summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            if (!Messages.ScannerHelper.TryInitializeScanner())
            {
                return;
            }
            Application.Run(new MivaTo());
        }
    }
}
