using System;

namespace MivaToMain.Dialogs
{
    public partial class RegistrationDialog
    {
        /// <summary>
        /// The licence window of product 5. firstRun shows the licence file and trial of this
        /// machine; otherwise the record of the licence module is shown, which is loaded here.
        /// </summary>
        internal RegistrationDialog(bool firstRun)
        {
            InitializeComponent();
            this.firstRun = firstRun;
            if (!firstRun)
            {
                initializeLicense();
            }
        }

        private partial class OwnerWindow
        {
            internal OwnerWindow(IntPtr handle)
            {
                this.handle = handle;
            }
        }
    }
}
