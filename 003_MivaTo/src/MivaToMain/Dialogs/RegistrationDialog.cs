/*
 * Runs a license activation dialog that loads license state, shows its details and can activate a
 * license from a chosen file. OnLoad picks one of two paths by firstRun: setLicenseDialogText
 * reads the record held in LicenseChecker2.FallbackInstance, while checkLicense validates files,
 * license data and the trial period through LicenseChecker. The activate button runs fetchLicense,
 * which opens a file picker on a separate STA thread, waits for it, and then routes the chosen
 * path by its extension to fetchLicenseFromLicenseFile or activateLicenseFile. Both routes launch
 * an executable from the install folder, treat exit code 0 as success, update the shared static
 * license state, show a message box and close the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using BelreTo.Forms;
using System.Threading;
using System.Diagnostics;
using MivaToMain;
using BelreTo.Styles;
using App.Dialogs;
using Colors;
using Diagnostics2;
using Licensing;
using Strings = Localization.StringTable;
using LicenseStrings = Licensing.StringTable;


namespace MivaToMain.Dialogs
{
    public partial class RegistrationDialog : TwForm
    {
        #region Private Fields
        /// <summary>
        /// Shown in the key box by checkLicense and by the not-ready path of setLicenseDialogText,
        /// and passed to MainForm together with activationKey.
        /// </summary>
        private string code;
        private string activationKey;
        /// <summary>
        /// Selects the OnLoad path: false fills the dialog from the fallback license record, true
        /// runs the full checkLicense validation.
        /// </summary>
        private bool firstRun;
        /// <summary>
        /// Holds the full path of the file picked in LoadRegistrationFileClick, not a key; it is
        /// written on the picker thread and read by fetchLicense only after Join, and an empty
        /// value means the picker was cancelled.
        /// </summary>
        private string licenseKey;
        private IContainer components;
        private BelreTo.Controls.TwButton buttonLicenseInfo;
        internal BelreTo.Controls.TwPageView pageView;
        private LinkLabel linkLabelWebsiteLicense;
        private Label labelLicenseType;
        private Label labelVersion;
        private Label labelExpireTitle;
        private Label labelKeyLicense;
        private Label labellicenseKey;
        internal BelreTo.Controls.TwButton activateButton;
        internal Label serialLabel;
        internal Label nameValueLabel;
        internal Label emailValueLabel;
        internal BelreTo.Controls.TwTextBox keyTextBox;
        private BelreTo.Controls.TwButton buttonLicenseFile;
        internal BelreTo.Controls.TwButton supportButton;
        internal Label messageLabel;
        private BelreTo.Controls.TwLanguageComponent twLanguageComponent1;
        internal Button aboutButton;
        internal Button registerButton;
        internal Label countLabel;
        private Label labelTypeTitle;
        private Label labelDescriptionTitle;
        private Label labelEmailTitle;

        #endregion

        #region Form Events
        /// <summary>
        /// Reads the file version stamped on the executing assembly's file on disk, which can
        /// differ from the assembly version attribute.
        /// </summary>
        private string GetAssemblyVersion()
        {
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        /// <summary>
        /// Loads the application version before initializing the license; both calls take the same
        /// argument.
        /// </summary>
        private void initializeLicense()
        {
            LicenseChecker2.LoadAppVersion(5);
            LicenseChecker2.InitializeLicense(5);
        }

        /// <summary>
        /// Returns the fallback record's MachineId, or an empty string when no fallback record is
        /// loaded.
        /// </summary>
        internal string GetProductKey()
        {
            if (LicenseChecker2.FallbackInstance == null)
            {
                return "";
            }
            else
            {
                return LicenseChecker2.FallbackInstance.MachineId;
            }


        }

        void BtnCancelClick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clears the license detail labels
        /// </summary>
        internal void ClearLabels()
        {
            emailValueLabel.Text = "";
            nameValueLabel.Text = "";
            serialLabel.Text = "";
            messageLabel.Text = "";
        }

        /// <summary>
        /// Copies the key text to the clipboard
        /// </summary>
        void BtnMoreInfoLicenseClick(object sender, EventArgs e)
        {
            // Clipboard.SetText throws ArgumentException when the text is null or empty, which is
            // the case when GetProductKey returned an empty string.
            Clipboard.SetText(keyTextBox.Text);

        }
        void loadLicenseFile(object sender, EventArgs e)
        {
            // Wired to supportButton; the work runs on a worker thread so Process.Start does not
            // hold up the UI thread, and that thread swallows every exception itself.
            System.Threading.Thread thread = new Thread(new ThreadStart(loadLicenseFromFiles));
            thread.Start();
        }

        /// <summary>
        /// Opens the link for the current operating system
        /// </summary>
        static void loadLicenseFromFiles()
        {
            try
            {
                // On Windows 10 the target comes from PlatformInfo.GetOsLabel, on any other OS
                // from a fixed string-table entry; the empty catch keeps a failed start from
                // ending the worker thread with an exception.
                if (PlatformInfo.GetOsKind() == OsEdition.Windows10)
                {
                    System.Diagnostics.Process.Start(PlatformInfo.GetOsLabel());
                }
                else
                {
                    System.Diagnostics.Process.Start(Strings.dnq(37116));
                }
            }
            catch
            {
            }
        }
        static void OpenDetalListOfDevices()
        {
            // Unlike loadLicenseFromFiles this always uses the OS label, whatever the OS kind, and
            // runs on the UI thread; failures are ignored.
            try { System.Diagnostics.Process.Start(PlatformInfo.GetOsLabel()); }
            catch
            {

            }
        }
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenDetalListOfDevices();
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Stops the designer from running license checks when the form is shown at design
            // time.
            if (DesignMode)
            {
                return;
            }
            // firstRun false reads the fallback record; true runs the file, license and trial
            // validation.
            if (!firstRun)
            {
                setLicenseDialogText();
            }
            else
            {
                checkLicense();
            }
        }

        void BtnRegistrationClick(object sender, EventArgs e)
        {
            fetchLicense();
        }

        /// <summary>
        /// Runs on the thread started by fetchLicense, which passes the dialog's window handle
        /// boxed as object; OpenFileDialog needs that thread to be STA, and the handle goes to
        /// OwnerWindow so the picker is owned by the dialog.
        /// </summary>
        void LoadRegistrationFileClick(object sender)
        {
            try
            {
                Constants.GetInstallFolder(5);
                OpenFileDialog openFilePath = new OpenFileDialog();
                string desktopPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                openFilePath.InitialDirectory = desktopPath;
                openFilePath.Filter = string.Format(Strings.dnq(37214), "MivaTo");
                IWin32Window parantForm = new OwnerWindow((IntPtr)sender);
                // On cancel licenseKey keeps the empty value set by fetchLicense, which makes
                // fetchLicense return early.
                if (openFilePath.ShowDialog(parantForm) != DialogResult.OK)
                {
                    return;
                }
                licenseKey = openFilePath.FileName;
            }
            catch (Exception ex)
            {
                // Any failure is only logged at Info level, so fetchLicense sees an empty
                // licenseKey and does nothing further.
                Logger.GetInstance().WriteMessage(Strings.dnq(37316) + ex.Message, LogLevel.Info, true);
            }
        }


        private void fetchLicense()
        {
            try
            {
                // Cleared first so a path picked in an earlier run is not processed again after a
                // cancel or a failed picker thread.
                licenseKey = "";
                Thread runLicense = new Thread(new ParameterizedThreadStart(LoadRegistrationFileClick));
                runLicense.SetApartmentState(ApartmentState.STA);
                runLicense.Start(this.Handle);
                // After this short wait, Join blocks the UI thread until the picker closes, so
                // licenseKey is final before it is read below.
                while (!runLicense.IsAlive)
                {
                    System.Threading.Thread.Sleep(100);
                }
                runLicense.Join();
                string appPath = Constants.GetInstallFolder(5);
                if (string.IsNullOrEmpty(licenseKey))
                {
                    return;
                }
                // The extension is upper-cased before the comparison, so for example "key.Lic" and
                // "key.LIC" both yield ".LIC" and take the same branch; any other extension goes
                // to activateLicenseFile.
                if (Path.GetExtension(licenseKey).ToUpper().Equals(Strings.dnq(37416)))
                {
                    fetchLicenseFromLicenseFile(appPath, licenseKey);
                }
                else
                {
                    activateLicenseFile(appPath, licenseKey);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().WriteMessage(Strings.dnq(37316) + ex.Message, LogLevel.Info, true);
            }
        }

        private void checkLicense()
        {
            // filesValid is set through ref by TryValidateFiles; activation details are shown only
            // when the files are valid, and in both branches a failed trial check turns the header
            // red.
            ClearLabels();
            keyTextBox.Text = code;
            bool filesValid = false;
            LicenseChecker.TryValidateFiles(ref filesValid, 5);
            UsageHistory history = LicenseChecker.LoadLicenseData(5, "");
            ProductSettings settings = LicenseChecker.CreateDefaultSettings();
            string message = "";
            int remaining = -1;
            if (filesValid)
            {
                if (!LicenseChecker.ValidateLicense(history, ref message, 5, ref settings, ref remaining))
                {
                    // Resets settings so the trial check starts from defaults rather than from
                    // whatever the failed ValidateLicense wrote back through ref.
                    settings = LicenseChecker.CreateDefaultSettings();
                    if (!LicenseChecker.CheckTrialPeriod(history, settings, ref message, 5, ref remaining, true))
                    {
                        pageView.SetHeaderBackgroundColor(Color.Red);
                    }
                }
                ShowActivationInfo(settings);
            }
            else if (!LicenseChecker.CheckTrialPeriod(history, settings, ref message, 5, ref remaining, true))
            {
                pageView.SetHeaderBackgroundColor(Color.Red);
            }

            // A nonzero Version makes the license data mandatory: missing data shows the install
            // error title, and a failed validation shows its message as the title.
            if (settings.Version != 0)
            {
                if (history == null)
                {
                    pageView.TitleText = Constants.GetInstallErrorText(5) + getTitleSuffix();
                    return;
                }
                if (!LicenseChecker.ValidateLicense(history, ref message, 5, ref settings, ref remaining))
                {
                    pageView.TitleText = message + getTitleSuffix();
                    return;
                }
            }

            // With UseProxy the data is loaded again and the title comes from a fresh trial check,
            // so the default title below is never reached.
            if (settings.UseProxy)
            {
                UsageHistory currentHistory = LicenseChecker.LoadLicenseData(5, "");
                if (currentHistory == null)
                {
                    pageView.TitleText = Constants.GetInstallErrorText(5) + getTitleSuffix();
                    return;
                }
                LicenseChecker.CheckTrialPeriod(currentHistory, settings, ref message, 5, ref remaining, true);
                pageView.TitleText = message + getTitleSuffix();
                return;
            }

            // Only reached when neither branch above returned; for example a red header set by a
            // failed trial check, with Version 0 and UseProxy false, is cleared here.
            pageView.ResetHeaderBackgroundColor();
            pageView.TitleText = LicenseStrings.TextValue44 + getTitleSuffix();
            // Activate and support buttons are hidden when there is no user name or when its
            // lower-cased form contains a fixed string-table entry.
            if (string.IsNullOrEmpty(settings.UserName) || settings.UserName.ToLower().Contains(Strings.dnq(27026)))
            {
                activateButton.Hide();
                supportButton.Hide();
            }
        }

        private void fetchLicenseFromLicenseFile(string appPath, string fileName)
        {
            try
            {
                string message = "";
                // A non-empty message after reading means the fields could not be read, so the
                // file is rejected before parsing.
                Dictionary<string, string> fields = LicenseChecker.ReadLicenseFields(fileName, ref message);
                if (!string.IsNullOrEmpty(message))
                {
                    TwMessageBox.Show(message, "MivaTo", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return;
                }
                ProductSettings settings = LicenseChecker.ParseLicense(fields, ref message);
                // Parsing reports failure through Transport set to Invalid, with the reason left
                // in message.
                if (settings.Transport == ProductSettings.ConnectionKind.Invalid)
                {
                    TwMessageBox.Show(message, "MivaTo", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return;
                }
                ProductSettings.ConnectionKind status = LicenseChecker.EvaluateLicenseStatus(settings, ref message, 5);
                // Only Licensed and TrialActive lead to activation; every other status ends in an
                // error box below.
                if (status == ProductSettings.ConnectionKind.Licensed || status == ProductSettings.ConnectionKind.TrialActive)
                {
                    Process activation = new Process();
                    activation.StartInfo.Arguments = Strings.dnq(37432) + fileName + Strings.dnq(37438);
                    // The install folder and the executable name are joined by plain
                    // concatenation, so the path separator must come from one of the two parts.
                    activation.StartInfo.FileName = appPath + Strings.dnq(37474);
                    activation.Start();
                    // WaitForExit blocks the UI thread until the external activation finishes;
                    // exit code 0 is the only result treated as success.
                    activation.WaitForExit();
                    if (activation.ExitCode == 0)
                    {
                        TwMessageBox.Show(string.Format(LicenseStrings.TextValue68, "MivaTo"), "MivaTo", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                        ClearLabels();
                        LicenseChecker2.ActiveLicense = settings;
                        ShowActivationInfo(settings);
                        LicenseChecker.LicenseValidated = true;
                    }
                    // The dialog closes whether or not the exit code was 0, and a nonzero code
                    // shows no message.
                    this.Close();
                    return;
                }
                if (string.IsNullOrEmpty(message))
                {
                    // Falls back to a text derived from the status when the evaluation left no
                    // message of its own.
                    message = LicenseChecker.DescribeState(status);
                }
                TwMessageBox.Show(message, "MivaTo", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
            catch (Exception ex)
            {
                TwMessageBox.Show(ex.Message, "MivaTo", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// countLabel gets the numeric Version as text, for example "3" for 3; the proxy host and
        /// install path go to the email and name labels.
        /// </summary>
        internal void ShowActivationInfo(ProductSettings settings)
        {
            labelTypeTitle.Visible = true;
            countLabel.Visible = true;
            countLabel.Text = string.Concat(settings.Version);
            emailValueLabel.Text = settings.ProxyHost;
            nameValueLabel.Text = settings.InstallPath;
            serialLabel.Text = settings.UserName;
            messageLabel.Text = "";
            // When UserName is empty the account name moves up into serialLabel and messageLabel
            // is hidden; otherwise the user name is shown with the account name beneath it.
            if (serialLabel.Text.Equals(""))
            {
                serialLabel.Text = settings.AccountName;
                messageLabel.Visible = false;
            }
            else
            {
                serialLabel.Text = settings.UserName;
                messageLabel.Text = settings.AccountName;
                messageLabel.Visible = true;
            }
        }

        /// <summary>
        /// Builds a separator plus one text: an evaluation build picks text 58 or 59 by network
        /// edition, a non-evaluation network edition gets text 60, and any other build returns "".
        /// </summary>
        private string getTitleSuffix()
        {
            string suffix = "";
            if (Constants.IsEvaluationBuild(5))
            {
                if (Constants.IsNetworkEdition(5))
                {
                    suffix = Strings.dnq(37510) + LicenseStrings.TextValue58;
                }
                else
                {
                    suffix = Strings.dnq(37510) + LicenseStrings.TextValue59;
                }
            }
            else if (Constants.IsNetworkEdition(5))
            {
                suffix = Strings.dnq(37510) + LicenseStrings.TextValue60;
            }
            return suffix;
        }

        private void setLicenseDialogText()
        {
            ClearLabels();
            keyTextBox.Text = GetProductKey();
            // In the ready branch FallbackInstance must be non-null, since it is read without a
            // check; the activate button is shown only for an evaluation record.
            if (ScanStatus.IsScanReady())
            {
                setLicenseTextboxValues();
                if (LicenseChecker2.FallbackInstance.IsEvaluation)
                {
                    activateButton.Show();
                }
                return;
            }
            supportButton.Show();
            // The machine id written above is replaced by code when the scan is not ready.
            keyTextBox.Text = code;
            pageView.TitleText = ScanStatus.GetStatusText();
            LicenseRecord license = LicenseChecker2.FallbackInstance;
            // Personal and non-transferable Professional records only turn the header red;
            // transferable Professional records also get their details filled, and other tiers
            // leave the header unchanged.
            if (license.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Personal)
            {
                pageView.SetHeaderBackgroundColor(Color.Red);
                return;
            }
            if (license.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Professional)
            {
                if (!license.IsTransferable)
                {
                    pageView.SetHeaderBackgroundColor(Color.Red);
                    return;
                }
                setLicenseTextboxValues();
            }
        }

        /// <summary>
        /// Reads the fallback record's properties by index, pairing Keys[i] with Values[i], and
        /// matches lower-cased keys against string-table entries; when a key matches more than
        /// once, the last value wins.
        /// </summary>
        private void setLicenseTextboxValues()
        {
            string serial = "";
            string message = "";
            messageLabel.Visible = false;
            pageView.TitleText = ScanStatus.DescribeStatus(LicenseChecker2.FallbackInstance);
            supportButton.Hide();
            for (int i = 0; i < LicenseChecker2.FallbackInstance.Properties.Count; i++)
            {
                string key = LicenseChecker2.FallbackInstance.Properties.Keys[i];
                // Keys containing this string-table entry are skipped before any matching.
                if (key.Contains(Strings.dnq(9118)))
                {
                    continue;
                }
                string value = LicenseChecker2.FallbackInstance.Properties.Values[i];
                if (key.ToLower().Equals(Strings.dnq(37516)))
                {
                    emailValueLabel.Text = value;
                }
                else if (key.ToLower().Equals(Strings.dnq(37534)))
                {
                    nameValueLabel.Text = value;
                }
                else if (key.ToLower().Equals(Strings.dnq(27058)))
                {
                    serial = value;
                }
                // A separate if rather than else-if, so this key is tested independently of the
                // three checks above.
                if (key.ToLower().Equals(Strings.dnq(37548)))
                {
                    message = value;
                }
            }
            // Mirrors ShowActivationInfo: with a serial the message appears beneath it, without
            // one the message takes the serial's place.
            if (!serial.Equals(""))
            {
                serialLabel.Text = serial;
                messageLabel.Text = message;
                messageLabel.Visible = true;
            }
            else
            {
                serialLabel.Text = message;
                messageLabel.Visible = false;
            }
        }

        /// <summary>
        /// Checks the record built from the file in a fixed order: a missing record, one already
        /// valid for use, an activatable tier, then a message for each remaining tier.
        /// </summary>
        private void activateLicenseFile(string appPath, string fileName)
        {
            string message = "";
            LicenseRecord license = LicenseChecker2.CreateLicense(fileName, 5);
            if (license == null)
            {
                message = LicenseStrings.TextValue67;
            }
            else if (license.IsValidForUse())
            {
                message = LicenseStrings.TextValue42;
            }
            else if (license.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Site
                || (license.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Professional && license.IsTransferable))
            {
                // Only Site records and transferable Professional records are activated, using
                // different trailing arguments from the license-file route.
                Process activation = new Process();
                activation.StartInfo.Arguments = Strings.dnq(37432) + fileName + Strings.dnq(37560);
                activation.StartInfo.FileName = appPath + Strings.dnq(37474);
                activation.Start();
                activation.WaitForExit();
                // On success the new record becomes the fallback instance and the file-based state
                // is cleared: LicenseValidated becomes false and ActiveLicense null.
                if (activation.ExitCode == 0)
                {
                    LicenseChecker2.FallbackInstance = license;
                    ClearLabels();
                    setLicenseTextboxValues();
                    message = string.Format(LicenseStrings.TextValue68, "MivaTo");
                    LicenseChecker.LicenseValidated = false;
                    LicenseChecker2.ActiveLicense = null;
                }
            }
            else if (license.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Personal)
            {
                message = Constants.FormatMessage(5, LicenseStrings.TextValue62);
            }
            else if (license.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Enterprise)
            {
                message = LicenseStrings.TextValue63;
            }
            else if (license.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Oem)
            {
                message = LicenseStrings.TextValue64;
            }
            else if (license.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Subscription)
            {
                message = LicenseStrings.TextValue65;
            }
            else
            {
                message = LicenseStrings.TextValue66;
            }
            // Shown for every outcome; after a nonzero exit code message is still "", so the box
            // appears with no text before the dialog closes.
            TwMessageBox.Show(message, "MivaTo", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            this.Close();
        }

        private void aboutButtonClick(object sender, EventArgs e)
        {
            // Opens MainForm modally with code and activationKey and the same numeric argument
            // used throughout this dialog.
            MainForm languageForm = new MainForm(code, activationKey, 5);
            languageForm.ShowDialog();
        }

        private void registerButtonClick(object sender, EventArgs e)
        {
            // When the feature gate is closed a warning is shown and InfoDialog is not opened.
            if (!FeatureGate.IsAvailable())
            {
                TwMessageBox.Show(LicenseStrings.TextValue69, Constants.GetProductName(5), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }
            InfoDialog infoDialog = new InfoDialog(5, Constants.GetProductName(5));
            infoDialog.ShowDialog();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Creates the licence window controls
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistrationDialog));
            BelreTo.Styles.TwDefaultStyle defaultStyle1 = new BelreTo.Styles.TwDefaultStyle();
            this.components = new System.ComponentModel.Container();
            this.buttonLicenseInfo = new BelreTo.Controls.TwButton();
            this.pageView = new BelreTo.Controls.TwPageView();
            this.countLabel = new System.Windows.Forms.Label();
            this.labelTypeTitle = new System.Windows.Forms.Label();
            this.registerButton = new System.Windows.Forms.Button();
            this.aboutButton = new System.Windows.Forms.Button();
            this.messageLabel = new System.Windows.Forms.Label();
            this.buttonLicenseFile = new BelreTo.Controls.TwButton();
            this.keyTextBox = new BelreTo.Controls.TwTextBox();
            this.serialLabel = new System.Windows.Forms.Label();
            this.nameValueLabel = new System.Windows.Forms.Label();
            this.emailValueLabel = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelExpireTitle = new System.Windows.Forms.Label();
            this.labelKeyLicense = new System.Windows.Forms.Label();
            this.labellicenseKey = new System.Windows.Forms.Label();
            this.activateButton = new BelreTo.Controls.TwButton();
            this.labelLicenseType = new System.Windows.Forms.Label();
            this.linkLabelWebsiteLicense = new System.Windows.Forms.LinkLabel();
            this.supportButton = new BelreTo.Controls.TwButton();
            this.twLanguageComponent1 = new BelreTo.Controls.TwLanguageComponent(this.components);
            this.labelDescriptionTitle = new System.Windows.Forms.Label();
            this.labelEmailTitle = new System.Windows.Forms.Label();
            this.ContainterForm.SuspendLayout();
            this.pageView.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContainterForm
            // 
            this.ContainterForm.Controls.Add(this.supportButton);
            this.ContainterForm.Controls.Add(this.linkLabelWebsiteLicense);
            this.ContainterForm.Controls.Add(this.pageView);
            this.ContainterForm.Controls.Add(this.buttonLicenseInfo);
            this.ContainterForm.Size = new System.Drawing.Size(486, 395);
            // 
            // buttonLicenseInfo
            // 
            this.buttonLicenseInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(120)))), ((int)(((byte)(215)))));
            this.buttonLicenseInfo.ConfirmButtonStyle = true;
            this.buttonLicenseInfo.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(120)))), ((int)(((byte)(215)))));
            this.buttonLicenseInfo.FlatAppearance.BorderSize = 0;
            this.buttonLicenseInfo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(120)))), ((int)(((byte)(215)))));
            this.buttonLicenseInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonLicenseInfo.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.buttonLicenseInfo.ForeColor = System.Drawing.Color.White;
            this.buttonLicenseInfo.Location = new System.Drawing.Point(340, 346);
            this.buttonLicenseInfo.Name = "buttonLicenseInfo";
            this.buttonLicenseInfo.Size = new System.Drawing.Size(125, 32);
            this.buttonLicenseInfo.TabIndex = 30;
            this.buttonLicenseInfo.Text = "Close";
            this.buttonLicenseInfo.UseVisualStyleBackColor = false;
            this.buttonLicenseInfo.Click += new System.EventHandler(this.BtnCancelClick);
            // 
            // pageView
            // 
            this.pageView.BackColor = System.Drawing.Color.White;
            this.pageView.Controls.Add(this.countLabel);
            this.pageView.Controls.Add(this.labelTypeTitle);
            this.pageView.Controls.Add(this.registerButton);
            this.pageView.Controls.Add(this.aboutButton);
            this.pageView.Controls.Add(this.messageLabel);
            this.pageView.Controls.Add(this.buttonLicenseFile);
            this.pageView.Controls.Add(this.keyTextBox);
            this.pageView.Controls.Add(this.serialLabel);
            this.pageView.Controls.Add(this.nameValueLabel);
            this.pageView.Controls.Add(this.emailValueLabel);
            this.pageView.Controls.Add(this.labelVersion);
            this.pageView.Controls.Add(this.labelExpireTitle);
            this.pageView.Controls.Add(this.labelKeyLicense);
            this.pageView.Controls.Add(this.labellicenseKey);
            this.pageView.Controls.Add(this.activateButton);
            this.pageView.Controls.Add(this.labelLicenseType);
            this.pageView.CustomButtonText = "";
            this.pageView.CustomButtonVisible = true;
            this.pageView.Dock = System.Windows.Forms.DockStyle.Top;
            this.pageView.FooterVisible = false;
            this.pageView.LoadingText = "";
            this.pageView.Location = new System.Drawing.Point(0, 0);
            this.pageView.Margin = new System.Windows.Forms.Padding(0);
            this.pageView.Name = "twPageViewlicense";
            this.pageView.ShowLoadingBar = false;
            this.pageView.Size = new System.Drawing.Size(486, 333);
            this.pageView.SubHeaderVisible = false;
            this.pageView.TabIndex = 31;
            this.pageView.TitleText = "License Activation";
            // 
            // countLabel
            // 
            this.countLabel.AutoSize = true;
            this.countLabel.Location = new System.Drawing.Point(146, 230);
            this.countLabel.Name = Strings.dnq(37664);
            this.countLabel.Size = new System.Drawing.Size(13, 13);
            this.countLabel.TabIndex = 23;
            this.countLabel.Tag = "ForceTranslate";
            this.countLabel.Text = Strings.dnq(12606);
            this.countLabel.Visible = false;
            // 
            // labelTypeTitle
            // 
            this.labelTypeTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelTypeTitle.Location = new System.Drawing.Point(25, 229);
            this.labelTypeTitle.Name = "labelTypeTitle";
            this.labelTypeTitle.Size = new System.Drawing.Size(115, 15);
            this.labelTypeTitle.TabIndex = 22;
            this.labelTypeTitle.Text = "Type";
            this.labelTypeTitle.Visible = false;
            // 
            // registerButton
            // 
            this.registerButton.FlatAppearance.BorderSize = 0;
            this.registerButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.registerButton.Location = new System.Drawing.Point(457, 74);
            this.registerButton.Name = "buttonIconSmal";
            this.registerButton.Size = new System.Drawing.Size(8, 8);
            this.registerButton.TabIndex = 21;
            this.registerButton.UseVisualStyleBackColor = true;
            this.registerButton.Click += new System.EventHandler(this.registerButtonClick);
            // 
            // aboutButton
            // 
            this.aboutButton.FlatAppearance.BorderSize = 0;
            this.aboutButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.aboutButton.Location = new System.Drawing.Point(28, 74);
            this.aboutButton.Name = "buttonXLarge";
            this.aboutButton.Size = new System.Drawing.Size(8, 8);
            this.aboutButton.TabIndex = 20;
            this.aboutButton.UseVisualStyleBackColor = true;
            this.aboutButton.Click += new System.EventHandler(this.aboutButtonClick);
            // 
            // messageLabel
            // 
            this.messageLabel.AutoSize = true;
            this.messageLabel.Location = new System.Drawing.Point(146, 307);
            this.messageLabel.Name = Strings.dnq(37862);
            this.messageLabel.Size = new System.Drawing.Size(71, 13);
            this.messageLabel.TabIndex = 19;
            this.messageLabel.Tag = "ForceTranslate";
            this.messageLabel.Text = Strings.dnq(37902);
            this.messageLabel.Visible = false;
            // 
            // buttonLicenseFile
            // 
            this.buttonLicenseFile.BackColor = System.Drawing.Color.Silver;
            this.buttonLicenseFile.ConfirmButtonStyle = false;
            this.buttonLicenseFile.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.buttonLicenseFile.FlatAppearance.BorderSize = 0;
            this.buttonLicenseFile.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.buttonLicenseFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonLicenseFile.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.buttonLicenseFile.ForeColor = System.Drawing.Color.Black;
            this.buttonLicenseFile.Image = ((System.Drawing.Image)(resources.GetObject("buttonLicenseFile.Image")));
            this.buttonLicenseFile.Location = new System.Drawing.Point(429, 109);
            this.buttonLicenseFile.Name = "buttonLicenseFile";
            this.buttonLicenseFile.Size = new System.Drawing.Size(36, 32);
            this.buttonLicenseFile.TabIndex = 18;
            this.buttonLicenseFile.Tag = "ForceTranslate";
            this.buttonLicenseFile.UseVisualStyleBackColor = false;
            this.buttonLicenseFile.Click += new System.EventHandler(this.BtnMoreInfoLicenseClick);
            // 
            // keyTextBox
            // 
            this.keyTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(213)))), ((int)(((byte)(213)))));
            this.keyTextBox.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.keyTextBox.Location = new System.Drawing.Point(26, 109);
            this.keyTextBox.Name = "textBoxkey";
            this.keyTextBox.ReadOnly = true;
            this.keyTextBox.Size = new System.Drawing.Size(397, 32);
            this.keyTextBox.Style = defaultStyle1;
            this.keyTextBox.TabIndex = 16;
            this.keyTextBox.Tag = "ForceTranslate";
            this.keyTextBox.Text = Strings.dnq(38038);
            // 
            // serialLabel
            // 
            this.serialLabel.AutoSize = true;
            this.serialLabel.Location = new System.Drawing.Point(146, 287);
            this.serialLabel.Name = Strings.dnq(38074);
            this.serialLabel.Size = new System.Drawing.Size(33, 13);
            this.serialLabel.TabIndex = 14;
            this.serialLabel.Tag = "ForceTranslate";
            this.serialLabel.Text = Strings.dnq(17590);
            // 
            // nameValueLabel
            // 
            this.nameValueLabel.AutoSize = true;
            this.nameValueLabel.Location = new System.Drawing.Point(146, 267);
            this.nameValueLabel.Name = Strings.dnq(38116);
            this.nameValueLabel.Size = new System.Drawing.Size(32, 13);
            this.nameValueLabel.TabIndex = 13;
            this.nameValueLabel.Tag = "ForceTranslate";
            this.nameValueLabel.Text = Strings.dnq(9162);
            // 
            // emailValueLabel
            // 
            this.emailValueLabel.AutoSize = true;
            this.emailValueLabel.Location = new System.Drawing.Point(146, 249);
            this.emailValueLabel.Name = Strings.dnq(38144);
            this.emailValueLabel.Size = new System.Drawing.Size(51, 13);
            this.emailValueLabel.TabIndex = 12;
            this.emailValueLabel.Tag = "ForceTranslate";
            this.emailValueLabel.Text = Strings.dnq(38178);
            // 
            // labelVersion
            // 
            this.labelVersion.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelVersion.Location = new System.Drawing.Point(25, 286);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(115, 15);
            this.labelVersion.TabIndex = 11;
            this.labelVersion.Text = "Version";
            // 
            // labelExpireTitle
            // 
            this.labelExpireTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelExpireTitle.Location = new System.Drawing.Point(25, 267);
            this.labelExpireTitle.Name = "labelExpireTitle";
            this.labelExpireTitle.Size = new System.Drawing.Size(115, 15);
            this.labelExpireTitle.TabIndex = 10;
            this.labelExpireTitle.Text = "Subscription Expires";
            // 
            // labelKeyLicense
            // 
            this.labelKeyLicense.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelKeyLicense.Location = new System.Drawing.Point(25, 248);
            this.labelKeyLicense.Name = "labelKeyLicense";
            this.labelKeyLicense.Size = new System.Drawing.Size(115, 15);
            this.labelKeyLicense.TabIndex = 9;
            this.labelKeyLicense.Text = "License";
            // 
            // labellicenseKey
            // 
            this.labellicenseKey.AutoSize = true;
            this.labellicenseKey.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labellicenseKey.Location = new System.Drawing.Point(25, 204);
            this.labellicenseKey.Name = "labellicenseKey";
            this.labellicenseKey.Size = new System.Drawing.Size(117, 15);
            this.labellicenseKey.TabIndex = 8;
            this.labellicenseKey.Text = "Activation License";
            // 
            // activateButton
            // 
            this.activateButton.BackColor = System.Drawing.Color.Silver;
            this.activateButton.ConfirmButtonStyle = false;
            this.activateButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.activateButton.FlatAppearance.BorderSize = 0;
            this.activateButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.activateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.activateButton.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.activateButton.ForeColor = System.Drawing.Color.Black;
            this.activateButton.Location = new System.Drawing.Point(26, 148);
            this.activateButton.Name = "btnLicenseConfirm";
            this.activateButton.Size = new System.Drawing.Size(191, 32);
            this.activateButton.TabIndex = 7;
            this.activateButton.Text = "Update License From File";
            this.activateButton.UseVisualStyleBackColor = false;
            this.activateButton.Click += new System.EventHandler(this.BtnRegistrationClick);
            // 
            // labelLicenseType
            // 
            this.labelLicenseType.AutoSize = true;
            this.labelLicenseType.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelLicenseType.Location = new System.Drawing.Point(25, 90);
            this.labelLicenseType.Name = "labelLicenseType";
            this.labelLicenseType.Size = new System.Drawing.Size(78, 15);
            this.labelLicenseType.TabIndex = 5;
            this.labelLicenseType.Text = "Product Name";
            // 
            // linkLabelWebsiteLicense
            // 
            this.linkLabelWebsiteLicense.AutoSize = true;
            this.linkLabelWebsiteLicense.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.linkLabelWebsiteLicense.LinkColor = System.Drawing.Color.Black;
            this.linkLabelWebsiteLicense.Location = new System.Drawing.Point(24, 363);
            this.linkLabelWebsiteLicense.Name = "linkLabelWebsiteLicense";
            this.linkLabelWebsiteLicense.Size = new System.Drawing.Size(148, 15);
            this.linkLabelWebsiteLicense.TabIndex = 2;
            this.linkLabelWebsiteLicense.TabStop = true;
            this.linkLabelWebsiteLicense.Tag = "ForceTranslate";
            this.linkLabelWebsiteLicense.Text = "www.mellanex.com";
            this.linkLabelWebsiteLicense.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // supportButton
            // 
            this.supportButton.BackColor = System.Drawing.Color.Silver;
            this.supportButton.ConfirmButtonStyle = false;
            this.supportButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.supportButton.FlatAppearance.BorderSize = 0;
            this.supportButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.supportButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.supportButton.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.supportButton.ForeColor = System.Drawing.Color.Black;
            this.supportButton.Location = new System.Drawing.Point(210, 346);
            this.supportButton.Name = "buttonRegKeyIcon";
            this.supportButton.Size = new System.Drawing.Size(125, 32);
            this.supportButton.TabIndex = 32;
            this.supportButton.Text = "Activate";
            this.supportButton.UseVisualStyleBackColor = false;
            this.supportButton.Click += new System.EventHandler(this.loadLicenseFile);
            // 
            // twLanguageComponent1
            // 
            this.twLanguageComponent1.RegistryId = (TwLanguage.RegistryLanguageProductId)6;
            this.twLanguageComponent1.TranslationStringsTypes = new string[] {
        "",
        ""};
            // 
            // labelDescriptionTitle
            // 
            this.labelDescriptionTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelDescriptionTitle.Location = new System.Drawing.Point(122, 379);
            this.labelDescriptionTitle.Name = "labelDescriptionTitle";
            this.labelDescriptionTitle.Size = new System.Drawing.Size(57, 15);
            this.labelDescriptionTitle.TabIndex = 34;
            this.labelDescriptionTitle.Tag = "ForceTranslate";
            this.labelDescriptionTitle.Text = "Description";
            this.labelDescriptionTitle.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelEmailTitle
            // 
            this.labelEmailTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelEmailTitle.Location = new System.Drawing.Point(26, 379);
            this.labelEmailTitle.Name = "labelEmailTitle";
            this.labelEmailTitle.Size = new System.Drawing.Size(96, 15);
            this.labelEmailTitle.TabIndex = 33;
            this.labelEmailTitle.Text = "EMAIL ";
            // 
            // RegistrationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 429);
            this.Controls.Add(this.labelDescriptionTitle);
            this.Controls.Add(this.labelEmailTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.LanguageComponent = this.twLanguageComponent1;
            this.Name = "RegistrationDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "MivaTo";
            this.Controls.SetChildIndex(this.ContainterForm, 0);
            this.Controls.SetChildIndex(this.labelEmailTitle, 0);
            this.Controls.SetChildIndex(this.labelDescriptionTitle, 0);
            this.ContainterForm.ResumeLayout(false);
            this.ContainterForm.PerformLayout();
            this.pageView.ResumeLayout(false);
            this.pageView.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the components container, which owns twLanguageComponent1 because it was
        /// created with that container, before the base form releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private partial class OwnerWindow : IWin32Window
        {
            /// <summary>
            /// Returned unchanged by Handle, which is how ShowDialog learns the owning window.
            /// </summary>
            private IntPtr handle;

            public IntPtr Handle
            {
                get
                {
                    return handle;
                }
            }
        }
    }
}
