/*
 * Builds a numeric up-down control from a borderless inner text box and two painted arrow buttons,
 * and keeps the text limited to a whole number. Keystrokes are filtered in TextBox_KeyPress. Every
 * text change then goes through TextBox_TextChanged, which either stores the parsed number and
 * raises ValueChanged or puts back the last number that parsed. The mouse wheel and clicks inside
 * m_rcUpButton or m_rcDownButton change the value by writing new text, so they reach the same
 * path. Mouse movement sets two flags that OnPaint reads to shade the arrow area under the
 * pointer, and the leave, focus and capture handlers clear them.
 */
namespace App.Protection
{
    #region USING_DIRECTIVES

    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using BelreTo.Styles;
    using BelreTo.Properties;

    #endregion //USING_DIRECTIVES

    internal partial class NumericInputBox : System.Windows.Forms.Control
    {
        #region private variables

        /// <summary>
        /// Layout sizes in pixels. With the default 113 by 32 size, TextBox_Resize gives the text
        /// box a width of 113 - 6*2 - 13 = 88.
        /// </summary>
        const int PADDING_LEFT = 6;
        /// <summary>
        /// Constants may refer to ones declared later, so this is 12 + 1 = 13.
        /// </summary>
        const int BUTTON_WIDTH = UPDOWN_BUTTON_WIDTH + 1;
        const int UPDOWN_BUTTON_WIDTH = 12;
        const int UPDOWN_BUTTON_HEIGHT = 12;
        private const int PADDING = 4;




        /// <summary>
        /// Source of the colour used for the border and for the arrow highlight; the constructor
        /// sets it to TwDefaultStyle.
        /// </summary>
        ITwStyle m_style;
        /// <summary>
        /// Key under which ValueChanged handlers are stored in eventHandlers. The static
        /// constructor creates it once, and all instances share it while each keeps its own handler
        /// list.
        /// </summary>
        static readonly object EventValueChanged;

        protected System.ComponentModel.EventHandlerList eventHandlers;

        /// <summary>
        /// Gate read by RaiseOnValueChanged: the event fires only while this is true. It starts
        /// false, and SetValue leaves it true when it returns.
        /// </summary>
        private bool m_blnUpdatingValue = false;
        /// <summary>
        /// Last text that parsed as an int. TextBox_TextChanged puts it back when the text stops
        /// parsing, and it is 0 until the first valid edit.
        /// </summary>
        private int m_lastValidValue = 0;
        /// <summary>
        /// Hit and highlight areas of the two arrows. They stay empty until OnHandleCreated sets
        /// them.
        /// </summary>
        private Rectangle m_rcUpButton = new Rectangle(0, 0, 0, 0);
        private Rectangle m_rcDownButton = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Set by OnMouseMove: the first flag marks the pointer over the up area and the second
        /// over the down area, not a pressed button. DrawUpDownButtonBorder shades the matching
        /// area.
        /// </summary>
        private bool m_blnIsMouseHovering = false;
        private bool m_blnIsMouseDown = false;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds the actual content; Value is always parsed from its Text.
        /// </summary>
        ProtectedTextBox textBox;


        #endregion private variables



        [MethodImpl(MethodImplOptions.NoInlining)]
        public NumericInputBox()
        {
            // Must run first, because it creates textBox, which the handler subscriptions below
            // use.
            InitializeComponent();
            eventHandlers = new System.ComponentModel.EventHandlerList();
            m_style = new TwDefaultStyle();
            textBox.TextChanged += new EventHandler(TextBox_TextChanged);
            textBox.MouseWheel += new MouseEventHandler(TextBox_MouseWheel);
            textBox.LostFocus += new EventHandler(TextBox_LostFocus);
        }

        /// <summary>
        /// The text put back when the box is left empty or holds no number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetDefaultText()
        {
            return "0";
        }

        #region UpDown Properties
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always), System.ComponentModel.Browsable(true), System.ComponentModel.Bindable(true), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public int Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Text that does not parse reads as 0.
                return this.ReadValue();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                 this.SetValue(value);
            }
        }


        [System.ComponentModel.Browsable(false)]
        public override bool Focused
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reports the inner text box's focus, since that box, not this control, receives
                // keyboard input.
                return this.textBox.Focused;
            }
        }

        #endregion UpDown Properties

        #region UpDown Events

        public event EventHandler ValueChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // RaiseOnValueChanged reads handlers back from the same list under the same key.
                this.eventHandlers.AddHandler(NumericInputBox.EventValueChanged, value);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                this.eventHandlers.RemoveHandler(NumericInputBox.EventValueChanged, value);
            }
        }

        #endregion UpDown Events

        #region Event function handlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Hooking the parent's MouseEnter clears the arrow highlights when the pointer passes
            // onto the parent. This requires Parent to be set once the handle exists.
            this.Parent.MouseEnter += new EventHandler(HandleMouseNotMoving);

            TextBox_Resize(null, null);
            this.ApplyStyle();

            textBox.Font = this.Font;
            textBox.MouseEnter += new EventHandler(TextBox_GotFocus);

            // With the default 113 by 32 size, the up area is x 94, y 1, 17 wide and 14 high. The
            // down area starts at y 32-12-4-1 = 15 and is 15 high, so the two do not overlap.
            // These areas are computed only here, from the size at handle creation.
            m_rcUpButton = new Rectangle(Width - PADDING - UPDOWN_BUTTON_WIDTH - 3, PADDING - 3, UPDOWN_BUTTON_WIDTH + 5, UPDOWN_BUTTON_HEIGHT + 2);

            m_rcDownButton = new Rectangle(Width - PADDING - UPDOWN_BUTTON_WIDTH - 3, Height - UPDOWN_BUTTON_HEIGHT - PADDING - 1, UPDOWN_BUTTON_WIDTH + 5, UPDOWN_BUTTON_HEIGHT + 3);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void TextBox_TextChanged(object sender, EventArgs e)
        {
            int value = 0;
            // A parsed number is stored and reported. Otherwise, for example after "5-" or a lone
            // "-", the text is replaced by m_lastValidValue, and that write fires this handler
            // again with valid text.
            if (int.TryParse(textBox.Text, out value))
            {
                m_lastValidValue = value;
                // Assigning Value goes through SetValue, which leaves m_blnUpdatingValue true, so
                // the RaiseOnValueChanged call below passes its gate.
                this.Value = value;
                RaiseOnValueChanged(e);
            }
            else
            {
                //invalid input
                textBox.Text = m_lastValidValue.ToString();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RaiseOnValueChanged(EventArgs e)
        {
            EventHandler eh = null;
            // Handlers are fetched under the shared key; when none are registered, nothing is
            // called.
            if (m_blnUpdatingValue)
            {
                eh = (EventHandler)(eventHandlers[NumericInputBox.EventValueChanged]);
                if (eh != null)
                    eh(this, e);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ApplyStyle()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void TextBox_GotFocus(object sender, EventArgs e)
        {
            // Wired to the text box's MouseEnter. When the pointer moves onto the text box, the
            // arrow highlights clear and the base lost-focus handling runs.
            this.ResetMouseButtonStates();
            base.OnLostFocus(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void TextBox_Resize(object sender, EventArgs e)
        {
            textBox.BorderStyle = BorderStyle.None;

            //Height of textBox is slightly taller than needed
            textBox.Size = new Size(this.Width - PADDING_LEFT * 2 - BUTTON_WIDTH, this.Height - PADDING);

            //Compute textBox Y to make it center aligned
            int y = (this.Height - textBox.Size.Height) / 2;
            // For 113 by 32: the size is 88 by 28, y = (32 - 28) / 2 = 2, and the location is (6,
            // 4), two pixels lower than centred.
            textBox.Location = new Point(PADDING_LEFT, y + 2);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnResize(EventArgs e)
        {
            // Repositions the text box on every resize; the arrow hit areas are not recalculated
            // here.
            TextBox_Resize(null, null);
            this.ApplyStyle();
            base.OnResize(e);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnPaint(PaintEventArgs e)
        {
            // Antialiasing is set before the border and the button shading are drawn.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
            base.OnPaint(e);
            DrawTextBoxBorder(e);
            DrawUpDownButtonBorder(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void TextBox_MouseWheel(object sender, MouseEventArgs e)
        {
            // A delta of 120 or more steps up and -120 or less steps down. A smaller delta such as
            // 60 changes nothing.
            if (!(e.Delta < 120))
            {
                IncreaseValue();
            }
            else if (!(e.Delta > -120))
            {
                DecreaseValue();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Applies the same delta rule when the wheel event reaches this control rather than
            // the text box.
            if (!(e.Delta < 120))
            {
                IncreaseValue();
            }
            else if (!(e.Delta > -120))
            {
                DecreaseValue();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DecreaseValue()
        {
            int value;
            // A failed parse leaves value at 0, so non-numeric text becomes "-1". Writing Text
            // runs TextBox_TextChanged, which raises ValueChanged.
            int.TryParse(textBox.Text, out value);
            textBox.Text = (value - 1).ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IncreaseValue()
        {
            int value;
            // In an unchecked context, int.MaxValue + 1 wraps to int.MinValue before it is written
            // back.
            int.TryParse(textBox.Text, out value);
            textBox.Text = (value + 1).ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void DrawTextBoxBorder(PaintEventArgs e)
        {
            Graphics graph;
            Brush brush;
            Pen pen;

            graph = e.Graphics;

            brush = new SolidBrush(m_style.GetControlBorderColor());

            pen = new Pen(brush, 1.5f);

            try
            {
                // The border is inset one pixel. For 113 by 32 it runs from (1, 1) to (111, 30).
                graph.DrawRectangle(pen, 1, 1, Width - 3, Height - 3);
            }
            finally
            {
                // The pen is disposed in the finally block, so it is released even if drawing
                // throws.
                if (pen != null)
                    pen.Dispose();
            }
            brush.Dispose();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void DrawUpDownButtonBorder(PaintEventArgs e)
        {
            Graphics graph;

            Brush brush;
            brush = new SolidBrush(m_style.GetControlBorderColor());

            graph = e.Graphics;
            //up button
            if (m_blnIsMouseHovering)
            {
                // The up area is shaded while the pointer is over it, as recorded by OnMouseMove.
                graph.FillRectangle(brush, m_rcUpButton);
            }
            //down button
            if (m_blnIsMouseDown)
            {
                graph.FillRectangle(brush, m_rcDownButton);
            }
            brush.Dispose();

            // For 113 wide the arrow image sits at x 97, y 4, inside the up area computed in
            // OnHandleCreated.
            e.Graphics.DrawImage(TALBEVANResources.NumInputUp, this.Width - PADDING - UPDOWN_BUTTON_WIDTH, PADDING, UPDOWN_BUTTON_WIDTH, UPDOWN_BUTTON_HEIGHT);

            // For 32 high the down arrow sits at y 16, inside the down area that starts at y 15.
            e.Graphics.DrawImage(TALBEVANResources.NumInputDown, this.Width - PADDING - UPDOWN_BUTTON_WIDTH, this.Height - UPDOWN_BUTTON_HEIGHT - PADDING, UPDOWN_BUTTON_WIDTH, UPDOWN_BUTTON_HEIGHT);
        }
        #endregion Event function handlers

        #region private functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Digits and '-' pass through. '-' is accepted at any position, and text that then
            // fails to parse is replaced in TextBox_TextChanged.
            if (char.IsDigit(e.KeyChar))
            {
                e.Handled = false;
                return;
            }
            //allow "-", necessary for negative numbers
            if (e.KeyChar == '-')
            {
                e.Handled = false;
                return;
            }
            //overwrite default entering
            if (!char.IsControl(e.KeyChar))
            {
                // Other printable characters are dropped. Control characters such as backspace and
                // the Ctrl+V character pass, so pasted text still arrives and is checked in
                // TextBox_TextChanged.
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Runs when the inner text box loses focus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void TextBox_LostFocus(object sender, EventArgs e)
        {
            // Valid text is left as typed; empty or invalid text is reset.
            if (IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = GetDefaultText();
            }
            else if (!IsValid(textBox.Text))
            {
                textBox.Text = GetDefaultText();
            }
        }
        #endregion private functions

        #region Public Functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetValue(int value)
        {
            // The flag is cleared while the text is written and set again afterwards, so the
            // method always returns with it true. A nested SetValue reached through TextChanged
            // also ends by setting it true before RaiseOnValueChanged checks it.
            m_blnUpdatingValue = false;
            textBox.Text = value.ToString();
            m_blnUpdatingValue = true;
            textBox.Invalidate();
            this.Invalidate();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateValue(int value)
        {
            // Same effect as SetValue.
            this.SetValue(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ReadValue()
        {
            int value;
            // On a failed parse, TryParse leaves 0 in value, which is what is returned.
            int.TryParse(textBox.Text, out value);
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsValid(string text)
        {
            int i;
            // Accepts any text int.TryParse accepts. Text outside the int range, such as
            // "99999999999", is not valid.
            return int.TryParse(text, out i);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsNullOrEmpty(string text)
        {
            // Whitespace-only text is not treated as empty here; it fails IsValid instead.
            return text == null || text == String.Empty;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void TextBox_TextChanging(object sender, EventArgs e)
        {
            if (IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = GetDefaultText();
            }
            else if (!IsValid(textBox.Text))
            {
                textBox.Text = GetDefaultText();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Hit-testing uses Cursor.Position converted to client coordinates rather than
            // e.Location. With the default areas, a point at y 14 is only in the up area and a
            // point at y 15 is only in the down area.
            if (m_rcUpButton.Contains(this.PointToClient(Cursor.Position)))
            {
                // Empty or unparsable text resets to "0" instead of stepping; valid text moves by
                // one.
                if (IsNullOrEmpty(textBox.Text))
                {
                    textBox.Text = GetDefaultText();
                }
                else if (IsValid(textBox.Text))
                {
                    IncreaseValue();
                }
                else
                {
                    textBox.Text = GetDefaultText();
                }
            }
            if (m_rcDownButton.Contains(this.PointToClient(Cursor.Position)))
            {
                if (IsNullOrEmpty(textBox.Text))
                {
                    textBox.Text = GetDefaultText();
                }
                else if (IsValid(textBox.Text))
                {
                    DecreaseValue();
                }
                else
                {
                    textBox.Text = GetDefaultText();
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Entering one area clears the other flag, so at most one arrow is shaded at a time.
            if (m_rcUpButton.Contains(this.PointToClient(Cursor.Position)))
            {
                this.m_blnIsMouseDown = false;
                this.m_blnIsMouseHovering = true;
            }
            else
            {
                this.m_blnIsMouseHovering = false;
            }

            if (m_rcDownButton.Contains(this.PointToClient(Cursor.Position)))
            {
                this.m_blnIsMouseHovering = false;
                this.m_blnIsMouseDown = true;
            }
            else
            {
                this.m_blnIsMouseDown = false;
            }
            // Repaints on every move so that the shading follows the flags.
            Invalidate();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ResetMouseButtonStates()
        {
            // Clears both highlight flags and repaints, which removes any shading.
            this.m_blnIsMouseHovering = false;
            this.m_blnIsMouseDown = false;
            this.Invalidate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleMouseNotMoving(object sender, EventArgs e)
        {
            // Clears the highlights when the pointer enters the parent, then runs the base leave
            // handling.
            this.ResetMouseButtonStates();
            base.OnLeave(e);
        }
        #endregion

        #region Override Default Functions

        /// <summary>
        /// Leaving, losing mouse capture and losing focus all clear the highlight flags before the
        /// base handling runs, so no arrow stays shaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnLeave(EventArgs e)
        {
            this.ResetMouseButtonStates();
            base.OnLeave(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            this.ResetMouseButtonStates();
            base.OnMouseCaptureChanged(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnLostFocus(EventArgs e)
        {
            this.ResetMouseButtonStates();
            base.OnLostFocus(e);
        }

        #endregion



        #region Dispose
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit dispose and only if it exists.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Component Designer generated code

        #region init

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            textBox = new ProtectedTextBox();
            SuspendLayout();
            //
            // textBox
            //
            textBox.AutoSize = false;
            textBox.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Regular, GraphicsUnit.Point, 238);
            textBox.Location = new Point(6, 8);
            textBox.Name = "textBox";
            textBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            textBox.Size = new Size(88, 17);
            textBox.TabIndex = 1;
            textBox.BorderStyle = BorderStyle.None;

            textBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);

            //
            // NumericUpDownEx
            //
            Controls.Add(textBox);
            Name = "NumericUpDownEx";
            Size = new Size(113, 32);
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion init



        #region static constructor
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static NumericInputBox()
        {
            // Creates the single key shared by every instance's ValueChanged list.
            EventValueChanged = new object();
        }


        #endregion static constructor

        #endregion Component Designer generated code
    }
}
