/*
 * A Windows Forms dialog that shows the product's license state and seat counts, and lets the user
 * load a license file, open the purchase or home page, enter a customer ID or re-check activation.
 * On load, and again from the activate button, evalLicense picks one of two display paths:
 * UpdateStatusDisplay reads the ActiveLicense settings, while UpdateLicenseDisplay reads the
 * FallbackInstance record. Both paths share ShowLicenseState, CheckSeats and SetCounts to fill the
 * status label and counters. Choosing a license runs a file picker on a separate STA thread, which
 * writes the static licenseFilePath. The UI thread reads that field after Join and passes it to
 * ImportLicense or InstallLicense, which launch an external installer and then close the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Diagnostics2;
using Licensing;
using Localization;
using StringTable = Localization.StringTable;


namespace LicenseManagement
{
	/// <summary>
	/// Summary description for RegisterDialog.
	/// </summary>
	public partial class RegisterDialog : System.Windows.Forms.Form
	{
		#region Variables

		private System.ComponentModel.Container components;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.ListView licenseInfoListView;
		private System.Windows.Forms.Label managerLabel;
		private System.Windows.Forms.Button buttonSelectLicense;
		private System.Windows.Forms.Label labelActLicense;
		private System.Windows.Forms.TextBox licenseTextBox;
		private System.Windows.Forms.Panel panelAppCompany;
		private System.Windows.Forms.Panel panelAppCompanyIcon;
		private System.Windows.Forms.Button buttonBuy;
		private System.Windows.Forms.ColumnHeader infoNameCol;
		private System.Windows.Forms.ColumnHeader infoValCol;
		private System.Windows.Forms.Button buttonSelectCustomerID;
		private System.Windows.Forms.Label labelLicenseCount;
		private System.Windows.Forms.TextBox serialNumberTextBox;
		private System.Windows.Forms.Button buttonActivate;
		private System.Windows.Forms.LinkLabel byLabel;
		/// <summary>
		/// Chooses the display path: true runs UpdateStatusDisplay and false runs
		/// UpdateLicenseDisplay, both at load and on Activate.
		/// </summary>
		private bool evalLicense = false;
		/// <summary>
		/// Refreshed from FallbackInstance on every display update and empty when there is no
		/// fallback record; the refresh button passes it to MainForm.
		/// </summary>
		private string machineId;
		private System.Windows.Forms.TextBox usedCountTextBox;
		private System.Windows.Forms.Label labelUsedCount;
		private System.Windows.Forms.Label labelLicenseDays;
		private System.Windows.Forms.Label labelLicenseRemaining;
		private System.Windows.Forms.Button buttonRefresh;
		/// <summary>
		/// Key built from the machine SID, product id and version, or for network editions in
		/// UpdateLicenseDisplay the machine id itself; the refresh button passes it to MainForm.
		/// </summary>
		private string license;

		/// <summary>
		/// Product identifier passed to every Constants and LicenseChecker call; it selects the
		/// edition checks (evaluation, network) and the message texts.
		/// </summary>
		private int m_nameID;

		/// <summary>
		/// Handed to UpdateSession or RefreshSession in ShowLicenseState.
		/// </summary>
		private ILicenseStore licenseStore;

		/// <summary>
		/// Static so the picker thread can write it and the UI thread can read it after Join; it is
		/// reset to empty before each pick, so empty afterwards means the user cancelled.
		/// </summary>
		private static string licenseFilePath = "";
		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Recomputed from m_nameID on every access.
		/// </summary>
		string ProductNameStr { get { return Constants.GetProductName(m_nameID); } }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on the disposing path; base cleanup runs in both
			// cases.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegisterDialog));
			this.panel = new System.Windows.Forms.Panel();
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelStatus = new System.Windows.Forms.Label();
			this.buttonClose = new System.Windows.Forms.Button();
			this.licenseInfoListView = new System.Windows.Forms.ListView();
			this.infoNameCol = new System.Windows.Forms.ColumnHeader();
			this.infoValCol = new System.Windows.Forms.ColumnHeader();
			this.managerLabel = new System.Windows.Forms.Label();
			this.buttonSelectLicense = new System.Windows.Forms.Button();
			this.labelActLicense = new System.Windows.Forms.Label();
			this.licenseTextBox = new System.Windows.Forms.TextBox();
			this.panelAppCompany = new System.Windows.Forms.Panel();
			this.panelAppCompanyIcon = new System.Windows.Forms.Panel();
			this.buttonBuy = new System.Windows.Forms.Button();
			this.byLabel = new System.Windows.Forms.LinkLabel();
			this.buttonSelectCustomerID = new System.Windows.Forms.Button();
			this.labelLicenseCount = new System.Windows.Forms.Label();
			this.serialNumberTextBox = new System.Windows.Forms.TextBox();
			this.buttonActivate = new System.Windows.Forms.Button();
			this.usedCountTextBox = new System.Windows.Forms.TextBox();
			this.labelUsedCount = new System.Windows.Forms.Label();
			this.labelLicenseDays = new System.Windows.Forms.Label();
			this.labelLicenseRemaining = new System.Windows.Forms.Label();
			this.buttonRefresh = new System.Windows.Forms.Button();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.panel.Controls.Add(this.labelTitle);
			this.panel.Location = new System.Drawing.Point(105, 8);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(232, 32);
			this.panel.TabIndex = 1;
			// 
			// labelTitle
			// 
			this.labelTitle.BackColor = System.Drawing.Color.Silver;
			this.labelTitle.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelTitle.Location = new System.Drawing.Point(8, 8);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(216, 16);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelStatus
			// 
			this.labelStatus.BackColor = System.Drawing.Color.White;
			this.labelStatus.Font = new System.Drawing.Font("Arial Narrow", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.labelStatus.Location = new System.Drawing.Point(12, 53);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(412, 90);
			this.labelStatus.TabIndex = 1;
			// 
			// buttonClose
			// 
			this.buttonClose.BackColor = System.Drawing.SystemColors.Control;
			this.buttonClose.Location = new System.Drawing.Point(342, 359);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(80, 23);
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = false;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// licenseInfoListView
			// 
			this.licenseInfoListView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.licenseInfoListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.licenseInfoListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								  this.infoNameCol,
																								  this.infoValCol});
			this.licenseInfoListView.Location = new System.Drawing.Point(85, 235);
			this.licenseInfoListView.Name = "licenseInfoListView";
			this.licenseInfoListView.Size = new System.Drawing.Size(339, 71);
			this.licenseInfoListView.TabIndex = 21;
			this.licenseInfoListView.UseCompatibleStateImageBehavior = false;
			this.licenseInfoListView.View = System.Windows.Forms.View.Details;
			// 
			// infoNameCol
			// 
			this.infoNameCol.Text = "";
			this.infoNameCol.Width = 102;
			// 
			// infoValCol
			// 
			this.infoValCol.Text = "";
			this.infoValCol.Width = 91;
			// 
			// managerLabel
			// 
			this.managerLabel.AutoSize = true;
			this.managerLabel.Location = new System.Drawing.Point(-1, 244);
			this.managerLabel.Name = "managerLabel";
			this.managerLabel.Size = new System.Drawing.Size(65, 13);
			this.managerLabel.TabIndex = 20;
			this.managerLabel.Text = "License Info:";
			// 
			// buttonSelectLicense
			// 
			this.buttonSelectLicense.Location = new System.Drawing.Point(85, 207);
			this.buttonSelectLicense.Name = StringTable.GetString(38304);
			this.buttonSelectLicense.Size = new System.Drawing.Size(112, 23);
			this.buttonSelectLicense.TabIndex = 19;
			this.buttonSelectLicense.Text = StringTable.GetString(38336);
			this.buttonSelectLicense.UseVisualStyleBackColor = true;
			this.buttonSelectLicense.Click += new System.EventHandler(this.buttonSelectLicense_Click);
			// 
			// labelActLicense
			// 
			this.labelActLicense.AutoSize = true;
			this.labelActLicense.Location = new System.Drawing.Point(-1, 185);
			this.labelActLicense.Name = "labelActLicense";
			this.labelActLicense.Size = new System.Drawing.Size(70, 13);
			this.labelActLicense.TabIndex = 18;
			this.labelActLicense.Text = "License Code:";
			// 
			// licenseTextBox
			// 
			this.licenseTextBox.Location = new System.Drawing.Point(85, 182);
			this.licenseTextBox.Name = "licenseTextBox";
			this.licenseTextBox.ReadOnly = true;
			this.licenseTextBox.Size = new System.Drawing.Size(339, 20);
			this.licenseTextBox.TabIndex = 17;
			// 
			// panelAppCompany
			// 
			this.panelAppCompany.Location = new System.Drawing.Point(12, 160);
			this.panelAppCompany.Name = "panelAppCompany";
			this.panelAppCompany.Size = new System.Drawing.Size(10, 10);
			this.panelAppCompany.TabIndex = 3;
			// 
			// panelAppCompanyIcon
			// 
			this.panelAppCompanyIcon.Location = new System.Drawing.Point(364, 160);
			this.panelAppCompanyIcon.Name = "panelAppCompanyIcon";
			this.panelAppCompanyIcon.Size = new System.Drawing.Size(10, 10);
			this.panelAppCompanyIcon.TabIndex = 4;
			// 
			// buttonBuy
			// 
			this.buttonBuy.Location = new System.Drawing.Point(257, 359);
			this.buttonBuy.Name = StringTable.GetString(51420);
			this.buttonBuy.Size = new System.Drawing.Size(80, 23);
			this.buttonBuy.TabIndex = 25;
			this.buttonBuy.Text = StringTable.GetString(48808);
			this.buttonBuy.UseVisualStyleBackColor = true;
			this.buttonBuy.Click += new System.EventHandler(this.buttonBuy_Click);
			// 
			// byLabel
			// 
			this.byLabel.AutoSize = true;
			this.byLabel.Location = new System.Drawing.Point(3, 365);
			this.byLabel.Name = "byLabel";
			this.byLabel.Size = new System.Drawing.Size(128, 13);
			this.byLabel.TabIndex = 26;
			this.byLabel.TabStop = true;
			this.byLabel.Text = "About Example Software";
			this.byLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.byLabel_LinkClicked);
			// 
			// buttonSelectCustomerID
			// 
			this.buttonSelectCustomerID.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSelectCustomerID.ForeColor = System.Drawing.SystemColors.Control;
			this.buttonSelectCustomerID.Location = new System.Drawing.Point(412, 146);
			this.buttonSelectCustomerID.Name = "buttonSelectCustomerID";
			this.buttonSelectCustomerID.Size = new System.Drawing.Size(10, 11);
			this.buttonSelectCustomerID.TabIndex = 27;
			this.buttonSelectCustomerID.UseVisualStyleBackColor = true;
			this.buttonSelectCustomerID.Click += new System.EventHandler(this.buttonSelectCustomerID_Click);
			// 
			// labelLicenseCount
			// 
			this.labelLicenseCount.AutoSize = true;
			this.labelLicenseCount.Location = new System.Drawing.Point(-1, 317);
			this.labelLicenseCount.Name = StringTable.GetString(15208);
			this.labelLicenseCount.Size = new System.Drawing.Size(125, 13);
			this.labelLicenseCount.TabIndex = 28;
			this.labelLicenseCount.Text = StringTable.GetString(51548);
			// 
			// serialNumberTextBox
			// 
			this.serialNumberTextBox.Location = new System.Drawing.Point(149, 311);
			this.serialNumberTextBox.Name = "serialNumberTextBox";
			this.serialNumberTextBox.ReadOnly = true;
			this.serialNumberTextBox.Size = new System.Drawing.Size(103, 20);
			this.serialNumberTextBox.TabIndex = 29;
			// 
			// buttonActivate
			// 
			this.buttonActivate.Location = new System.Drawing.Point(312, 208);
			this.buttonActivate.Name = StringTable.GetString(51622);
			this.buttonActivate.Size = new System.Drawing.Size(112, 23);
			this.buttonActivate.TabIndex = 30;
			this.buttonActivate.Text = StringTable.GetString(48308);
			this.buttonActivate.UseVisualStyleBackColor = true;
			this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
			// 
			// usedCountTextBox
			// 
			this.usedCountTextBox.ForeColor = System.Drawing.Color.Black;
			this.usedCountTextBox.Location = new System.Drawing.Point(149, 337);
			this.usedCountTextBox.Name = StringTable.GetString(51656);
			this.usedCountTextBox.ReadOnly = true;
			this.usedCountTextBox.Size = new System.Drawing.Size(103, 20);
			this.usedCountTextBox.TabIndex = 37;
			// 
			// labelUsedCount
			// 
			this.labelUsedCount.AutoSize = true;
			this.labelUsedCount.Location = new System.Drawing.Point(-1, 337);
			this.labelUsedCount.Name = StringTable.GetString(20372);
			this.labelUsedCount.Size = new System.Drawing.Size(140, 13);
			this.labelUsedCount.TabIndex = 36;
			this.labelUsedCount.Text = StringTable.GetString(51696);
			// 
			// labelLicenseDays
			// 
			this.labelLicenseDays.AutoSize = true;
			this.labelLicenseDays.Location = new System.Drawing.Point(380, 315);
			this.labelLicenseDays.Name = "labelLicenseDays";
			this.labelLicenseDays.Size = new System.Drawing.Size(40, 13);
			this.labelLicenseDays.TabIndex = 39;
			this.labelLicenseDays.Text = "days.";
			// 
			// labelLicenseRemaining
			// 
			this.labelLicenseRemaining.AutoSize = true;
			this.labelLicenseRemaining.Location = new System.Drawing.Point(329, 315);
			this.labelLicenseRemaining.Name = "labelLicenseRemaining";
			this.labelLicenseRemaining.Size = new System.Drawing.Size(45, 13);
			this.labelLicenseRemaining.TabIndex = 38;
			this.labelLicenseRemaining.Text = "              ";
			// 
			// buttonRefresh
			// 
			this.buttonRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRefresh.ForeColor = System.Drawing.SystemColors.Control;
			this.buttonRefresh.Location = new System.Drawing.Point(12, 146);
			this.buttonRefresh.Name = "buttonRefresh";
			this.buttonRefresh.Size = new System.Drawing.Size(10, 10);
			this.buttonRefresh.TabIndex = 40;
			this.buttonRefresh.TabStop = false;
			this.buttonRefresh.UseVisualStyleBackColor = true;
			this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
			// 
			// RegisterDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(434, 388);
			this.Controls.Add(this.buttonRefresh);
			this.Controls.Add(this.labelLicenseDays);
			this.Controls.Add(this.labelLicenseRemaining);
			this.Controls.Add(this.usedCountTextBox);
			this.Controls.Add(this.labelUsedCount);
			this.Controls.Add(this.buttonActivate);
			this.Controls.Add(this.serialNumberTextBox);
			this.Controls.Add(this.labelLicenseCount);
			this.Controls.Add(this.buttonSelectCustomerID);
			this.Controls.Add(this.byLabel);
			this.Controls.Add(this.buttonBuy);
			this.Controls.Add(this.licenseInfoListView);
			this.Controls.Add(this.managerLabel);
			this.Controls.Add(this.buttonSelectLicense);
			this.Controls.Add(this.labelActLicense);
			this.Controls.Add(this.licenseTextBox);
			this.Controls.Add(this.panelAppCompanyIcon);
			this.Controls.Add(this.panelAppCompany);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.labelStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "RegisterDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = StringTable.GetString(51862);
			this.TopMost = true;
			this.Load += new System.EventHandler(this.RegisterDialog_Load);
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Appends one row per non-prefixed property of the fallback record and skips keys that
		/// start with the string-table prefix. It does not clear the list first, so callers clear
		/// it before calling.
		/// </summary>
		void PopulateLicenseInfoListView()
		{
			Dictionary<string, string> dic = LicenseChecker2.FallbackInstance.GetNonPrefixedProperties();
			foreach (string str in dic.Keys)
				if (!str.StartsWith(StringTable.GetString(47714)))
					this.licenseInfoListView.Items.Add(new ListViewItem(new string[] {str, dic[str]}));
		}

		/// <summary>
		/// Picks one of four cases. Evaluation plus network gives one suffix, evaluation alone
		/// another, network alone a third, and neither gives an empty string, so the status text is
		/// left as is.
		/// </summary>
		private string GetStatusSuffix()
		{
			string suffix = "";
			if (Constants.IsEvaluationBuild(m_nameID))
			{
				if (Constants.IsNetworkEdition(m_nameID))
					suffix = StringTable.GetString(51904);
				else
					suffix = StringTable.GetString(51990);
			}
			else if (Constants.IsNetworkEdition(m_nameID))
			{
				suffix = StringTable.GetString(52058);
			}
			return suffix;
		}

		/// <summary>
		/// Appends rows from ActiveLicense: version, proxy host and install path always; the log
		/// flag only when it is true; the status code only when it is nonzero. Like
		/// PopulateLicenseInfoListView, it does not clear the list.
		/// </summary>
		void RecompileDateString()
		{
			this.licenseInfoListView.Items.Add(new ListViewItem(new string[] {Constants.VersionCaption, LicenseChecker2.ActiveLicense.Version.ToString()}));
			this.licenseInfoListView.Items.Add(new ListViewItem(new string[] {Constants.ProxyHostCaption, LicenseChecker2.ActiveLicense.ProxyHost}));
			this.licenseInfoListView.Items.Add(new ListViewItem(new string[] {Constants.InstallPathCaption, LicenseChecker2.ActiveLicense.InstallPath}));
			if (LicenseChecker2.ActiveLicense.LogEnabled)
				this.licenseInfoListView.Items.Add(new ListViewItem(new string[] {Constants.LogEnabledCaption, LicenseChecker2.ActiveLicense.LogEnabled.ToString()}));
			if (LicenseChecker2.ActiveLicense.StatusCode != 0)
				this.licenseInfoListView.Items.Add(new ListViewItem(new string[] {Constants.StatusCodeCaption, LicenseChecker2.ActiveLicense.StatusCode.ToString()}));
		}

		/// <summary>
		/// A licensed value of 9999 means unlimited and is shown like 0, as placeholder text. The
		/// used count turns red when it exceeds a limited count. For example, licensed 5 and used 7
		/// shows "5" and a red "7"; 9999 and 50 shows the placeholder and a black "50"; 0 and 3
		/// shows the placeholder and a red "3".
		/// </summary>
		private void SetCounts(int licensed, int used)
		{
			bool unlimited = licensed == 9999;
			if (unlimited)
				licensed = 0;
			if (licensed > 0)
				serialNumberTextBox.Text = licensed.ToString();
			else
				serialNumberTextBox.Text = StringTable.GetString(47750);
			if (!unlimited && licensed < used)
				usedCountTextBox.ForeColor = Color.Red;
			else
				usedCountTextBox.ForeColor = Color.Black;
			usedCountTextBox.Text = used.ToString();
		}

		/// <summary>
		/// Returns true when the seat check passes, or when there is no licensed count (licensed
		/// &lt;= 0), in which case the service check is skipped and used stays 0. On failure it
		/// writes a red message and the counts, sets canContinue, and returns false. A non-Valid
		/// tier whose status text comes back empty still counts as passing.
		/// </summary>
		private bool CheckSeats(ref bool canContinue)
		{
			int licensed = LicenseChecker2.GetLicenseCode();
			int used = 0;
			if (licensed > 0)
			{
				// The current process's session id is the key passed to the service record check.
				int sessionId = Process.GetCurrentProcess().SessionId;
				ServiceBinding binding = LicenseChecker.CheckServiceRecord(sessionId.ToString(), licensed, m_nameID);
				string message = "";
				if (binding.Tier != LicenseChecker.ValidationStatus.Valid)
					message = LicenseChecker.GetStatusText(binding, licensed, m_nameID);
				if (!string.IsNullOrEmpty(message))
				{
					labelStatus.ForeColor = Color.Red;
					labelStatus.Text = message + GetStatusSuffix();
					used = binding.LinkCode;
					SetCounts(licensed, used);
					// canContinue ends up true for every failing tier except NotRegistered.
					canContinue = binding.Tier != LicenseChecker.ValidationStatus.NotRegistered;
					return false;
				}
				used = binding.LinkCode;
			}
			SetCounts(licensed, used);
			return true;
		}

		/// <summary>
		/// Does nothing on evaluation builds. Otherwise it shows the activate button, refreshes the
		/// session (an update for standalone editions, a refresh for network editions) with the
		/// online flag forwarded, and sets the label text by status. Statuses that match no case
		/// change only the label colour to red.
		/// </summary>
		private void ShowLicenseState(bool online)
		{
			if (Constants.IsEvaluationBuild(m_nameID))
				return;

			this.buttonActivate.Visible = true;
			if (!Constants.IsNetworkEdition(m_nameID))
				LicenseChecker2.UpdateSession(true, online, m_nameID, licenseStore);
			else
				LicenseChecker2.RefreshSession(true, online, licenseStore);

			this.labelStatus.ForeColor = Color.Red;
			switch (LicenseChecker2.Status)
			{
				// Offline shows a warning but keeps the label text, and callers then continue to
				// the seat check.
				case LicenseFlags.Offline:
					MessageService.Show(Constants.GetErrorMessage(LicenseChecker.GetErrorLogText(m_nameID), m_nameID), Constants.GetWarningCaption(m_nameID), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					break;
				case LicenseFlags.Invalid:
					this.labelStatus.Text = Constants.GetExpiredText(m_nameID) + GetStatusSuffix();
					MessageService.Show(Constants.GetErrorMessage(m_nameID), Constants.GetErrorCaption(m_nameID), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					break;
				case LicenseFlags.Expired:
				// The switch matches exact flag values, so the Trial combinations reach these
				// cases only because they are listed; other combinations do nothing.
				case LicenseFlags.Trial | LicenseFlags.Expired:
					this.labelStatus.Text = Constants.GetExpiredText(m_nameID) + GetStatusSuffix();
					break;
				case LicenseFlags.Blocked:
				case LicenseFlags.Trial | LicenseFlags.Blocked:
					this.labelStatus.Text = Constants.GetBlockedText(m_nameID) + GetStatusSuffix();
					break;
				case LicenseFlags.Disabled:
					// Disabled hides the activate button that was shown above.
					this.buttonActivate.Visible = false;
					this.labelStatus.Text = Constants.GetDisabledText(m_nameID) + GetStatusSuffix();
					break;
			}
		}

		/// <summary>
		/// Display path for evalLicense. It resets the buttons and list, builds the license key and
		/// lists the ActiveLicense rows. It then stops early on an evaluation message, a
		/// non-Active/Offline status, a failed seat check, a failed stored-data validation or a
		/// proxy trial message. Only when every check passes does it reach the black success text.
		/// </summary>
		void UpdateStatusDisplay(bool freshInfo)
		{
			this.buttonBuy.Show();
			this.licenseInfoListView.Items.Clear();
			this.labelLicenseDays.Text = LicenseChecker2.AppVersion;
			bool valid = LicenseChecker2.IsLicenseValid();
			// The activate button stays hidden unless ShowLicenseState makes it visible again.
			this.buttonActivate.Visible = false;
			machineId = getMachineId();
			// A string-table substring is removed from the version before the key is built.
			license = LicenseChecker.BuildLicenseKey(LicenseChecker.GetMachineSid(), m_nameID, LicenseChecker2.AppVersion.Replace(StringTable.GetString(10930), ""));
			this.licenseTextBox.Text = license;
			this.RecompileDateString();

			if (valid)
			{
				if (Constants.IsEvaluationBuild(m_nameID))
				{
					this.labelStatus.ForeColor = Color.Red;
					this.labelStatus.Text = StringTable.GetString(52124) + GetStatusSuffix();
					return;
				}
				ShowLicenseState(freshInfo);
				// Only Active or Offline go on to the seat checks; any other status keeps the text
				// ShowLicenseState wrote.
				if (LicenseChecker2.Status != LicenseFlags.Active && LicenseChecker2.Status != LicenseFlags.Offline)
					return;
			}

			bool canContinue = false;
			if (!CheckSeats(ref canContinue))
			{
				// A failing tier other than NotRegistered disables the buttons and blanks the
				// fields, so the red seat message is all that remains.
				if (canContinue)
				{
					this.buttonActivate.Enabled = false;
					this.licenseInfoListView.Items.Clear();
					this.buttonBuy.Enabled = false;
					this.usedCountTextBox.Text = "";
					this.licenseTextBox.Text = "";
					this.serialNumberTextBox.Text = "";
				}
				return;
			}

			string message = "";
			int daysLeft = 0;
			// A version of 0 skips validation of the stored usage data.
			if (LicenseChecker2.ActiveLicense.Version != 0)
			{
				UsageHistory history = LicenseChecker.LoadLicenseData(m_nameID, "");
				if (history == null)
				{
					this.labelStatus.Text = Constants.GetInstallErrorText(m_nameID) + GetStatusSuffix();
					return;
				}
				// ValidateLicense may update ActiveLicense and daysLeft through the ref
				// parameters.
				if (!LicenseChecker.ValidateLicense(history, ref message, m_nameID, ref LicenseChecker2.ActiveLicense, ref daysLeft))
				{
					this.labelStatus.Text = message + GetStatusSuffix();
					return;
				}
			}

			// Proxy licenses always end here with the trial-period message; daysLeft carries over
			// from the validation above.
			if (LicenseChecker2.ActiveLicense.UseProxy)
			{
				UsageHistory usage = LicenseChecker.LoadLicenseData(m_nameID, "");
				if (usage == null)
				{
					this.labelStatus.Text = Constants.GetInstallErrorText(m_nameID) + GetStatusSuffix();
					return;
				}
				LicenseChecker.CheckTrialPeriod(usage, LicenseChecker2.ActiveLicense, ref message, m_nameID, ref daysLeft, true);
				this.labelStatus.Text = message + GetStatusSuffix();
				return;
			}

			// Reached only when every earlier check has passed.
			this.labelStatus.ForeColor = Color.Black;
			this.buttonSelectCustomerID.Enabled = true;
			this.labelStatus.Text = StringTable.GetString(31396) + GetStatusSuffix();
			// The select button stays visible only when AutoUpdate is set.
			if (!LicenseChecker2.ActiveLicense.AutoUpdate)
				this.buttonSelectLicense.Hide();
			this.buttonBuy.Hide();
		}

		private string getMachineId() 
		{
			// Returns an empty string when there is no fallback record.
			if (LicenseChecker2.FallbackInstance == null)
				return "";
			return LicenseChecker2.FallbackInstance.MachineId;
		}

		/// <summary>
		/// Display path when evalLicense is false, driven by the FallbackInstance record. Validity
		/// comes from IsLicenseValid on standalone editions and IsFallbackAvailable on network
		/// editions. The license box starts with the machine id and may later switch to the built
		/// key, depending on showMachineId.
		/// </summary>
		void UpdateLicenseDisplay(bool freshInfo)
		{
			this.buttonBuy.Show();
			this.licenseInfoListView.Items.Clear();
			this.labelLicenseDays.Text = LicenseChecker2.AppVersion;

			bool valid = false;
			if (!Constants.IsNetworkEdition(m_nameID))
				valid = LicenseChecker2.IsLicenseValid();
			else
				valid = LicenseChecker2.IsFallbackAvailable();

			if (valid && Constants.IsEvaluationBuild(m_nameID))
			{
				this.labelStatus.ForeColor = Color.Red;
				this.labelStatus.Text = StringTable.GetString(52124) + GetStatusSuffix();
				return;
			}

			this.buttonActivate.Visible = false;
			machineId = getMachineId();
			// On network editions license equals machineId, so both values shown in the box are
			// the same.
			if (Constants.IsNetworkEdition(m_nameID))
				license = machineId;
			else
				license = LicenseChecker.BuildLicenseKey(LicenseChecker.GetMachineSid(), m_nameID, LicenseChecker2.AppVersion.Replace(StringTable.GetString(10930), ""));
			this.licenseTextBox.Text = machineId;
			PopulateLicenseInfoListView();

			if (valid)
			{
				ShowLicenseState(freshInfo);
				if (LicenseChecker2.Status != LicenseFlags.Active && LicenseChecker2.Status != LicenseFlags.Offline)
					return;
			}

			this.labelStatus.ForeColor = Color.Red;
			bool canContinue = false;
			// Logs the fallback record's evaluation flag and day counts with the product id, only
			// when a record exists.
			if (LicenseChecker2.FallbackInstance != null)
			{
				string info = StringTable.GetString(47772);
				info = info + LicenseChecker2.FallbackInstance.IsEvaluation.ToString() + StringTable.GetString(47876) + LicenseChecker2.FallbackInstance.DaysLeft;
				info = info + StringTable.GetString(47902) + LicenseChecker2.FallbackInstance.GetRemainingDays();
				Logger.GetInstance().Write(info + StringTable.GetString(47948) + m_nameID, LogLevel.Info);
			}

			if (!CheckSeats(ref canContinue))
			{
				// NotRegistered keeps the machine id visible and leaves the fields filled.
				if (!canContinue)
				{
					this.licenseTextBox.Text = machineId;
					return;
				}
				this.buttonActivate.Enabled = false;
				this.licenseInfoListView.Items.Clear();
				this.buttonBuy.Enabled = false;
				this.usedCountTextBox.Text = "";
				this.licenseTextBox.Text = "";
				this.serialNumberTextBox.Text = "";
				return;
			}

			bool showMachineId = false;
			// BuildExpiryMessage may set showMachineId through the ref parameter; a record that is
			// valid for use overrides both the text and the flag.
			this.labelStatus.Text = LicenseChecker2.FallbackInstance.BuildExpiryMessage(m_nameID, ref showMachineId) + GetStatusSuffix();
			if (LicenseChecker2.FallbackInstance.IsValidForUse())
			{
				showMachineId = false;
				this.labelStatus.Text = StringTable.GetString(52174) + GetStatusSuffix();
			}
			// When showMachineId is false, the built key is shown and the red label stays as it
			// is.
			if (!showMachineId)
			{
				this.licenseTextBox.Text = license;
				return;
			}

			this.licenseTextBox.Text = machineId;
			this.labelStatus.ForeColor = Color.Black;
			this.buttonSelectCustomerID.Enabled = true;
			this.labelStatus.Text = StringTable.GetString(31396) + GetStatusSuffix();
			// The select button stays visible only for an evaluation fallback record.
			if (!LicenseChecker2.FallbackInstance.IsEvaluation)
				this.buttonSelectLicense.Hide();
			this.buttonBuy.Hide();
		}

		private void RegisterDialog_Load(object s, System.EventArgs e)
		{
			// The first display runs with freshInfo false, so ShowLicenseState passes online as
			// false.
			this.Text = ProductNameStr + StringTable.GetString(47978);
			usedCountTextBox.BackColor = usedCountTextBox.BackColor;
			if (evalLicense)
				UpdateStatusDisplay(false);
			else
				UpdateLicenseDisplay(false);
		}

		/// <summary>
		/// Builds a record from the file and picks a message from its state. Only a Site tier, or a
		/// transferable Professional tier, runs the external installer. Every branch ends by
		/// showing errMsg and closing the dialog.
		/// </summary>
		private void InstallLicense(string installFolder, string path)
		{
			string errMsg = "";
			LicenseRecord record = LicenseChecker2.CreateLicense(path, m_nameID);
			if (record == null)
			{
				errMsg = StringTable.GetString(52416);
			}
			else if (record.IsValidForUse())
			{
				// A record that is already valid for use is reported without running the
				// installer.
				errMsg = StringTable.GetString(52220);
			}
			else if (record.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Site
				|| (record.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Professional && record.IsTransferable))
			{
				Process installer = new Process();
				installer.StartInfo.Arguments = StringTable.GetString(37432) + path + StringTable.GetString(48142) + ProductNameStr;
				installer.StartInfo.FileName = installFolder + StringTable.GetString(37474);
				installer.Start();
				// WaitForExit blocks the UI thread until the installer finishes.
				installer.WaitForExit();
				if (installer.ExitCode == 0)
				{
					// After a zero exit code, the new record replaces FallbackInstance, the list
					// is rebuilt, and the validated flag and active settings are cleared.
					LicenseChecker2.FallbackInstance = record;
					this.licenseInfoListView.Items.Clear();
					PopulateLicenseInfoListView();
					errMsg = string.Format(StringTable.GetString(52264), ProductNameStr);
					LicenseChecker.LicenseValidated = false;
					LicenseChecker2.ActiveLicense = null;
				}
			}
			else if (record.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Personal)
			{
				errMsg = Constants.FormatMessage(m_nameID, StringTable.GetString(52376));
			}
			else if (record.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Enterprise)
			{
				errMsg = StringTable.GetString(31598);
			}
			else if (record.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Oem)
			{
				errMsg = StringTable.GetString(31642);
			}
			else if (record.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.Subscription)
			{
				errMsg = StringTable.GetString(31690);
			}
			else
			{
				errMsg = StringTable.GetString(31732);
			}

			MessageService.Show(errMsg, ProductNameStr, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
			Close();
		}

		/// <summary>
		/// Reads the file's fields, parses them and evaluates the result; a failure at any stage
		/// shows errMsg and returns with the dialog still open. Only Licensed or TrialActive run
		/// the installer, and the dialog then closes whatever the exit code. An exception shows its
		/// message and leaves the dialog open.
		/// </summary>
		private void ImportLicense(string installFolder, string path)
		{
			try
			{
				string errMsg = "";
				Dictionary<string, string> pairs = LicenseChecker.ReadLicenseFields(path, ref errMsg);
				if (!string.IsNullOrEmpty(errMsg))
				{
					MessageService.Show(errMsg, ProductNameStr, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					return;
				}

				ProductSettings settings = LicenseChecker.ParseLicense(pairs, ref errMsg);
				// An Invalid transport is how a parse failure is signalled.
				if (settings.Transport == ProductSettings.ConnectionKind.Invalid)
				{
					MessageService.Show(errMsg, ProductNameStr, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					return;
				}

				ProductSettings.ConnectionKind state = LicenseChecker.EvaluateLicenseStatus(settings, ref errMsg, m_nameID);
				if (state == ProductSettings.ConnectionKind.Licensed || state == ProductSettings.ConnectionKind.TrialActive)
				{
					Process installer = new Process();
					installer.StartInfo.Arguments = StringTable.GetString(37432) + path + StringTable.GetString(48166) + ProductNameStr;
					installer.StartInfo.FileName = installFolder + StringTable.GetString(37474);
					installer.Start();
					installer.WaitForExit();
					if (installer.ExitCode == 0)
					{
						MessageService.Show(string.Format(StringTable.GetString(52264), ProductNameStr), ProductNameStr, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
						this.licenseInfoListView.Items.Clear();
						// On success the parsed settings become ActiveLicense, their rows are
						// re-added, and the validated flag is set to true, the opposite of what
						// InstallLicense does.
						LicenseChecker2.ActiveLicense = settings;
						RecompileDateString();
						LicenseChecker.LicenseValidated = true;
					}
					Close();
					return;
				}

				// When the evaluator left no message, the state's description is shown instead.
				if (string.IsNullOrEmpty(errMsg))
					errMsg = LicenseChecker.DescribeState(state);
				MessageService.Show(errMsg, ProductNameStr, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
			}
			catch (Exception ex)
			{
				MessageService.Show(ex.Message, ProductNameStr, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
			}
		}

		/// <summary>
		/// Runs on the picker thread. The parameter is the dialog's window handle boxed as an
		/// object, wrapped in WindowOwner so that the picker is owned by the dialog.
		/// licenseFilePath is written only when the user confirms with OK.
		/// </summary>
		private void SelectLicense(object path)
		{
			Constants.GetInstallFolder(m_nameID);
			OpenFileDialog openFileDlg = new OpenFileDialog();
			string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			openFileDlg.InitialDirectory = desktopPath;
			openFileDlg.Filter = string.Format(StringTable.GetString(37214), ProductNameStr);
			WindowOwner owner = new WindowOwner((IntPtr)path);
			if (openFileDlg.ShowDialog(owner) == DialogResult.OK)
			{
				licenseFilePath = openFileDlg.FileName;
			}
		}

		/// <summary>
		/// Same as SelectLicense, but with the filter used for network license files.
		/// </summary>
		private void SelectNetworkLicense(object path)
		{
			Constants.GetInstallFolder(m_nameID);
			OpenFileDialog openFileDlg = new OpenFileDialog();
			string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			openFileDlg.InitialDirectory = desktopPath;
			openFileDlg.Filter = string.Format(StringTable.GetString(48072), ProductNameStr);
			WindowOwner owner = new WindowOwner((IntPtr)path);
			if (openFileDlg.ShowDialog(owner) == DialogResult.OK)
			{
				licenseFilePath = openFileDlg.FileName;
			}
		}

		/// <summary>
		/// OpenFileDialog needs an STA thread, so the picker runs on its own STA thread. The
		/// extension is uppercased and compared with a string-table value to choose ImportLicense
		/// or InstallLicense.
		/// </summary>
		private void licenseAndActivate()
		{
			licenseFilePath = "";

			var t = new Thread (new ParameterizedThreadStart(SelectLicense));
			t.SetApartmentState(ApartmentState.STA);
			t.Start(this.Handle);
			// Polls until the thread has started; Join then blocks the UI thread until the picker
			// closes.
			while (!t.IsAlive)
				Thread.Sleep(100);
			t.Join();

			string installFolder = Constants.GetInstallFolder(m_nameID);
			if (string.IsNullOrEmpty(licenseFilePath))
				return;
			if (Path.GetExtension(licenseFilePath).ToUpper().Equals(StringTable.GetString(37416)))
				ImportLicense(installFolder, licenseFilePath);
			else
				InstallLicense(installFolder, licenseFilePath);
		}

		/// <summary>
		/// Network variant: it uses the network filter and always goes to InstallLicense.
		/// </summary>
		private void ActivateLicense()
		{
			licenseFilePath = "";

			var t = new Thread (new ParameterizedThreadStart(SelectNetworkLicense));
			t.SetApartmentState(ApartmentState.STA);
			t.Start(this.Handle);
			while (!t.IsAlive)
				Thread.Sleep(100);
			t.Join();

			string installFolder = Constants.GetInstallFolder(m_nameID);
			if (string.IsNullOrEmpty(licenseFilePath))
				return;
			InstallLicense(installFolder, licenseFilePath);
		}

		private void buttonSelectLicense_Click(object s, System.EventArgs e)
		{
			if (Constants.IsNetworkEdition(m_nameID))
				ActivateLicense();
			else
				licenseAndActivate();
		}

		private void byLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The browser launch runs on its own thread so the dialog stays responsive; failures
			// are swallowed there.
			Thread t = new Thread(new ThreadStart(OpenHomePage));
			t.Start();
		}

		private void buttonBuy_Click(object sender, System.EventArgs e)
		{
			Thread t = new Thread(new ThreadStart(OpenPurchasePage));
			t.Start();
		}

		private void OpenPurchasePage()
		{
			try
			{
				// The target string comes from LicenseChecker2.GetMessage for this product.
				Process.Start(LicenseChecker2.GetMessage(m_nameID));
			}
			catch (Exception)
			{
			}
		}

		private void OpenHomePage()
		{
			try
			{
				Process.Start(StringTable.GetString(10466));
			}
			catch (Exception)
			{
			}
		}

		private void buttonSelectCustomerID_Click(object sender, System.EventArgs e)
		{
			// When the feature gate is closed, a notice is shown instead of the input dialog.
			if (!FeatureGate.IsAvailable())
			{
				MessageService.Show(StringTable.GetString(52472), ProductNameStr, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				return;
			}
			InputDialog inputDialog = new InputDialog(m_nameID, ProductNameStr);
			inputDialog.ShowDialog();
		}

		private void buttonActivate_Click(object source, System.EventArgs e)
		{
			Logger.GetInstance().Write(StringTable.GetString(48008) + evalLicense.ToString(), LogLevel.Info);
			// Re-runs the chosen display path with freshInfo true, so ShowLicenseState passes
			// online as true.
			if (evalLicense)
				UpdateStatusDisplay(true);
			else
				UpdateLicenseDisplay(true);
		}

		private void buttonRefresh_Click(object s, System.EventArgs e)
		{
			// Only non-network editions open MainForm, using the license and machineId from the
			// last display update.
			if (!Constants.IsNetworkEdition(m_nameID))
			{
				MainForm mainForm = new MainForm(license, machineId, m_nameID);
				mainForm.ShowDialog();
			}
		}

		private partial class WindowOwner : System.Windows.Forms.IWin32Window
		{
			/// <summary>
			/// Handle returned to ShowDialog as the owner of the file picker.
			/// </summary>
			private IntPtr handle;

			public IntPtr Handle
			{
				get { return handle; }
			}
		}
	}
}
