// Stand-in for the SourceGrid2 grid library: the cells a grid holds, a text cell, a column header,
// a check box and a button.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SourceGrid2.Cells
{
	public class CellBase
	{
		internal Grid Grid;
		object value;

		public CellBase(object value)
		{
			this.value = value;
		}

		// Set from worker threads too: the grid repaints on its own thread.
		public object Value
		{
			get { return value; }
			set
			{
				this.value = value;
				if (Grid != null)
					Grid.Relayout();
			}
		}
		public string DisplayText { get { return value == null ? "" : value.ToString(); } }
		// The cell's current place, found by asking its grid; -1 once removed.
		public Position Position { get { return Grid == null ? new Position(-1, -1) : Grid.Find(this); } }
		public int Row { get { return Position.Row; } }
		public int Column { get { return Position.Column; } }

		internal virtual int PreferredWidth(Font font)
		{
			return TextRenderer.MeasureText(DisplayText, font).Width + 10;
		}

		internal virtual void Draw(Graphics g, Rectangle r)
		{
			TextRenderer.DrawText(g, DisplayText, Grid.Font, Rectangle.Inflate(r, -3, 0), Grid.ForeColor,
				TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
		}

		internal virtual void OnClick()
		{
		}
	}
}

namespace SourceGrid2.Cells.Real
{
	public class Cell : CellBase
	{
		public Cell(object value) : base(value)
		{
		}
	}

	public class ColumnHeader : CellBase
	{
		public ColumnHeader(string text) : base(text)
		{
		}

		internal override void Draw(Graphics g, Rectangle r)
		{
			g.FillRectangle(SystemBrushes.Control, r);
			ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner);
			base.Draw(g, r);
		}
	}

	public class CheckBox : CellBase
	{
		public CheckBox(bool value) : base(value)
		{
		}

		internal override int PreferredWidth(Font font)
		{
			return 24;
		}

		internal override void Draw(Graphics g, Rectangle r)
		{
			Rectangle box = new Rectangle(r.X + (r.Width - 13) / 2, r.Y + (r.Height - 13) / 2, 13, 13);
			ControlPaint.DrawCheckBox(g, box, (bool)Value ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
		}

		internal override void OnClick()
		{
			Value = !(bool)Value;
		}
	}

	public class Button : CellBase
	{
		PositionEventHandler click;

		public Button(string caption, PositionEventHandler click) : base(caption)
		{
			this.click = click;
		}

		internal override int PreferredWidth(Font font)
		{
			return base.PreferredWidth(font) + 8;
		}

		internal override void Draw(Graphics g, Rectangle r)
		{
			r.Inflate(-2, -2);
			ControlPaint.DrawButton(g, r, ButtonState.Normal);
			TextRenderer.DrawText(g, DisplayText, Grid.Font, r, SystemColors.ControlText,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
		}

		internal override void OnClick()
		{
			click(this, new PositionEventArgs(Position));
		}
	}
}
