/*
 * Draws a progress bar by hand: a silver track with a theme-coloured fill. In marquee style, a
 * timer created with the handle repaints every 25 ms, and each paint slides a block along the bar.
 * In other styles, the fill width follows Value. The timer is disposed when the handle is
 * destroyed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Styles;

namespace BelreTo.Controls
{
	public class TwProgressBar : ProgressBar
	{
		private ITwStyle _currentTheme;

		private Brush _progressBrush;

		private const int barWidth = 5;

		private const int barInc = 3;

		private int _barPos;

		private Timer _timer;

		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (this._timer != null)
			{
				this._timer.Dispose();
				this._timer = null;
			}
			base.OnHandleDestroyed(e);
		}

		public TwProgressBar()
		{
			this._currentTheme = new TwDefaultStyle();
			this._progressBrush = new SolidBrush(this._currentTheme.GetControlHighlightColor());
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		/// <summary>
		/// The timer exists only if Style is Marquee at the moment the handle is created.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (!this.DesignMode && this.Style == ProgressBarStyle.Marquee)
			{
				this._timer = new Timer
				{
					Interval = 25,
					Enabled = true
				};
				this._timer.Tick += new EventHandler(this.timer_Tick);
			}
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.Style == ProgressBarStyle.Marquee)
			{
				Rectangle rectangle = e.ClipRectangle;
				// The block is a fifth of the clip width and starts one block-width to the left of
				// it. For example, with X 0 and width 200, the block is 40 wide and drawn from -40
				// + _barPos, and _barPos goes back to 0 once it reaches 240.
				rectangle.Width /= barWidth;
				int start = rectangle.X - rectangle.Width;
				int num = rectangle.X + rectangle.Width + e.ClipRectangle.Width;
				e.Graphics.FillRectangle(Brushes.Silver, 0, 0, e.ClipRectangle.Width, e.ClipRectangle.Height);
				e.Graphics.FillRectangle(this._progressBrush, start + this._barPos, 0, rectangle.Width, rectangle.Height);
				this._barPos += barInc;
				if (this._barPos >= num)
				{
					this._barPos = 0;
				}
				return;
			}
			Rectangle clipRectangle = e.ClipRectangle;
			// The fill width is Value's share of Maximum. For example, 200 * 30 / 100 = 60 pixels.
			clipRectangle.Width = (int)((double)clipRectangle.Width * ((double)this.Value / (double)this.Maximum));
			e.Graphics.FillRectangle(Brushes.Silver, 0, 0, e.ClipRectangle.Width, e.ClipRectangle.Height);
			e.Graphics.FillRectangle(this._progressBrush, 0, 0, clipRectangle.Width, clipRectangle.Height);
		}
	}
}
