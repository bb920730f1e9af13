/*
 * Shows a product's key languages as a read-only list with a close button. On Load it logs the
 * product id and then appends each language from KeyHelper.GetKeyInfo to the list box, which sits
 * inside the page view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Forms;
using BelreTo.Styles;

namespace App.Dialogs
{
  internal class LanguageListForm : TwForm
  {
      private int productId;
      private IContainer components;
      private TwListBox languageListBox;
      private TwPageView pageView;
      private TwButton closeButton;
      private TwLanguageComponent languageComponent;

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void CloseButton_Click(object sender, EventArgs e)
      {
          base.Close();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void LanguageListForm_Load(object sender, EventArgs e)
      {
          Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.Get(47066) + this.productId, Diagnostics2.LogLevel.Info);
          // Each language string becomes one list item, added in the order Languages yields them.
          foreach (string language in Licensing.KeyHelper.GetKeyInfo(this.productId).Languages)
          {
              this.languageListBox.AddItem(language);
          }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override void Dispose(bool disposing)
      {
          // The container created in InitializeComponent is disposed only on an explicit Dispose,
          // not during finalization.
          if (disposing && this.components != null)
              this.components.Dispose();
          base.Dispose(disposing);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void InitializeComponent()
      {
          this.components = new System.ComponentModel.Container();
          new System.ComponentModel.ComponentResourceManager(typeof(LanguageListForm));
          this.languageListBox = new BelreTo.Controls.TwListBox();
          this.pageView = new BelreTo.Controls.TwPageView();
          this.closeButton = new BelreTo.Controls.TwButton();
          this.languageComponent = new BelreTo.Controls.TwLanguageComponent(this.components);
          this.ContainterForm.SuspendLayout();
          this.pageView.SuspendLayout();
          this.SuspendLayout();

          this.ContainterForm.BackColor = System.Drawing.Color.White;
          this.ContainterForm.ClientSize = new System.Drawing.Size(461, 387);
          this.ContainterForm.Controls.Add(this.closeButton);
          this.ContainterForm.Controls.Add(this.pageView);

          this.languageListBox.BackColor = System.Drawing.Color.White;
          this.languageListBox.CheckboxEnabled = false;
          this.languageListBox.DefaultItemIcon = BelreTo.Properties.TALBEVANResources.twuser;
          this.languageListBox.HeaderName = Localization.StringTable.Get(47144);
          this.languageListBox.HeaderVisible = true;
          this.languageListBox.Items = new string[0];
          this.languageListBox.Location = new System.Drawing.Point(15, 87);
          this.languageListBox.Name = Localization.StringTable.Get(47222);
          this.languageListBox.Size = new System.Drawing.Size(427, 245);
          this.languageListBox.TabIndex = 0;

          this.pageView.BackColor = System.Drawing.Color.White;
          this.pageView.Controls.Add(this.languageListBox);
          this.pageView.CustomButtonText = "";
          this.pageView.CustomButtonVisible = false;
          this.pageView.FooterVisible = false;
          this.pageView.LoadingText = "";
          this.pageView.Location = new System.Drawing.Point(0, 0);
          this.pageView.Margin = new System.Windows.Forms.Padding(0);
          this.pageView.Name = Localization.StringTable.Get(41834);
          this.pageView.ShowLoadingBar = false;
          this.pageView.Size = new System.Drawing.Size(461, 345);
          this.pageView.SubHeaderVisible = false;
          this.pageView.TabIndex = 1;
          this.pageView.TitleText = Localization.StringTable.Get(47250);

          this.closeButton.BackColor = System.Drawing.Color.Silver;
          this.closeButton.ConfirmButtonStyle = false;
          this.closeButton.FlatAppearance.BorderSize = 0;
          this.closeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
          this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
          this.closeButton.Font = new System.Drawing.Font(Localization.StringTable.Get(15126), 9f);
          this.closeButton.ForeColor = System.Drawing.Color.Black;
          this.closeButton.Location = new System.Drawing.Point(298, 338);
          this.closeButton.Name = Localization.StringTable.Get(47284);
          this.closeButton.Size = new System.Drawing.Size(144, 32);
          this.closeButton.TabIndex = 2;
          this.closeButton.Text = Localization.StringTable.Get(33078);
          this.closeButton.UseVisualStyleBackColor = false;
          this.closeButton.Click += new System.EventHandler(this.CloseButton_Click);

          this.languageComponent.RegistryId = (TwLanguage.RegistryLanguageProductId)6;
          this.languageComponent.TranslationStringsTypes = null;

          this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(463, 421);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
          this.LanguageComponent = this.languageComponent;
          this.Name = Localization.StringTable.Get(47310);
          this.ShowIcon = false;
          this.Text = Localization.StringTable.Get(47250);
          this.Load += new System.EventHandler(this.LanguageListForm_Load);
          this.ContainterForm.ResumeLayout(false);
          this.pageView.ResumeLayout(false);
          this.ResumeLayout(false);
      }
  }
}
