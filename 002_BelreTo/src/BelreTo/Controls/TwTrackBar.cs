/*
 * A horizontal slider holds an integer between a minimum and a maximum and draws it as a two-part
 * line with a thumb image. The user changes it by dragging, clicking, the mouse wheel or keys.
 * Each of these input paths assigns Value, whose setter clamps to the range, raises the
 * value-changed event through a per-instance handler list and requests a repaint. Painting reads
 * the value, enabled state, mouse capture, hover and focus to pick the thumb image and colours, so
 * handlers that change any of these call Invalidate. The height is pinned to a DPI-scaled constant
 * whatever size callers ask for.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using static StringTable;
using BelreTo.Properties;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Controls
{
	public class TwTrackBar : TwPanel
	{
		private const int DefaultHeight = 32;
		private const int IndicatorMargin = 5;

		private readonly Size defaultSize;
		private int minValue;
		private int maxValue;
		private int currentValue;
		private bool isHovered;
		/// <summary>
		/// Supplies the highlight colour of the filled part of the line while the control is
		/// enabled.
		/// </summary>
		public ITwStyle Style;
		private bool keyHandled;
		/// <summary>
		/// One key object shared by all instances, used to store and look up handlers in each
		/// instance's own list.
		/// </summary>
		private static readonly object ValueChangedEventKey;
		protected EventHandlerList valueChangedEventDelegates;
		private IContainer components;

		public TwTrackBar()
		{
			// The list is created before InitializeComponent so that handlers can be added as soon
			// as construction ends.
			valueChangedEventDelegates = new EventHandlerList();
			Style = new TwDefaultStyle();
			InitializeComponent();
		}

		[Category("Behavior")]
		[Description("")]
		public int MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}

		[Category("Behavior")]
		[Description("")]
		public int MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}

		/// <summary>
		/// Sets the value without clamping and without raising the event. Refresh repaints at once
		/// rather than waiting for the next paint message.
		/// </summary>
		public void SetCurrentValueNoEvent(int value)
		{
			currentValue = value;
			Invalidate();
			Refresh();
		}

		[Category("Behavior")]
		[Description("")]
		public int Value
		{
			get
			{
				return currentValue;
			}
			// Values above MaxValue become MaxValue and those below MinValue become MinValue
			// before the event fires. The event is raised on every assignment, even when the
			// clamped value equals the old one.
			set
			{
				if (value > MaxValue)
				{
					value = MaxValue;
				}
				else if (value < MinValue)
				{
					value = MinValue;
				}
				int oldValue = currentValue;
				currentValue = value;
				RaiseValueChanged(oldValue, value);
				Invalidate();
			}
		}

		public bool KeyHandled
		{
			get
			{
				return keyHandled;
			}
			private set
			{
				keyHandled = value;
			}
		}

		public event EventHandler<TALBEVANTrackBarEventArgs> OnValueChanged
		{
			add
			{
				valueChangedEventDelegates.AddHandler(ValueChangedEventKey, value);
			}
			remove
			{
				valueChangedEventDelegates.RemoveHandler(ValueChangedEventKey, value);
			}
		}

		private void RaiseValueChanged(int oldValue, int newValue)
		{
			// Gets null when no handler was ever added, so the cast and the null check skip
			// raising.
			EventHandler<TALBEVANTrackBarEventArgs> eventHandler = (EventHandler<TALBEVANTrackBarEventArgs>)valueChangedEventDelegates[ValueChangedEventKey];
			if (eventHandler != null)
			{
				eventHandler(this, new TALBEVANTrackBarEventArgs(oldValue, newValue));
			}
		}

		private float GetRange()
		{
			return Math.Abs(maxValue - minValue);
		}

		/// <summary>
		/// Example: Width 220 and range 0..100 give 200 / 100 = 2 pixels per unit. A zero range
		/// divides by zero in float arithmetic.
		/// </summary>
		private float GetPixelsPerUnit()
		{
			return (float)(base.Width - 20) / GetRange();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// Delta is divided by 120 first in integer arithmetic, so one notch moves a tenth of
			// the range. Example: Delta 120 on 0..100 gives 1 * 100 / 10 = 10, and Delta -240
			// gives -20. Deltas under 120 and ranges under 10 give a step of 0.
			int step = e.Delta / 120 * (maxValue - minValue) / 10;
			int newValue = Value + step;
			if (newValue < minValue)
			{
				Value = minValue;
			}
			else if (newValue > maxValue)
			{
				Value = maxValue;
			}
			else
			{
				Value = newValue;
			}
			Invalidate();
		}

		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			// Marking PageUp, PageDown, Home, End and the arrows as input keys makes them reach
			// OnKeyDown instead of being used for focus navigation.
			if (e.KeyCode == Keys.Prior || e.KeyCode == Keys.Next || e.KeyCode == Keys.End || e.KeyCode == Keys.Home
				|| e.KeyCode == Keys.Right || e.KeyCode == Keys.Left || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
			{
				e.IsInputKey = true;
			}
			base.OnPreviewKeyDown(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			int direction;
			// Next is PageDown and Prior is PageUp, so both page keys and both arrow pairs move by
			// a tenth of the range. Example: range 0..100 gives a step of 10.
			if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Down || e.KeyCode == Keys.Next)
			{
				direction = -1;
			}
			else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Prior)
			{
				direction = 1;
			}
			else if (e.KeyCode == Keys.Home)
			{
				Value = MinValue;
				Invalidate();
				return;
			}
			else if (e.KeyCode == Keys.End)
			{
				Value = MaxValue;
				Invalidate();
				return;
			}
			else
			{
				return;
			}
			int step = direction * (maxValue - minValue) / 10;
			int newValue = Value + step;
			if (newValue < minValue)
			{
				Value = minValue;
			}
			else if (newValue > maxValue)
			{
				Value = maxValue;
			}
			else
			{
				Value = newValue;
			}
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Invalidate();
			}
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
			{
				// Capturing the mouse keeps drag moves coming here outside the bounds. The direct
				// OnMouseMove call moves the value to the clicked point without waiting for
				// movement.
				Capture = true;
				OnMouseMove(e);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (Capture && e.Button == MouseButtons.Left)
			{
				int x = e.Location.X;
				// Example: Width 210 and range 0..100 give 0.5 per pixel, so x = 100 sets Value to
				// 50. A drag left of the control gives a negative x, which the clamping brings
				// back to minValue.
				float valuePerPixel = (float)(maxValue - minValue) / (float)(base.Width - 10);
				Value = (int)(x * valuePerPixel + minValue);
				if (Value <= minValue)
				{
					Value = minValue;
				}
				else if (Value >= maxValue)
				{
					Value = maxValue;
				}
			}
			Rectangle rectangle = GetIndicatorRect();
			// Hover is updated on every move, with or without capture, so the thumb image follows
			// the pointer.
			isHovered = rectangle.Contains(e.Location);
			Invalidate();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// The requested height is discarded, so the control always takes the DPI-scaled
			// default height.
			height = TwUtil.GetDPIScaledValue(DefaultHeight);
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnLeave(EventArgs e)
		{
			// Clearing hover here and in the capture and focus handlers keeps the hover image from
			// staying after the pointer or focus leaves.
			isHovered = false;
			base.OnLeave(e);
			Invalidate();
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			isHovered = false;
			base.OnMouseCaptureChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The line is drawn first so that the thumb covers it and the focus frame sits on top.
			// base.OnPaint comes last, so Paint subscribers draw over all of it.
			DrawIndicatorValueLine(e);
			DrawIndicatorImage(e);
			DrawIndicatorFocusFrame(e);
			base.OnPaint(e);
		}

		private void DrawIndicatorFocusFrame(PaintEventArgs e)
		{
			if (!Focused)
			{
				return;
			}
			Graphics graphics = e.Graphics;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Pen pen = new Pen(Color.Black, 1f)
			{
				DashStyle = DashStyle.Custom
			};
			// Short dashes and wider gaps give a dotted frame. It is inset by one pixel and shrunk
			// by three so that its right and bottom edges stay inside the client area.
			pen.DashPattern = new float[2]
			{
				0.5f,
				1.5f
			};
			graphics.DrawRectangle(pen, 1, 1, base.Width - 3, base.Height - 3);
			pen.Dispose();
		}

		private void DrawIndicatorImage(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Image image = GetTrackBarIndicatorImage();
			Point indicatorValueLineStartPosition = GetIndicatorValueLineStartPosition();
			graphics.DrawImage(image, indicatorValueLineStartPosition.X, indicatorValueLineStartPosition.Y, TwUtil.GetDPIScaledValue(image.Width), TwUtil.GetDPIScaledValue(image.Height));
		}

		private Rectangle GetIndicatorRect()
		{
			return new Rectangle(GetIndicatorValueLineStartPosition(), GetTrackBarIndicatorImage().Size);
		}

		private Point GetIndicatorValueLineStartPosition()
		{
			// Maps the value onto the width minus the DPI-scaled margin on both sides. An empty
			// range places the thumb at the left edge. Example
			// at 100% scale: Value 50, range 0..100, Width 210 gives 50 * 200 / 100 = 100.
			int range = maxValue - minValue;
			int x = range == 0 ? 0 : (Value - minValue) * (base.Width - TwUtil.GetDPIScaledValue(IndicatorMargin) * 2) / range;
			// Centres the scaled thumb vertically. Example at 100% scale: Height 32 and image
			// height 16 give y = 16 - 8 = 8.
			int y = base.Height / 2 - TwUtil.GetDPIScaledValue(GetTrackBarIndicatorImage().Height) / 2;
			return new Point(x, y);
		}

		private Image GetTrackBarIndicatorImage()
		{
			// Checks run in order of precedence: disabled or captured shows the pressed image,
			// then hover, then the normal image.
			if (!Enabled)
			{
				return TALBEVANResources.TrackBarIndicatorPressed;
			}
			if (Capture)
			{
				return TALBEVANResources.TrackBarIndicatorPressed;
			}
			if (isHovered)
			{
				return TALBEVANResources.TrackBarIndicatorHover;
			}
			return TALBEVANResources.TrackBarIndicator;
		}

		private void DrawIndicatorValueLine(PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Point start = GetIndicatorValueLineStartPosition();
			Brush brush = new SolidBrush(GetValueLineColor());
			using (Pen pen = new Pen(brush, (float)TwUtil.GetDPIScaledValue(2)))
			{
				// The left part, up to the thumb, uses the value colour and the right part is
				// always gray. Both pens are two pixels wide, DPI-scaled.
				e.Graphics.DrawLine(pen, IndicatorMargin, base.Height / 2, start.X, base.Height / 2);
			}
			brush.Dispose();
			brush = new SolidBrush(Color.Gray);
			using (Pen pen = new Pen(brush, (float)TwUtil.GetDPIScaledValue(2)))
			{
				e.Graphics.DrawLine(pen, start.X, base.Height / 2, base.Width - IndicatorMargin, base.Height / 2);
			}
			brush.Dispose();
		}

		private Color GetValueLineColor()
		{
			if (Enabled)
			{
				return Style.GetControlHighlightColor();
			}
			return Color.Gray;
		}

		private void OnParentBackColorChanged(object sender, EventArgs e)
		{
			// Nothing changes when the control has no parent.
			if (Parent != null)
			{
				BackColor = Parent.BackColor;
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			isHovered = false;
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			// Only the container is disposed here. Disposal of the rest goes to the base class.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The 32 height set here still passes through SetBoundsCore, which replaces it with the
		/// DPI-scaled default.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Name = AssemblyVerifier.awb(6710);
			Size = new Size(166, 32);
			ResumeLayout(false);
		}

		static TwTrackBar()
		{
			// Runs once per type, so every instance shares the same key.
			ValueChangedEventKey = new object();
		}
	}
}
