// Small helpers for the Zapper tab: the Windows version test and a program's icon.
using System;
using System.Drawing;

namespace mesh
{
	public class MyFunctions
	{
		/// <summary>
		/// True from Windows XP (5.1) on, where the TCP table carries the owning process.
		/// </summary>
		public static bool is_xp_os()
		{
			Version v = Environment.OSVersion.Version;
			return v.Major > 5 || (v.Major == 5 && v.Minor >= 1);
		}

		/// <summary>
		/// The file's icon, 32x32 when large else 16x16; the application icon when it has none.
		/// </summary>
		public static Icon GetIcon(string path, bool large)
		{
			Icon icon = null;
			try
			{
				icon = Icon.ExtractAssociatedIcon(path);
			}
			catch
			{
			}
			if(icon == null)
			{
				icon = SystemIcons.Application;
			}
			int size = large ? 32 : 16;
			return new Icon(icon, size, size);
		}
	}
}
