using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Management;
using System.Net.NetworkInformation;
using SourceGrid2;
using SourceGrid2.Cells;
using SourceGrid2.Cells.Real;
using Button = SourceGrid2.Cells.Real.Button;
using CheckBox = SourceGrid2.Cells.Real.CheckBox;

namespace mesh
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Notices waiting for the notifier; Zapper and ipmonitor add to it from their threads.
		/// </summary>
		public System.Collections.ArrayList messages4notifier = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList());
		private string docName;
		private XmlNode node;
		private const int WM_QUERYENDSESSION = 0x11;
		private bool endSessionPending = false;
		private bool get_cpuLoad_running = false;
		private bool get_memLoad_running = false;
		private bool get_hddLoad_running = false;
		// last byte counters read for each NetFlow row, by the row's Received and Sent cells
		private Dictionary<CellBase, long> oldReceived = new Dictionary<CellBase, long>();
		private Dictionary<CellBase, long> oldSent = new Dictionary<CellBase, long>();

		#region Lists storage
		// Each list is kept in a text file beside mesh.exe.config, a row a line and the cells
		// separated by tabs.
		private string[][] ReadList(string name)
		{
			string fileName = Application.StartupPath + "\\" + name;
			// No file yet gives an empty list, so the first run starts with empty grids.
			if (!File.Exists(fileName)) return new string[0][];
			string[] lines = File.ReadAllLines(fileName);
			string[][] rows = new string[lines.Length][];
			for (int i = 0; i < lines.Length; i++)
				rows[i] = lines[i].Split('\t');
			return rows;
		}

		private void WriteList(string name, Grid grid, params int[] columns)
		{
			StreamWriter sw = new StreamWriter(Application.StartupPath + "\\" + name);
			// Row 0, the header, is not written; the columns must be given in the order the
			// matching Load method reads them back.
			for (int i = 1; i < grid.RowsCount; i++)
			{
				string[] cells = new string[columns.Length];
				for (int c = 0; c < columns.Length; c++)
					cells[c] = grid[i, columns[c]].Value.ToString();
				sw.WriteLine(String.Join("\t", cells));
			}
			sw.Close();
		}

		// The grid's rows as they stand, taken on the window's thread, where rows are added and
		// removed; row 0, the header, is left null so that the row numbers are the grid's.
		private CellBase[][] RowsOf(Grid grid)
		{
			CellBase[][] rows = null;
			Invoke(new MethodInvoker(delegate {
				rows = new CellBase[grid.RowsCount][];
				for (int r = 1; r < rows.Length; r++)
				{
					rows[r] = new CellBase[grid.ColumnsCount];
					for (int c = 0; c < rows[r].Length; c++)
						rows[r][c] = grid[r, c];
				}
			}));
			return rows;
		}

		private void LoadComputersList()
		{
			foreach (string[] row in ReadList("computers.txt"))
				AddComputer(row[0], row[1], row[2]);
		}

		private void WriteComputersList()
		{
			WriteList("computers.txt", gridComputers, 1, 2, 3);
		}

		private void LoadGuardianList()
		{
			foreach (string[] row in ReadList("guardian.txt"))
			{
				int r = gridList.RowsCount;
				gridList.Rows.Insert(r);
				gridList[r,0] = new Cell(row[0]);
				gridList[r,1] = new Cell(row[1]);
				gridList[r,2] = new CheckBox(row[2] == "True");
				gridList[r,3] = new Button("Remove",new PositionEventHandler(Click_Remove));
			}
		}

		private void WriteGuardianList()
		{
			// The check box's value is written as True or False, which LoadGuardianList turns back
			// into a bool by comparing with "True".
			WriteList("guardian.txt", gridList, 0, 1, 2);
		}

		private void LoadNetFlowList()
		{
			foreach (string[] row in ReadList("netflow.txt"))
			{
				int r = grid2.RowsCount;
				grid2.Rows.Insert(r);
				grid2[r,0] = new Cell(row[0]);
				grid2[r,1] = new Cell(row[1]);
				grid2[r,2] = new Cell("?");
				grid2[r,3] = new Cell("?");
				grid2[r,4] = new Cell("?");
				grid2[r,5] = new Button("Remove",new PositionEventHandler(Click_Remove2));
			}
		}

		private void WriteNetFlowList()
		{
			// Only columns 0 and 1 are kept; columns 2 to 4 start as "?" on each load.
			WriteList("netflow.txt", grid2, 0, 1);
		}

		private void LoadWakeUpList()
		{
			foreach (string[] row in ReadList("wakeup.txt"))
			{
				int r = grid3.RowsCount;
				grid3.Rows.Insert(r);
				grid3[r,0] = new Button("WakeUp", new PositionEventHandler(WakeUpComputer));
				grid3[r,1] = new Cell(row[0]);
				grid3[r,2] = new Cell(row[1]);
				grid3[r,3] = new Cell(row[2]);
				grid3[r,4] = new Button("Remove", new PositionEventHandler(Click_Remove3));
			}
		}

		private void WriteWakeUpList()
		{
			WriteList("wakeup.txt", grid3, 1, 2, 3);
		}
		#endregion

		#region Computers
		private void AddComputer(string ip, string name, string ping)
		{
			int r = gridComputers.RowsCount;
			gridComputers.Rows.Insert(r);
			gridComputers[r,0] = new Button("Info", new PositionEventHandler(SelectComputer));
			gridComputers[r,1] = new Cell(ip);
			gridComputers[r,2] = new Cell(name);
			gridComputers[r,3] = new Cell(ping);
		}

		private void btnScan_Click(object sender, System.EventArgs e)
		{
			System.Threading.Thread thdTemp = new System.Threading.Thread(new System.Threading.ThreadStart(ScanComputers));
			thdTemp.Name = "Scan1";
			thdTemp.Start();
		}

		/// <summary>
		/// Pings tbMain's prefix with every host number from tbBegin to tbEnd and lists the
		/// machines that answer.
		/// </summary>
		public void ScanComputers()
		{
			// Bad numbers in tbBegin or tbEnd, or an exception from Ping.Send, end the whole scan
			// with its message; rows found so far stay.
			try
			{
				int from = Convert.ToInt32(tbBegin.Text);
				int to = Convert.ToInt32(tbEnd.Text);
				Ping ping = new Ping();
				for (int n = from; n <= to; n++)
				{
					string ip = tbMain.Text + n;
					sbpLabel.Text = "Scanning " + ip + "...";
					// Each silent host costs the full 500 ms timeout, so a range of 1 to 254 with
					// no answers takes about two minutes.
					PingReply reply = ping.Send(ip, 500);
					if (reply.Status != IPStatus.Success) continue;
					// A failed reverse lookup leaves the address as the name.
					string name = ip;
					try
					{
						name = System.Net.Dns.GetHostEntry(ip).HostName;
					}
					catch (Exception) { }
					Invoke(new MethodInvoker(delegate { AddComputer(ip, name, reply.RoundtripTime + " ms"); }));
				}
				sbpLabel.Text = "Scan done.";
			}
			catch (Exception er)
			{
				sbpLabel.Text = er.Message;
			}
		}

		private void SelectComputer(object sender, PositionEventArgs e)
		{
			string ip = gridComputers[e.Position.Row, 1].Value.ToString();
			label3.Text = ip;
			cbFixedDisks.Items.Clear();
			cbFixedDisks2.Items.Clear();
			foreach (string disk in GetFixedDisks(ip))
			{
				if (disk == null) continue;
				cbFixedDisks.Items.Add(disk);
				cbFixedDisks2.Items.Add(disk);
			}
			// Setting SelectedIndex on an empty list throws, so it is set only when a disk was
			// found; both lists hold the same items.
			if (cbFixedDisks.Items.Count > 0)
			{
				cbFixedDisks.SelectedIndex = 0;
				cbFixedDisks2.SelectedIndex = 0;
			}
			sysInfo.Computer = ip;
			sysInfo.Options = Options();
			// SysInfo.Refresh sets Loaded back to true only after both of its queries succeed.
			sysInfo.Loaded = false;
		}
		#endregion

		#region Computer Info
		private ConnectionOptions Options()
		{
			ConnectionOptions options = new ConnectionOptions();
			// With cbAuth checked no user name is set, so WMI connects as the account running this
			// program.
			if (!cbAuth.Checked)
			{
				options.Username = tbUser.Text;
				options.Password = tbPass.Text;
			}
			return options;
		}

		private ManagementObjectCollection Query(string computer, string what)
		{
			ManagementScope scope = new ManagementScope("\\\\" + computer + "\\root\\cimv2", Options());
			return new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM " + what)).Get();
		}

		private void get_services(string computer)
		{
			// A null property makes ToString throw, which ends the listing with the rows added so
			// far.
			foreach (ManagementObject mo in Query(computer, "Win32_Service"))
				listView1.Items.Add(new ListViewItem(new string[] { mo["Name"].ToString(), mo["State"].ToString(), mo["StartMode"].ToString() }));
		}

		private void get_processes(string computer)
		{
			foreach (ManagementObject mo in Query(computer, "Win32_Process"))
				listView2.Items.Add(new ListViewItem(new string[] { mo["Name"].ToString(), mo["ProcessId"].ToString() }));
		}

		private void get_software(string computer)
		{
			foreach (ManagementObject mo in Query(computer, "Win32_Product"))
				listView3.Items.Add(new ListViewItem(new string[] { mo["Name"].ToString(), mo["Version"].ToString(), mo["Vendor"].ToString() }));
		}

		/// <summary>
		/// "OK" when the machine answers a WMI query, else the error's message.
		/// </summary>
		private string HasWMI(string computer)
		{
			try
			{
				Query(computer, "Win32_ComputerSystem");
				return "OK";
			}
			catch (Exception er)
			{
				return er.Message;
			}
		}

		/// <summary>
		/// The machine's total memory in MB.
		/// </summary>
		private string get_remote_mem(string computer)
		{
			// TotalPhysicalMemory is in bytes: 8589934592 / 1048576 gives 8192. Only the first
			// instance is read; none gives "0".
			foreach (ManagementObject mo in Query(computer, "Win32_ComputerSystem"))
				return (Convert.ToUInt64(mo["TotalPhysicalMemory"]) / (1024*1024)).ToString();
			return "0";
		}

		private string get_computername(string computer)
		{
			foreach (ManagementObject mo in Query(computer, "Win32_ComputerSystem"))
				return mo["Name"].ToString();
			return "";
		}
		#endregion
	}
}
