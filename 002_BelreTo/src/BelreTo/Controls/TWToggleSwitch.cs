/*
 * Shows an on/off switch as one of two resource images on a panel whose size SetBoundsCore fixes.
 * The Value setter and a left click both change the state, raise OnValueChanged through an
 * EventHandlerList and repaint. Mouse enter, leave, down and up only update flags and repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BelreTo.Properties;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Controls
{
	public class TwToggleSwitch : TwPanel
	{
		private readonly int _size;

		private readonly int _offset;

		private ToolTip _mTwToolTip;

		private ITwStyle _currentTheme;

		private bool _value;

		private bool _mouseOnControl;

		private bool _mouseDown;

		/// <summary>
		/// This is the key for the handler list. Lookups match by reference, so all instances share
		/// this one object.
		/// </summary>
		private static readonly object EventOnValueChanged = new object();

		protected EventHandlerList valueChangedEventDelegates;

		public TwToggleSwitch()
		{
			this.valueChangedEventDelegates = new EventHandlerList();
			this._currentTheme = new TwDefaultStyle();
			// The drawn height of the switch image, which DrawToggle centres in the control.
			this._size = TwUtil.GetDPIScaledValue(TALBEVANResources.Toggle_Off.Height);
			this.InitializeComponent();
		}

		/// <summary>
		/// Setting Size goes through SetBoundsCore, which replaces both numbers with the scaled
		/// fixed height and the image-based width.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Name = "";
			this.Size = new Size(142, TwUtil.GetDPIScaledValue(32));
			this.Click += new EventHandler(this.OnMouseClick);
			this.ResumeLayout(false);
		}

		[Description(""), Category("Behavior")]
		public bool Value
		{
			get
			{
				return this._value;
			}
			set
			{
				// Every assignment raises OnValueChanged, even when the new value equals the old
				// one.
				this._value = value;
				this.CarryOnToDo(this._value);
				this.Invalidate();
			}
		}

		private void CarryOnToDo(bool value)
		{
			if (this.DesignMode)
			{
				return;
			}
			// The list returns null when no handler has been added, so the call is skipped.
			EventHandler eventHandler = (EventHandler)this.valueChangedEventDelegates[TwToggleSwitch.EventOnValueChanged];
			if (eventHandler != null)
			{
				eventHandler.Invoke(this, new EventArgs());
			}
		}

		public event EventHandler OnValueChanged
		{
			add
			{
				this.valueChangedEventDelegates.AddHandler(TwToggleSwitch.EventOnValueChanged, value);
			}
			remove
			{
				this.valueChangedEventDelegates.RemoveHandler(TwToggleSwitch.EventOnValueChanged, value);
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			height = TwUtil.GetDPIScaledValue(32);
			// The width is the scaled image width plus a scaled 10-pixel margin. It is
			// recalculated only when bounds are set, not when the image switches.
			width = this.GetWidth();
			base.SetBoundsCore(x, y, width, height, specified);
		}

		private int GetWidth()
		{
			return TwUtil.GetDPIScaledValue(this.ToggleImage.Width) + TwUtil.GetDPIScaledValue(10);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			this._mouseDown = true;
			this.Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this._mouseDown = false;
			this.Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			this._mouseOnControl = true;
			this.Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			this._mouseOnControl = false;
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			this.DrawToggle(e);
			base.OnPaint(e);
		}

		private Color GetStateColor()
		{
			// Returns plain black while the pointer hovers with no button held, and otherwise
			// black at alpha 204 of 255, about 80% opacity.
			if (this._mouseOnControl && !this._mouseDown)
			{
				return Color.Black;
			}
			return Color.FromArgb(204, 0, 0, 0);
		}

		private void DrawToggle(PaintEventArgs paintEventArgs)
		{
			base.BackColor = base.Parent.BackColor;
			Graphics graphics = paintEventArgs.Graphics;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			// Both offsets come from Height, so the image sits as far from the left as from the
			// top. For example, with Height 32 and _size 20, x = y = 16 - 10 = 6.
			int x = base.Height / 2 - this._size / 2;
			int y = base.Height / 2 - this._size / 2;
			graphics.DrawImage(this.ToggleImage, x, y, TwUtil.GetDPIScaledValue(this.ToggleImage.Width), TwUtil.GetDPIScaledValue(this.ToggleImage.Height));
		}

		private Image ToggleImage
		{
			get
			{
				if (this._value)
				{
					return TALBEVANResources.Toggle_On;
				}
				return TALBEVANResources.Toggle_Off;
			}
		}

		private void OnApplyStyle(object sender, EventArgs e)
		{
			this.Invalidate();
			this.BackColor = this._currentTheme.GetControlForeColor();
		}

		private void OnMouseClick(object sender, EventArgs e)
		{
			// Only the left button toggles. The field is flipped directly, then the same event and
			// repaint steps as in the Value setter follow.
			if (((MouseEventArgs)e).Button == MouseButtons.Left)
			{
				this._value = !this._value;
				this.CarryOnToDo(this._value);
				this.Invalidate();
			}
		}
	}
}
