/*
 * Drives the main window as a user would, through reflection. Each test builds a Form1 with Open,
 * sets controls by field name, calls the wired handlers directly, then checks grids, log boxes and
 * the settings file. Tests that span a restart close with rbExit ticked and open again, passing
 * false where the saved lists must survive. Work started by timer ticks finishes in the
 * background, so results are awaited with WaitFor, which pumps messages meanwhile. Two helpers at
 * the end read and generate traffic on lo through /proc/net/dev and a local TCP pair.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using SourceGrid2;
using Xunit;
using static mesh.tests.Helpers;

namespace mesh.tests
{
	public class FormTests
	{
		[Fact]
		public void StartShowsEveryTabWithTheMonitorAndZapperInTheirPages()
		{
			using (Form1 form = Open())
			{
				TabControl tabs = Get<TabControl>(form, "tabControl1");
				// Other tests rely on this order: index 4 is Monitor, 5 is Zapper and 6 is
				// Settings.
				Assert.Equal(new string[] { "Computers", "NetFlow", "Guardian", "WakeUp", "Monitor", "Zapper", "Settings", "About" },
					tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
				Assert.IsType<ipmonitor>(Get<TabPage>(form, "tabPage13").Controls[0]);
				Assert.IsType<Zapper>(Get<TabPage>(form, "tabPage2").Controls[0]);
				// Row 0 of the Guardian grid is its header, so data rows start at 1, as every
				// other grid index in these tests assumes.
				Assert.Equal("Skip", Get<Grid>(form, "gridList")[0, 2].Value);
			}
		}

		[Fact]
		public void SettingsNodesShowTheirPanels()
		{
			using (Form1 form = Open())
			{
				// A WinForms control reports Visible as false while a parent is hidden, so the
				// Settings tab is selected before the panels are checked.
				Get<TabControl>(form, "tabControl1").SelectedIndex = 6;
				TreeView tree = Get<TreeView>(form, "treeView1");
				// The first node shows two panels together; moving to the second node must also
				// hide them.
				tree.SelectedNode = tree.Nodes[0];
				Assert.True(Get<Panel>(form, "pnlBehavior").Visible && Get<Panel>(form, "pnlRemoteAccess").Visible);
				tree.SelectedNode = tree.Nodes[1];
				Assert.True(Get<Panel>(form, "pnlGuardian").Visible);
				Assert.False(Get<Panel>(form, "pnlBehavior").Visible);
			}
		}

		[Fact]
		public void ClosingWithExitSavesTheSettingsAndTheNextStartShowsThem()
		{
			using (Form1 form = Open())
			{
				Get<TextBox>(form, "tbPass").Text = "s3cret";
				Get<TextBox>(form, "tbMain").Text = "10.1.1.";
				Get<NumericUpDown>(form, "nudGuardian").Value = 45;
				Get<RadioButton>(form, "rbExit").Checked = true;
				form.Close();
			}
			// The test host runs as tests.exe, so Form1 writes its settings to tests.exe.config.
			// The password must come back on the next start, but it must not appear there as plain
			// text.
			string config = File.ReadAllText(Path.Combine(Dir, "tests.exe.config"));
			Assert.Contains("10.1.1.", config);
			Assert.DoesNotContain("s3cret", config);
			using (Form1 form = Open())
			{
				Assert.Equal("s3cret", Get<TextBox>(form, "tbPass").Text);
				Assert.Equal("10.1.1.", Get<TextBox>(form, "tbMain").Text);
				// nudGuardian is in seconds and the timer in milliseconds, so 45 becomes 45000.
				Assert.Equal(45000, Get<Timer>(form, "timer1").Interval);
			}
		}

		[Fact]
		public void ClosingWithTheTrayOptionHidesAndTheTrayMenuShowsAgain()
		{
			using (Form1 form = Open())
			{
				Get<RadioButton>(form, "rbTray").Checked = true;
				// With the tray option, Close leaves the form hidden but not disposed, so the tray
				// menu handlers can show it again.
				form.Close();
				Assert.False(form.Visible);
				Assert.False(form.IsDisposed);
				Click(form, "openMenu_Click");
				Assert.True(form.Visible);
				Click(form, "hideMenu_Click");
				Assert.False(form.Visible);
			}
		}

		[Fact]
		public void GuardianRemoveTakesItsOwnRowAfterRowsWereAddedAbove()
		{
			using (Form1 form = Open())
			{
				Grid grid = Get<Grid>(form, "gridList");
				foreach (string process in new string[] { "a.exe", "b.exe", "c.exe" })
				{
					Get<TextBox>(form, "tbProcess").Text = process;
					// New rows go in at the top, so after a, b and c the rows from 1 down read c,
					// b, a.
					Click(form, "button6_Click");
				}
				// Column 3 of row 2 removes b.exe. The header plus two rows remain, and the
				// neighbouring rows must be untouched even though b's row moved down after it was
				// added.
				ClickCell(grid, 2, 3);
				Assert.Equal(3, grid.RowsCount);
				Assert.Equal("c.exe", grid[1, 1].Value);
				Assert.Equal("a.exe", grid[2, 1].Value);
			}
		}

		[Fact]
		public void GuardianKillsTheListedProcessUnlessSkipIsTicked()
		{
			using (Form1 form = Open())
			{
				// A real process for the Guardian to find; the Guardian list names it sleep.exe.
				Process sleep = Process.Start("sleep", "300");
				Get<ComboBox>(form, "comboBox1").Text = "localhost";
				Get<TextBox>(form, "tbProcess").Text = "sleep.exe";
				Click(form, "button6_Click");
				Grid grid = Get<Grid>(form, "gridList");
				TextBox log = Get<TextBox>(form, "tbLog");

				// The first click ticks Skip on the new row, so the pass must leave sleep running.
				// The second click unticks it, and the pass after that must end it.
				ClickCell(grid, 1, 2);
				Click(form, "timer1_Tick");
				// "ended scanning" marks the end of a pass in the log.
				Assert.True(WaitFor(() => log.Text.Contains("ended scanning")));
				Assert.False(sleep.HasExited);

				// Cleared so that the next wait matches the second pass's line, not the first
				// one's.
				log.Text = "";
				ClickCell(grid, 1, 2);
				Click(form, "timer1_Tick");
				Assert.True(WaitFor(() => log.Text.Contains("ended scanning")));
				Assert.Contains("[sleep.exe/localhost: Successful completion", log.Text);
				Assert.True(sleep.WaitForExit(5000));
			}
		}

		[Fact]
		public void GuardianNetFlowAndSensorThreadsWriteTheirBoxesOnTheWindowsThread()
		{
			using (Form1 form = Open())
			{
				// Any TextChanged raised off the window's thread appends that box's name, so an
				// empty string at the end means every write was marshalled.
				int ui = System.Threading.Thread.CurrentThread.ManagedThreadId;
				string offThread = "";
				foreach (string box in new string[] { "tbLog", "tbLog2", "tbHWcpu" })
					Get<TextBox>(form, box).TextChanged += delegate { if (System.Threading.Thread.CurrentThread.ManagedThreadId != ui) offThread += box + " "; };
				Get<ComboBox>(form, "comboBox1").Text = "localhost";
				Get<TextBox>(form, "tbProcess").Text = "nosuchprocess.exe";
				Click(form, "button6_Click");
				Get<ComboBox>(form, "comboBox2").Text = "localhost";
				Get<ComboBox>(form, "comboBox3").Text = "lo";
				Click(form, "button11_Click");
				// label3 is given the loopback address before the hardware sensor timer runs.
				Get<Label>(form, "label3").Text = "127.0.0.1";

				Click(form, "timer1_Tick");
				Click(form, "timer2_Tick");
				Click(form, "hwSensorsTimer_Tick");
				// All three ticks start background work, so the test waits until each of the three
				// boxes has output.
				Assert.True(WaitFor(() => Get<TextBox>(form, "tbLog").Text.Contains("ended scanning")
					&& Get<TextBox>(form, "tbLog2").Text.Contains("Network data collected.") && Get<TextBox>(form, "tbHWcpu").Text != ""));
				Assert.Equal("", offThread);
			}
		}

		[Fact]
		public void AMachineThatIsNotThereGivesTheRpcMessage()
		{
			using (Form1 form = Open())
			{
				// An unreachable host makes KillProcess log the RPC message instead of throwing.
				form.KillProcess("nosuchhost", "sleep.exe");
				Assert.Contains("The RPC server is unavailable.", Get<TextBox>(form, "tbLog").Text);
			}
		}

		[Fact]
		public void NetFlowShowsTheTrafficOfAnInterface()
		{
			using (Form1 form = Open())
			{
				Get<ComboBox>(form, "comboBox2").Text = "localhost";
				// button12_Click lists the interfaces of the machine named in comboBox2 into
				// comboBox3.
				Click(form, "button12_Click");
				ComboBox interfaces = Get<ComboBox>(form, "comboBox3");
				Assert.Contains("lo", interfaces.Items.Cast<object>().Select(i => i.ToString()));
				interfaces.Text = "lo";
				Click(form, "button11_Click");
				// lo's 32-bit counters are brought into their upper half, past the range of an int.
				long wrap = 1L << 32;
				// The sum is the distance to 3·2^30 modulo 2^32. For example, with 5,000,000,000
				// bytes received the counter reads 705,032,704, so 2,516,192,768 bytes are sent.
				// Adding wrap before the last modulo keeps the result from going negative when the
				// counter is already past the target. Sends are whole 64 KB chunks, so the counter
				// lands at or just past 3·2^30.
				SendOverLoopback((3 * (1L << 30) - LoopbackReceived() % wrap + wrap) % wrap);
				Get<NumericUpDown>(form, "nudNetFlow").Value = 1;
				Click(form, "button9_Click");
				TextBox log = Get<TextBox>(form, "tbLog2");

				// The first tick takes a baseline. The 20 MB sent next gives the second tick a
				// rate to show in row 1, column 3 of grid2.
				Click(form, "timer2_Tick");
				Assert.True(WaitFor(() => log.Text.Contains("Network data collected.")));
				SendOverLoopback(20 * 1024 * 1024);
				log.Text = "";
				Click(form, "timer2_Tick");
				Assert.True(WaitFor(() => log.Text.Contains("Network data collected.")));
				string received = Get<Grid>(form, "grid2")[1, 3].Value.ToString();
				// The rate must still come out positive once the counter is past the range of an
				// int.
				Assert.True(int.Parse(received.Replace(" KB/s", "")) > 0, received);
			}
		}

		/// <summary>
		/// Reads lo's received byte count, the first number after "lo:" in /proc/net/dev.
		/// </summary>
		static long LoopbackReceived()
		{
			string line = File.ReadAllLines("/proc/net/dev").First(l => l.Trim().StartsWith("lo:"));
			return long.Parse(line.Split(':')[1].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[0]);
		}

		/// <summary>
		/// Pushes the given byte count through a fresh loopback connection and reads on the
		/// accepted socket between writes. A count of 0 or less sends nothing.
		/// </summary>
		static void SendOverLoopback(long bytes)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			TcpClient client = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
			Socket server = listener.AcceptSocket();
			byte[] buffer = new byte[65536];
			// Whole chunks are sent and the last one is not trimmed: 20·1024·1024 bytes is exactly
			// 320 writes of 65536.
			for (long sent = 0; sent < bytes; sent += buffer.Length)
			{
				client.GetStream().Write(buffer, 0, buffer.Length);
				server.Receive(buffer);
			}
			client.Close();
			server.Close();
			listener.Stop();
		}

		[Fact]
		public void WakeUpLooksUpTheMacAndSendsTheMagicPacket()
		{
			using (Form1 form = Open())
			using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 9)))
			{
				Get<TextBox>(form, "tbWUcomputer").Text = "localhost";
				Click(form, "button13_Click_1");
				string mac = Get<TextBox>(form, "tbWUmac").Text;
				Assert.Matches("^([0-9A-F]{2}:){5}[0-9A-F]{2}$", mac);
				Grid grid = Get<Grid>(form, "grid3");
				Assert.Equal(mac, grid[1, 3].Value);

				ClickCell(grid, 1, 0);
				IPEndPoint from = null;
				listener.Client.ReceiveTimeout = 5000;
				byte[] packet = listener.Receive(ref from);
				// A magic packet is 6 bytes of 0xFF followed by 16 copies of the MAC. That makes 6
				// + 96 = 102 bytes, with the last copy at offset 96.
				Assert.Equal(102, packet.Length);
				Assert.Equal(mac.Replace(":", ""), BitConverter.ToString(packet, 96, 6).Replace("-", ""));

				// A machine whose lookup fails gets no row with the MAC of the one before.
				Get<TextBox>(form, "tbWUcomputer").Text = "nosuchhost";
				Get<TextBox>(form, "tbWUip").Text = "";
				Click(form, "button13_Click_1");
				// The header plus the localhost row, so the failed lookup added nothing.
				Assert.Equal(2, grid.RowsCount);
			}
		}

		[Fact]
		public void ListsAreThereAgainAfterARestart()
		{
			using (Form1 form = Open())
			{
				Get<TextBox>(form, "tbProcess").Text = "sleep.exe";
				Click(form, "button6_Click");
				// Ticks Skip, so after the restart the row must read true.
				ClickCell(Get<Grid>(form, "gridList"), 1, 2);
				Get<ComboBox>(form, "comboBox2").Text = "localhost";
				Get<ComboBox>(form, "comboBox3").Text = "lo";
				Click(form, "button11_Click");
				Get<TextBox>(form, "tbWUcomputer").Text = "localhost";
				Click(form, "button13_Click_1");
				Get<TextBox>(form, "tbMain").Text = "127.0.0.";
				Get<TextBox>(form, "tbBegin").Text = "1";
				Get<TextBox>(form, "tbEnd").Text = "1";
				// A range of 1 to 1 under 127.0.0. scans the single address 127.0.0.1.
				Call(form, "ScanComputers");
				Get<RadioButton>(form, "rbExit").Checked = true;
				form.Close();
			}
			// false keeps the list files that the first run saved, so the restart has to read
			// them.
			using (Form1 form = Open(false))
			{
				Grid guardian = Get<Grid>(form, "gridList");
				Assert.Equal("sleep.exe", guardian[1, 1].Value);
				Assert.Equal(true, guardian[1, 2].Value);
				Assert.Equal("lo", Get<Grid>(form, "grid2")[1, 1].Value);
				Assert.Equal("localhost", Get<Grid>(form, "grid3")[1, 1].Value);
				Grid computers = Get<Grid>(form, "gridComputers");
				Assert.Equal("127.0.0.1", computers[1, 1].Value);
				Click(form, "menuItem10_Click");
				// After menuItem10_Click only the header row is left.
				Assert.Equal(1, computers.RowsCount);
			}
		}

		[Fact]
		public void NoticesGoToTheNotifierAndItsCloseBoxHidesIt()
		{
			using (Form1 form = Open())
			{
				Form notifier = Get<Form>(form, "taskbarNotifier2");
				Click(form, "button7_Click");
				// The notifier shows from a timer, so the test waits for it.
				Assert.True(WaitFor(() => notifier.Visible));
				Click(form, "CloseClick");
				Assert.False(notifier.Visible);
				form.messages4notifier.Add("Refused 127.0.0.1!");
				Click(form, "timerNotifier_Tick");
				// The tick drains messages4notifier into the notifier and shows it.
				Assert.Empty(form.messages4notifier);
				Assert.True(notifier.Visible);
				Click(form, "button7_Click");
			}
		}
	}
}
