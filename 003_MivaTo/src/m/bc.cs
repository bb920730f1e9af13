/*
 * Tracks and draws a mouse-made selection on a form. The form must feed mouse events in order:
 * OnMouseDown hit-tests the press to choose a drag mode, OnMouseMove rebuilds the selection from
 * the offset since the press, and OnMouseUp ends the drag. Draw and HitTest both use the eight
 * squares from GetHandles, so what is drawn matches what can be grabbed. Between drags, moving the
 * mouse only updates the cursor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MivaTo;
using Startup2;

namespace m;

/// <summary>
/// A selection rectangle drawn with the mouse on a picture: dragging outside it draws a new one,
/// dragging inside it moves it, dragging one of its eight handles resizes it. ahd is the
/// selection, ahg and ahh its first and second corner.
/// </summary>
internal class bc
{
	/// <summary>
	/// Handles are centred on the selection's edges, so half of each, 3 pixels, lies outside the
	/// selection.
	/// </summary>
	private const int HandleSize = 6;

	public Rectangle ahd;
	public Point ahg;
	public Point ahh;

	/// <summary>
	/// Used only to set the cursor.
	/// </summary>
	private readonly Form form;
	/// <summary>The drag in progress: none, a new rectangle, a move, or the handle being dragged.</summary>
	private Drag drag;
	/// <summary>
	/// dragStart and dragRectangle record the press point and the selection as it was then. Every
	/// move is measured from them rather than from the previous move, so offsets never accumulate
	/// drift.
	/// </summary>
	private Point dragStart;
	private Rectangle dragRectangle;

	private enum Drag { None, New, Move, TopLeft, TopRight, BottomLeft, BottomRight, Top, Bottom, Left, Right }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bc(Form form)
	{
		Probes.Touch();
		this.form = form;
	}

	public void OnMouseDown(MouseEventArgs e)
	{
		// A right or middle press leaves the selection and the drag mode untouched.
		if (e.Button != MouseButtons.Left)
		{
			return;
		}
		dragStart = e.Location;
		dragRectangle = ahd;
		drag = HitTest(e.Location);
		// A press outside the selection and its handles starts a new rectangle anchored at the
		// press point and drops the old one.
		if (drag == Drag.None)
		{
			drag = Drag.New;
			ahg = e.Location;
			ahh = e.Location;
			ahd = Rectangle.Empty;
		}
	}

	public void OnMouseMove(MouseEventArgs e)
	{
		if (drag == Drag.None)
		{
			form.Cursor = GetCursor(HitTest(e.Location));
			return;
		}
		// The offset is measured from the press point: a press at (10,10) with the mouse now at
		// (25,4) gives dx 15 and dy -6.
		int dx = e.X - dragStart.X;
		int dy = e.Y - dragStart.Y;
		Rectangle r = dragRectangle;
		switch (drag)
		{
			// New returns early because it builds the rectangle from its two corners.
			// dragRectangle still holds the discarded selection.
			case Drag.New:
				ahh = e.Location;
				ahd = Rectangle.FromLTRB(Math.Min(ahg.X, ahh.X), Math.Min(ahg.Y, ahh.Y), Math.Max(ahg.X, ahh.X), Math.Max(ahg.Y, ahh.Y));
				return;
			case Drag.Move:
				r.Offset(dx, dy);
				break;
			// Corner handles move two edges, edge handles one, and all start from dragRectangle.
			case Drag.TopLeft:
				r = Rectangle.FromLTRB(r.Left + dx, r.Top + dy, r.Right, r.Bottom);
				break;
			case Drag.TopRight:
				r = Rectangle.FromLTRB(r.Left, r.Top + dy, r.Right + dx, r.Bottom);
				break;
			case Drag.BottomLeft:
				r = Rectangle.FromLTRB(r.Left + dx, r.Top, r.Right, r.Bottom + dy);
				break;
			case Drag.BottomRight:
				r = Rectangle.FromLTRB(r.Left, r.Top, r.Right + dx, r.Bottom + dy);
				break;
			case Drag.Top:
				r = Rectangle.FromLTRB(r.Left, r.Top + dy, r.Right, r.Bottom);
				break;
			case Drag.Bottom:
				r = Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom + dy);
				break;
			case Drag.Left:
				r = Rectangle.FromLTRB(r.Left + dx, r.Top, r.Right, r.Bottom);
				break;
			case Drag.Right:
				r = Rectangle.FromLTRB(r.Left, r.Top, r.Right + dx, r.Bottom);
				break;
		}
		// Dragging an edge past the opposite one gives negative size, and min and max flip it
		// back. Left dragged from 10 to 60 against Right at 50 gives left 50 and right 60.
		ahd = Rectangle.FromLTRB(Math.Min(r.Left, r.Right), Math.Min(r.Top, r.Bottom), Math.Max(r.Left, r.Right), Math.Max(r.Top, r.Bottom));
		// Both corners are refreshed so that ahg and ahh always agree with ahd after any drag.
		ahg = ahd.Location;
		ahh = new Point(ahd.Right, ahd.Bottom);
	}

	public void OnMouseUp(MouseEventArgs e)
	{
		// Any button release ends the drag, though only a left press starts one.
		drag = Drag.None;
		form.Cursor = Cursors.Default;
	}

	/// <summary>Draws the selection with its handles; nothing while it is empty.</summary>
	public void Draw(Graphics g, Control control)
	{
		// A click without dragging makes both corners the same point, so the resulting zero-size
		// selection is not drawn.
		if (ahd.Width == 0 || ahd.Height == 0)
		{
			return;
		}
		using (Pen pen = new Pen(Color.Red, 1))
		{
			pen.DashStyle = DashStyle.Dash;
			g.DrawRectangle(pen, ahd);
		}
		SelectionRecs handles = GetHandles();
		foreach (Rectangle handle in new[] { handles.topLeft, handles.topRight, handles.bottomLeft, handles.bottomRight, handles.top, handles.bottom, handles.left, handles.right })
		{
			g.FillRectangle(Brushes.White, handle);
			g.DrawRectangle(Pens.Red, handle);
		}
	}

	private SelectionRecs GetHandles()
	{
		int half = HandleSize / 2;
		// Centring example: left 20 and width 40 give midX = 20 + 20 - 3 = 37, so the handle spans
		// 37 to 43.
		int midX = ahd.Left + ahd.Width / 2 - half;
		int midY = ahd.Top + ahd.Height / 2 - half;
		SelectionRecs handles = new SelectionRecs();
		handles.topLeft = new Rectangle(ahd.Left - half, ahd.Top - half, HandleSize, HandleSize);
		handles.topRight = new Rectangle(ahd.Right - half, ahd.Top - half, HandleSize, HandleSize);
		handles.bottomLeft = new Rectangle(ahd.Left - half, ahd.Bottom - half, HandleSize, HandleSize);
		handles.bottomRight = new Rectangle(ahd.Right - half, ahd.Bottom - half, HandleSize, HandleSize);
		handles.top = new Rectangle(midX, ahd.Top - half, HandleSize, HandleSize);
		handles.bottom = new Rectangle(midX, ahd.Bottom - half, HandleSize, HandleSize);
		handles.left = new Rectangle(ahd.Left - half, midY, HandleSize, HandleSize);
		handles.right = new Rectangle(ahd.Right - half, midY, HandleSize, HandleSize);
		return handles;
	}

	private Drag HitTest(Point point)
	{
		// With no selection there is nothing to grab, so every press starts a new rectangle.
		if (ahd.Width == 0 || ahd.Height == 0)
		{
			return Drag.None;
		}
		SelectionRecs handles = GetHandles();
		// Corners are tested before edges, and handles before the interior. On a small selection
		// where handles overlap, the corner wins.
		if (handles.topLeft.Contains(point)) return Drag.TopLeft;
		if (handles.topRight.Contains(point)) return Drag.TopRight;
		if (handles.bottomLeft.Contains(point)) return Drag.BottomLeft;
		if (handles.bottomRight.Contains(point)) return Drag.BottomRight;
		if (handles.top.Contains(point)) return Drag.Top;
		if (handles.bottom.Contains(point)) return Drag.Bottom;
		if (handles.left.Contains(point)) return Drag.Left;
		if (handles.right.Contains(point)) return Drag.Right;
		// Rectangle.Contains excludes the right and bottom edge lines, but the handles on those
		// edges still catch presses there.
		return ahd.Contains(point) ? Drag.Move : Drag.None;
	}

	private static Cursor GetCursor(Drag hit)
	{
		// Opposite corners resize along the same diagonal, so they share a cursor.
		switch (hit)
		{
			case Drag.TopLeft:
			case Drag.BottomRight:
				return Cursors.SizeNWSE;
			case Drag.TopRight:
			case Drag.BottomLeft:
				return Cursors.SizeNESW;
			case Drag.Top:
			case Drag.Bottom:
				return Cursors.SizeNS;
			case Drag.Left:
			case Drag.Right:
				return Cursors.SizeWE;
			case Drag.Move:
				return Cursors.SizeAll;
			default:
				return Cursors.Default;
		}
	}
}
