using System;
using System.Linq;
using System.Windows.Forms;
using SourceGrid2;
using Xunit;
using static mesh.tests.Helpers;

namespace mesh.tests
{
	public class ComputersTests
	{
		// Scans 127.0.0.1 to 127.0.0.2 and selects the first machine with its Info button.
		static Form1 OpenWithLocalhostSelected()
		{
			Form1 form = Open();
			Get<TextBox>(form, "tbMain").Text = "127.0.0.";
			Get<TextBox>(form, "tbBegin").Text = "1";
			Get<TextBox>(form, "tbEnd").Text = "2";
			Click(form, "btnScan_Click");
			Grid grid = Get<Grid>(form, "gridComputers");
			// Three rows are the header row plus one row for each of the two loopback addresses,
			// which both answer.
			Assert.True(WaitFor(() => grid.RowsCount == 3));
			// Row 1 is the first machine and column 0 holds its Info button.
			ClickCell(grid, 1, 0);
			return form;
		}

		[Fact]
		public void ScanListsTheMachinesThatAnswerAndInfoSelectsOne()
		{
			using (Form1 form = OpenWithLocalhostSelected())
			{
				Grid grid = Get<Grid>(form, "gridComputers");
				Assert.Equal("127.0.0.2", grid[2, 1].Value);
				Assert.NotEqual("", grid[1, 2].Value);
				Assert.EndsWith(" ms", grid[1, 3].Value.ToString());
				Assert.Equal("127.0.0.1", Get<Label>(form, "label3").Text);
				Assert.StartsWith("C: - ", Get<ComboBox>(form, "cbFixedDisks").Text);
				Assert.Equal(Get<ComboBox>(form, "cbFixedDisks").Text, Get<ComboBox>(form, "cbFixedDisks2").Text);
			}
		}

		[Fact]
		public void SensorsShowTheSelectedMachinesLoad()
		{
			using (Form1 form = OpenWithLocalhostSelected())
			{
				Click(form, "hwSensorsTimer_Tick");
				int value;
				foreach (string box in new string[] { "tbHWcpu", "tbHWmem", "tbHWhdd" })
				{
					TextBox tb = Get<TextBox>(form, box);
					// The sensor values arrive asynchronously, so each box is polled until it
					// parses as a whole number.
					Assert.True(WaitFor(() => int.TryParse(tb.Text, out value)), box + ": " + tb.Text);
				}
				Assert.True(int.Parse(Get<TextBox>(form, "tbHWmem").Text) > 0);
			}
		}

		[Fact]
		public void InfoPagesListTheSelectedMachine()
		{
			using (Form1 form = OpenWithLocalhostSelected())
			{
				TabControl pages = Get<TabControl>(form, "tabControl2");
				pages.SelectedTab = Get<TabPage>(form, "tbpServices");
				Click(form, "menuItem7_Click");
				Assert.NotEmpty(Get<ListView>(form, "listView1").Items);
				pages.SelectedTab = Get<TabPage>(form, "tbpProcesses");
				Click(form, "menuItem7_Click");
				// The selected machine is this one, so its process list has to include the test's
				// own process id.
				Assert.Contains(System.Diagnostics.Process.GetCurrentProcess().Id.ToString(),
					Get<ListView>(form, "listView2").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
				pages.SelectedTab = Get<TabPage>(form, "tbpSoftware");
				Click(form, "menuItem7_Click");
				Assert.Contains("mono-runtime", Get<ListView>(form, "listView3").Items.Cast<ListViewItem>().Select(i => i.Text));

				pages.SelectedTab = Get<TabPage>(form, "tbpSysInfo");
				Assert.True(Get<SysInfo>(form, "sysInfo").Loaded);

				Click(form, "button14_Click");
				Assert.NotEqual("", Get<TextBox>(form, "tbCDResult").Text);
			}
		}

		[Fact]
		public void AMachineThatIsNotThereGivesTheWmiWarningAndIsDeselected()
		{
			using (Form1 form = Open())
			{
				Get<TabControl>(form, "tabControl2").SelectedTab = Get<TabPage>(form, "tbpServices");
				// label3 names the selected machine; an unknown host makes the WMI searcher fail
				// as an unreachable host does.
				Get<Label>(form, "label3").Text = "nosuchhost";
				// The warning is modal: a timer answers it.
				bool warned = false;
				// The warning runs a modal loop, and Click does not return until it closes. A
				// Windows Forms timer still ticks on this thread inside that loop, so it can find
				// the box and close it.
				Timer answer = new Timer();
				answer.Interval = 500;
				answer.Tick += delegate
				{
					Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "WMI");
					if (box == null) return;
					warned = true;
					box.Close();
				};
				answer.Start();
				Click(form, "menuItem7_Click");
				answer.Stop();
				Assert.True(warned);
				// The placeholder address shows that no machine is selected.
				Assert.Equal("---.---.---.---", Get<Label>(form, "label3").Text);
			}
		}
	}
}
