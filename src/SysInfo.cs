using System;
using System.Management;
using System.Windows.Forms;

namespace mesh
{
	/// <summary>
	/// The "SysInfo" page: every property of the selected machine's operating system and
	/// computer system, as name and value.
	/// </summary>
	public class SysInfo : System.Windows.Forms.UserControl
	{
		public bool Loaded = false;
		public string Computer = ".";
		public ConnectionOptions Options = new ConnectionOptions();
		private ListView listView;

		public SysInfo()
		{
			listView = new ListView();
			listView.Columns.Add("Property", 200, HorizontalAlignment.Left);
			listView.Columns.Add("Value", 300, HorizontalAlignment.Left);
			listView.Dock = DockStyle.Fill;
			listView.FullRowSelect = true;
			listView.View = View.Details;
			this.Controls.Add(listView);
		}

		/// <summary>
		/// new hides Control.Refresh, so a call through a Control reference repaints instead of
		/// querying.
		/// </summary>
		public new void Refresh()
		{
			listView.Items.Clear();
			try
			{
				ManagementScope scope = new ManagementScope("\\\\" + Computer + "\\root\\cimv2", Options);
				foreach (string what in new string[] { "Win32_OperatingSystem", "Win32_ComputerSystem" })
				{
					foreach (ManagementObject mo in new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM " + what)).Get())
					{
						foreach (PropertyData property in mo.Properties)
						{
							// String arrays are joined with commas; a null value shows as an empty
							// string.
							string value = property.Value is string[] ? String.Join(", ", (string[])property.Value) : Convert.ToString(property.Value);
							listView.Items.Add(new ListViewItem(new string[] { property.Name, value }));
						}
					}
				}
				// Reached only when both classes were listed; on error the rows so far stay,
				// followed by the Error row.
				Loaded = true;
			}
			catch (Exception er)
			{
				listView.Items.Add(new ListViewItem(new string[] { "Error", er.Message }));
			}
		}
	}
}
