/*
 * Shows a modal message with an optional icon and one or two buttons. The caller sets Message,
 * MessageIcon, Buttons and Style, then shows the form. OnLoad puts the text into the label, hides
 * the icon column if there is no icon, and builds the buttons through CalculateWidth. It then
 * sizes the form with ResizeForm and centers it. Each button click sets DialogResult from
 * m_buttonYesResult or m_buttonNoResult and closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Styles;

namespace BelreTo.Forms
{
	public class TwMessageBoxForm : TwForm
	{
		/// <summary>
		/// Result reported by the confirm-styled button, which is wired to btnOk_Click.
		/// CalculateWidth sets it for each Buttons case.
		/// </summary>
		private DialogResult m_buttonYesResult;

		/// <summary>
		/// Result reported by the second button, which is wired to btnCancel_Click. In the
		/// single-button case it is left unset because no button uses it.
		/// </summary>
		private DialogResult m_buttonNoResult;

		public ITwStyle Style;

		private bool m_close_was_called;

		private Bitmap _MessageIcon;

		private string _Message;

		private MessageBoxButtons _Buttons;

		private IContainer components;

		private TableLayoutPanel tableLayoutPanel1;

		private Label MessageLabel;

		private PictureBox pic_Icon;

		private FlowLayoutPanel flowLayoutPanel1;

		public TwMessageBoxForm()
		{
			InitializeComponent();
			tableLayoutPanel1.CellPaint += tableLayoutPanel1_CellPaint;
		}

		public Bitmap MessageIcon
		{
			get
			{
				return _MessageIcon;
			}
			internal set
			{
				_MessageIcon = value;
			}
		}

		public string Message
		{
			get
			{
				return _Message;
			}
			internal set
			{
				_Message = value;
			}
		}

		public MessageBoxButtons Buttons
		{
			get
			{
				return _Buttons;
			}
			internal set
			{
				_Buttons = value;
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			m_close_was_called = true;
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);
			m_close_was_called = true;
		}

		protected override void OnLoad(EventArgs e)
		{
			// Clears the result before the buttons exist, so afterwards only the two click
			// handlers change it.
			DialogResult = DialogResult.None;
			MessageLabel.Text = Message;
			pic_Icon.BackColor = Color.White;
			if (MessageIcon != null)
			{
				pic_Icon.BackgroundImage = MessageIcon;
				pic_Icon.BackgroundImageLayout = ImageLayout.Zoom;
			}
			else
			{
				// With no icon, the first column shrinks from 80 to 10 px. ResizeForm adds this
				// column width back into the form width.
				tableLayoutPanel1.ColumnStyles[0].Width = 10f;
			}
			// CalculateWidth must run before ResizeForm because it adds the buttons and returns
			// the width they need, which becomes the minimum form width.
			int num = CalculateWidth();
			ResizeForm(num);
			CenterToScreen();
			base.OnLoad(e);
		}

		private void ResizeForm(int minWidth)
		{
			Size size = TextRenderer.MeasureText(Message, Font, new Size(800, 600), TextFormatFlags.WordBreak);
			// The form grows by the measured text width (capped at 800) minus the label's current
			// width, plus the first column. For example, text measuring 300 px with a 120 px label
			// and the 80 px icon column gives 300 - 120 + 80 = 260 extra pixels.
			this.Width += Math.Min(size.Width, 800) - MessageLabel.Width + (int)tableLayoutPanel1.ColumnStyles[0].Width;
			if (Width < minWidth)
			{
				this.Width = minWidth;
			}
			// The height is the text height plus three times the button panel height, so 52 px by
			// default adds 156 px.
			this.Height = size.Height + flowLayoutPanel1.Height * 3;
		}

		private int CalculateWidth()
		{
			SuspendLayout();
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			int num = 0;
			if (Buttons == MessageBoxButtons.YesNo)
			{
				m_buttonYesResult = DialogResult.Yes;
				m_buttonNoResult = DialogResult.No;
				TwButton btnNo = new TwButton();
				btnNo.ApplyStyle(Style);
				btnNo.Text = StringTable.AssemblyVerifier.awb(3208);
				btnNo.ConfirmButtonStyle = false;
				btnNo.Margin = new Padding(10, 10, 0, 0);
				btnNo.Click += btnCancel_Click;
				// The panel flows right to left, so this first-added button ends up rightmost and
				// the confirm button sits to its left.
				flowLayoutPanel1.Controls.Add(btnNo);
				TwButton btnYes = new TwButton();
				btnYes.ApplyStyle(Style);
				btnYes.Text = StringTable.AssemblyVerifier.awb(3216);
				btnYes.ConfirmButtonStyle = true;
				btnYes.Margin = new Padding(10, 10, 0, 0);
				btnYes.Click += btnOk_Click;
				flowLayoutPanel1.Controls.Add(btnYes);
				// Each button counts its width plus 10 px on each side, doubled for two buttons. A
				// 75 px button gives (10 + 75 + 10) * 2 = 190.
				num += (10 + btnYes.Width + 10) * 2;
			}
			else if (Buttons == MessageBoxButtons.RetryCancel)
			{
				m_buttonYesResult = DialogResult.Retry;
				m_buttonNoResult = DialogResult.Cancel;
				TwButton btnCancel = new TwButton();
				btnCancel.ApplyStyle(Style);
				btnCancel.Text = StringTable.AssemblyVerifier.awb(3226);
				btnCancel.ConfirmButtonStyle = false;
				btnCancel.Margin = new Padding(10, 10, 0, 0);
				btnCancel.Click += btnCancel_Click;
				flowLayoutPanel1.Controls.Add(btnCancel);
				TwButton btnRetry = new TwButton();
				btnRetry.ApplyStyle(Style);
				btnRetry.Text = StringTable.AssemblyVerifier.awb(3242);
				btnRetry.ConfirmButtonStyle = true;
				btnRetry.Margin = new Padding(10, 10, 0, 0);
				btnRetry.Click += btnOk_Click;
				flowLayoutPanel1.Controls.Add(btnRetry);
				num += (10 + btnRetry.Width + 10) * 2;
			}
			else
			{
				m_buttonYesResult = DialogResult.OK;
				TwButton btnOk = new TwButton();
				btnOk.ApplyStyle(Style);
				btnOk.Text = StringTable.AssemblyVerifier.awb(3256);
				btnOk.ConfirmButtonStyle = true;
				btnOk.Margin = new Padding(10, 10, 0, 0);
				btnOk.Click += btnOk_Click;
				flowLayoutPanel1.Controls.Add(btnOk);
				num += 10 + btnOk.Width + 10;
			}
			ResumeLayout(false);
			return num;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			DialogResult = m_buttonYesResult;
			Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = m_buttonNoResult;
			Close();
		}

		private void tableLayoutPanel1_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
		{
			// Rows 0 and 1 (top strip and message) are painted white. The button row keeps the
			// form's background.
			if (e.Row <= 1)
			{
				e.Graphics.FillRectangle(Brushes.White, e.CellBounds);
			}
		}

		private Icon GetIcon(MessageBoxIcon icon)
		{
			switch (icon)
			{
			case MessageBoxIcon.Hand:
				return SystemIcons.Error;
			case MessageBoxIcon.Exclamation:
				return SystemIcons.Warning;
			default:
				return SystemIcons.Information;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Releases designer-created components before the base form cleans up.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			tableLayoutPanel1 = new TableLayoutPanel();
			MessageLabel = new Label();
			flowLayoutPanel1 = new FlowLayoutPanel();
			pic_Icon = new PictureBox();
			ContainterForm.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)pic_Icon).BeginInit();
			SuspendLayout();
			ContainterForm.ClientSize = new Size(233, 107);
			ContainterForm.Controls.Add(tableLayoutPanel1);
			tableLayoutPanel1.ColumnCount = 3;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80f));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10f));
			tableLayoutPanel1.Controls.Add(MessageLabel, 1, 1);
			tableLayoutPanel1.Controls.Add(flowLayoutPanel1, 1, 2);
			tableLayoutPanel1.Controls.Add(pic_Icon, 0, 1);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = StringTable.AssemblyVerifier.awb(3264);
			tableLayoutPanel1.RowCount = 3;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 52f));
			tableLayoutPanel1.Size = new Size(233, 107);
			tableLayoutPanel1.TabIndex = 0;
			MessageLabel.AutoSize = true;
			MessageLabel.BackColor = Color.White;
			MessageLabel.Location = new Point(83, 25);
			MessageLabel.Margin = new Padding(3, 5, 20, 0);
			MessageLabel.Name = StringTable.AssemblyVerifier.awb(3278);
			MessageLabel.Size = new Size(120, 30);
			MessageLabel.TabIndex = 1;
			MessageLabel.Text = StringTable.AssemblyVerifier.awb(3302);
			flowLayoutPanel1.Dock = DockStyle.Fill;
			flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
			flowLayoutPanel1.Location = new Point(80, 55);
			flowLayoutPanel1.Margin = new Padding(0);
			flowLayoutPanel1.Name = StringTable.AssemblyVerifier.awb(3320);
			flowLayoutPanel1.Size = new Size(143, 52);
			flowLayoutPanel1.TabIndex = 3;
			pic_Icon.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			pic_Icon.BackgroundImageLayout = ImageLayout.Zoom;
			pic_Icon.Location = new Point(38, 23);
			pic_Icon.Margin = new Padding(3, 3, 10, 3);
			pic_Icon.Name = StringTable.AssemblyVerifier.awb(3354);
			pic_Icon.Size = new Size(32, 29);
			pic_Icon.TabIndex = 2;
			pic_Icon.TabStop = false;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(235, 141);
			Name = StringTable.AssemblyVerifier.awb(3370);
			Text = StringTable.AssemblyVerifier.awb(3370);
			ContainterForm.ResumeLayout(false);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			((ISupportInitialize)pic_Icon).EndInit();
			ResumeLayout(false);
		}
	}
}
