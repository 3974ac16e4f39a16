using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using mesh;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace mesh.tests
{
	/// <summary>
	/// Opens Form1 as Main does and reaches its handlers and controls. The tests run as
	/// tests.exe, so Form1 keeps its settings in tests.exe.config and its lists beside it.
	/// </summary>
	static class Helpers
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

		public static Form1 Open(bool fresh = true)
		{
			if (fresh)
				foreach (string name in new string[] { "computers.txt", "guardian.txt", "netflow.txt", "wakeup.txt", "monitor.dat" })
					File.Delete(Path.Combine(Dir, name));
			// A new start reads the settings file again: Mono's RefreshSection doesn't, so its
			// cached configuration is dropped.
			object system = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			system.GetType().GetField("cfg", Any).SetValue(system, null);
			Form1 form = new Form1();
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static T Get<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, Any).GetValue(o);
		}

		public static object Call(object o, string method, params object[] args)
		{
			return o.GetType().GetMethod(method, Any).Invoke(o, args);
		}

		// A handler wired to a control's event, called as the event calls it.
		public static void Click(object o, string handler)
		{
			Call(o, handler, null, EventArgs.Empty);
		}

		// A left click on a grid cell, through the grid's own mouse handling.
		public static void ClickCell(SourceGrid2.Grid grid, int row, int column)
		{
			System.Drawing.Rectangle r = grid.CellRectangle(row, column);
			MouseEventArgs m = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
			typeof(Control).GetMethod("OnMouseDown", Any).Invoke(grid, new object[] { m });
			typeof(Control).GetMethod("OnClick", Any).Invoke(grid, new object[] { m });
		}

		public static bool WaitFor(Func<bool> condition, int ms = 15000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!condition())
			{
				if (DateTime.Now > end) return false;
				Application.DoEvents();
				Thread.Sleep(50);
			}
			return true;
		}
	}
}
