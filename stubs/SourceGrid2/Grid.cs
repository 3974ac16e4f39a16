// Stand-in for the SourceGrid2 grid library: a small self-drawn grid control holding rows of cells
// (text, column headers, check boxes, buttons), scrolling when the rows do not fit.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid2.Cells;

namespace SourceGrid2
{
	public struct Position
	{
		public Position(int row, int column)
		{
			Row = row;
			Column = column;
		}
		public int Row { get; }
		public int Column { get; }
	}

	public class PositionEventArgs : EventArgs
	{
		public PositionEventArgs(Position position)
		{
			Position = position;
		}
		public Position Position { get; }
	}

	public delegate void PositionEventHandler(object sender, PositionEventArgs e);

	public class GridRows
	{
		Grid grid;
		internal GridRows(Grid g)
		{
			grid = g;
		}
		public void Insert(int row)
		{
			grid.rows.Insert(row, new CellBase[grid.ColumnsCount]);
			grid.Relayout();
		}
		public void Remove(int row)
		{
			grid.rows.RemoveAt(row);
			grid.Relayout();
		}
		public void RemoveRange(int first, int count)
		{
			grid.rows.RemoveRange(first, count);
			grid.Relayout();
		}
	}

	public class Grid : Panel
	{
		internal List<CellBase[]> rows = new List<CellBase[]>();
		int[] widths = new int[0];	// each column's width from its contents, before stretching
		CellBase mouseCell;

		public Grid()
		{
			Rows = new GridRows(this);
			BackColor = SystemColors.Window;
			BorderStyle = BorderStyle.FixedSingle;
			AutoScroll = true;
			DoubleBuffered = true;
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public GridRows Rows { get; }
		public int RowsCount { get { return rows.Count; } }
		public int ColumnsCount
		{
			get { return widths.Length; }
			set { widths = new int[value]; }
		}
		public int AutoSizeMinHeight { get; set; }
		public bool AutoStretchColumnsToFitWidth { get; set; }
		int RowHeight { get { return Math.Max(AutoSizeMinHeight, Font.Height) + 6; } }

		public CellBase this[int row, int column]
		{
			get { return rows[row][column]; }
			set
			{
				rows[row][column] = value;
				value.Grid = this;
				widths[column] = Math.Max(widths[column], value.PreferredWidth(Font));
				Relayout();
			}
		}

		// The cell under the mouse, null when the mouse is on no cell or the cell was removed.
		public CellBase MouseCell
		{
			get { return mouseCell != null && mouseCell.Row >= 0 ? mouseCell : null; }
		}

		internal Position Find(CellBase cell)
		{
			for (int r = 0; r < rows.Count; r++)
				for (int c = 0; c < rows[r].Length; c++)
					if (rows[r][c] == cell)
						return new Position(r, c);
			return new Position(-1, -1);
		}

		// Fits the columns to their contents; with AutoStretchColumnsToFitWidth they also share
		// out whatever width is left.
		public void StretchColumnsToFitWidth()
		{
			for (int c = 0; c < widths.Length; c++)
			{
				widths[c] = 0;
				foreach (CellBase[] r in rows)
					if (r[c] != null)
						widths[c] = Math.Max(widths[c], r[c].PreferredWidth(Font));
			}
			Relayout();
		}

		int ColumnWidth(int c)
		{
			int total = 0;
			foreach (int w in widths)
				total += w;
			int extra = DisplayRectangle.Width - total;
			if (!AutoStretchColumnsToFitWidth || extra <= 0)
				return widths[c];
			return widths[c] + extra / widths.Length + (c < extra % widths.Length ? 1 : 0);
		}

		// A cell's place in client coordinates, scrolling included.
		public Rectangle CellRectangle(int row, int column)
		{
			int x = AutoScrollPosition.X;
			for (int c = 0; c < column; c++)
				x += ColumnWidth(c);
			return new Rectangle(x, AutoScrollPosition.Y + row * RowHeight, ColumnWidth(column), RowHeight);
		}

		CellBase CellAt(Point p)
		{
			int y = p.Y - AutoScrollPosition.Y;
			int r = y / RowHeight;
			if (y < 0 || r >= rows.Count)
				return null;
			for (int c = 0; c < widths.Length; c++)
				if (CellRectangle(r, c).Contains(p))
					return rows[r][c];
			return null;
		}

		// Worker threads change rows and cells too: the scroll range is set on the control's own thread.
		internal void Relayout()
		{
			if (InvokeRequired && IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(Relayout));
				return;
			}
			int total = 0;
			foreach (int w in widths)
				total += w;
			Size size = new Size(total, rows.Count * RowHeight);
			if (AutoScrollMinSize != size)
				AutoScrollMinSize = size;
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			mouseCell = CellAt(e.Location);
			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			mouseCell = CellAt(e.Location);
			base.OnMouseDown(e);
		}

		// A left click works the cell under the mouse (ticks a check box, runs a button), then the
		// Click event is raised.
		protected override void OnClick(EventArgs e)
		{
			MouseEventArgs m = e as MouseEventArgs;
			if (MouseCell != null && (m == null || m.Button == MouseButtons.Left))
				MouseCell.OnClick();
			Invalidate();
			base.OnClick(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			CellBase[][] all = rows.ToArray();
			for (int r = 0; r < all.Length; r++)
			{
				for (int c = 0; c < all[r].Length; c++)
				{
					Rectangle rect = CellRectangle(r, c);
					if (!rect.IntersectsWith(e.ClipRectangle))
						continue;
					if (all[r][c] != null)
						all[r][c].Draw(e.Graphics, rect);
					e.Graphics.DrawLine(SystemPens.ControlDark, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
					e.Graphics.DrawLine(SystemPens.ControlDark, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
				}
			}
		}
	}
}
