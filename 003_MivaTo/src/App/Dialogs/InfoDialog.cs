/*
 * Lets the user type a key and register it for one product, then reports the outcome in a message
 * box. The constructor builds the controls first and then stores the product id and name. The
 * click handler uses the id for the registration call and the name as every message caption. The
 * handler rejects blank input, passes the text and id to LicenseChecker2.TryRegisterKey, and
 * closes the dialog only when that call succeeds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using BelreTo.Controls;
using BelreTo.Forms;
using BelreTo.Styles;

namespace App.Dialogs
{
  internal class InfoDialog : TwForm
  {
    private int productId;
    private string productName;
    private IContainer components;
    private TwButton registerButton;
    private TwTextBox keyTextBox;
    private System.Windows.Forms.Label keyLabel;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public InfoDialog(int productId, string productName)
      {
          this.InitializeComponent();
          this.productId = productId;
          this.productName = productName;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void RegisterButton_Click(object sender, EventArgs e)
      {
          // Trimming applies only to this check, so a key of only spaces is rejected, while the
          // text passed on below keeps any surrounding whitespace.
          if (string.IsNullOrEmpty(this.keyTextBox.Text.Trim()))
          {
              TwMessageBox.Show(Localization.StringTable.Get(46652), this.productName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
              return;
          }

          if (!Licensing.LicenseChecker2.TryRegisterKey(this.keyTextBox.Text, this.productId))
          {
              // On failure the dialog stays open, so the user can correct the key and try again.
              TwMessageBox.Show(Localization.StringTable.Get(46792), this.productName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
              return;
          }

          // Only a successful registration reaches this line; the product name is appended to the
          // localized message before the dialog closes.
          TwMessageBox.Show(Localization.StringTable.Get(46724) + this.productName, this.productName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
          base.Close();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void InfoDialog_Load(object sender, EventArgs e)
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override void Dispose(bool disposing)
      {
          // The container is disposed only on an explicit Dispose, not during finalization.
          if (disposing && this.components != null)
              this.components.Dispose();
          base.Dispose(disposing);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void InitializeComponent()
      {
          BelreTo.Styles.TwDefaultStyle twDefaultStyle = new TwDefaultStyle();
          this.keyTextBox = new TwTextBox();
          this.registerButton = new TwButton();
          this.keyLabel = new System.Windows.Forms.Label();
          this.ContainterForm.SuspendLayout();
          this.SuspendLayout();

          this.ContainterForm.BackColor = System.Drawing.Color.White;
          this.ContainterForm.Controls.Add(this.keyLabel);
          this.ContainterForm.Controls.Add(this.registerButton);
          this.ContainterForm.Controls.Add(this.keyTextBox);
          this.ContainterForm.Size = new System.Drawing.Size(599, 108);

          this.keyTextBox.BackColor = System.Drawing.Color.White;
          this.keyTextBox.Font = new System.Drawing.Font(Localization.StringTable.Get(15126), 8f);
          this.keyTextBox.Location = new System.Drawing.Point(35, 42);
          this.keyTextBox.Name = Localization.StringTable.Get(46816);
          this.keyTextBox.ReadOnly = false;
          this.keyTextBox.Size = new System.Drawing.Size(406, 32);
          this.keyTextBox.Style = twDefaultStyle;
          this.keyTextBox.TabIndex = 0;

          this.registerButton.BackColor = System.Drawing.Color.FromArgb(0, 120, 215);
          this.registerButton.ConfirmButtonStyle = true;
          this.registerButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 120, 215);
          this.registerButton.FlatAppearance.BorderSize = 0;
          this.registerButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 120, 215);
          this.registerButton.FlatStyle = FlatStyle.Flat;
          this.registerButton.Font = new System.Drawing.Font(Localization.StringTable.Get(15126), 9f);
          this.registerButton.ForeColor = System.Drawing.Color.White;
          this.registerButton.Location = new System.Drawing.Point(447, 42);
          this.registerButton.Name = Localization.StringTable.Get(46862);
          this.registerButton.Size = new System.Drawing.Size(122, 32);
          this.registerButton.TabIndex = 1;
          this.registerButton.Text = Localization.StringTable.Get(46884);
          this.registerButton.UseVisualStyleBackColor = false;
          this.registerButton.Click += new System.EventHandler(this.RegisterButton_Click);

          this.keyLabel.AutoSize = true;
          this.keyLabel.Location = new System.Drawing.Point(33, 24);
          this.keyLabel.Name = Localization.StringTable.Get(15174);
          this.keyLabel.Size = new System.Drawing.Size(146, 13);
          this.keyLabel.TabIndex = 2;
          this.keyLabel.Text = Localization.StringTable.Get(46920);

          this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(601, 142);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
          this.Name = Localization.StringTable.Get(46982);
          this.ShowIcon = false;
          this.Text = Localization.StringTable.Get(47026);
          this.Load += new System.EventHandler(this.InfoDialog_Load);
          this.ContainterForm.ResumeLayout(false);
          this.ContainterForm.PerformLayout();
          this.ResumeLayout(false);
      }
  }
}
