/*
 * Tests the Monitor page. Hosts are added through its own form and checks are run by calling
 * checkList or its timer tick. Alerts are caught by ReceiveMail, a minimal SMTP responder on a
 * loopback listener. Monitor selects the tab first, because the monitor loads its list and
 * settings only when it shows. WatchAFailingHostThenAnother sets up a failing first host and a
 * plain second one, for tests of what a pass does after an alert.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static mesh.tests.Helpers;

namespace mesh.tests
{
	public class MonitorTests
	{
		// The Monitor page as a user opens it: the monitor loads its list and settings when it
		// first shows.
		static ipmonitor Monitor(Form1 form)
		{
			Get<TabControl>(form, "tabControl1").SelectedIndex = 4;
			Application.DoEvents();
			return (ipmonitor)Get<TabPage>(form, "tabPage13").Controls[0];
		}

		// Takes one message as an SMTP server would and returns what it received.
		static string ReceiveMail(TcpListener smtp)
		{
			// Sends 220, answers each command with 250 and DATA with 354, then collects lines up
			// to the lone dot. The dot itself also gets 250, since it does not start with QUIT.
			// The session ends with 221 on QUIT.
			using (TcpClient client = smtp.AcceptTcpClient())
			{
				StreamReader reader = new StreamReader(client.GetStream());
				StreamWriter writer = new StreamWriter(client.GetStream());
				writer.AutoFlush = true;
				writer.Write("220 test\r\n");
				StringBuilder mail = new StringBuilder();
				for (string line; (line = reader.ReadLine()) != null; )
				{
					if (line.StartsWith("DATA"))
					{
						writer.Write("354 go on\r\n");
						while ((line = reader.ReadLine()) != ".")
							mail.AppendLine(line);
					}
					if (line.StartsWith("QUIT"))
						break;
					writer.Write("250 ok\r\n");
				}
				writer.Write("221 bye\r\n");
				return mail.ToString();
			}
		}

		[Fact]
		public void CheckPingsAndScansTheHostAndMailsTheFailedCheckWithItsTrace()
		{
			TcpListener http = new TcpListener(IPAddress.Loopback, 0);
			TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
			http.Start();
			smtp.Start();
			string mail = null;
			// Mail is taken on its own thread because the pass sends it from the calling thread;
			// the test joins this thread later.
			Thread server = new Thread(() => mail = ReceiveMail(smtp));
			server.Start();
			using (Form1 form = Open())
			{
				ipmonitor monitor = Monitor(form);
				Get<TextBox>(monitor, "tbHost").Text = "localhost";
				// The listener accepts nothing but still lets a connection in, so HTTP passes.
				// Nothing answers DNS on port 1, which the mail reports as a failed DNS check.
				Get<TextBox>(monitor, "tbHTTPPort").Text = ((IPEndPoint)http.LocalEndpoint).Port.ToString();
				Get<TextBox>(monitor, "tbDNSPort").Text = "1";
				Get<CheckBox>(monitor, "cbSnmp").Checked = false;
				Get<CheckBox>(monitor, "cbSmtp").Checked = false;
				Get<CheckBox>(monitor, "cbMSSQL").Checked = false;
				Click(monitor, "button1_Click");
				Get<RadioButton>(monitor, "rbAlertMail").Checked = true;
				Get<TextBox>(monitor, "tbMailServer").Text = "127.0.0.1";
				Get<TextBox>(monitor, "tbMailServerPort").Text = ((IPEndPoint)smtp.LocalEndpoint).Port.ToString();

				// The row holds its results as soon as the call returns.
				Call(monitor, "checkList");
				ListViewItem row = Get<ListView>(monitor, "listView1").Items[0];
				Assert.Equal("127.0.0.1", row.SubItems[1].Text);
				Assert.Matches("^[0-9]+$", row.SubItems[2].Text);
				Assert.Equal("OK", row.SubItems[3].Text);
				Assert.Equal("Failed", row.SubItems[4].Text);
				Assert.Equal("n/a", row.SubItems[5].Text);
				// State image 1 marks the host whose check failed.
				Assert.Equal(1, row.StateImageIndex);
				Assert.Contains("localhost check FAILED!", form.messages4notifier.ToArray());
				Assert.True(server.Join(10000));
				Assert.Contains("DNS check FAILED", mail);
				Assert.Contains("Trace info for localhost", mail);
			}
			http.Stop();
			smtp.Stop();
		}

		// Watches localhost with only an HTTP check, on a port where nothing listens, so that
		// its check fails and alerts by mail; then 127.0.0.1 with no service checks.
		static ListView WatchAFailingHostThenAnother(ipmonitor monitor, string mailPort)
		{
			// Starting and stopping frees a port on which nothing listens.
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			closed.Stop();
			foreach (string box in new string[] { "cbDns", "cbSnmp", "cbSmtp", "cbMSSQL" })
				Get<CheckBox>(monitor, box).Checked = false;
			Get<TextBox>(monitor, "tbHTTPPort").Text = ((IPEndPoint)closed.LocalEndpoint).Port.ToString();
			Get<TextBox>(monitor, "tbHost").Text = "localhost";
			Click(monitor, "button1_Click");
			Get<CheckBox>(monitor, "cbHttp").Checked = false;
			Get<TextBox>(monitor, "tbHost").Text = "127.0.0.1";
			Click(monitor, "button1_Click");
			Get<RadioButton>(monitor, "rbAlertMail").Checked = true;
			Get<TextBox>(monitor, "tbMailServer").Text = "127.0.0.1";
			Get<TextBox>(monitor, "tbMailServerPort").Text = mailPort;
			return Get<ListView>(monitor, "listView1");
		}

		[Fact]
		public void AnAlertThatFailsIsShownAndThePassGoesOnToTheNextHost()
		{
			using (Form1 form = Open())
			{
				ipmonitor monitor = Monitor(form);
				// An empty mail port makes the alert fail. The status bar then shows the error,
				// and the second host must still get its ping time.
				ListView list = WatchAFailingHostThenAnother(monitor, "");
				Call(monitor, "checkList");
				Assert.StartsWith("Error : localhost: ", form.sbpLabel.Text);
				Assert.Matches("^[0-9]+$", list.Items[1].SubItems[2].Text);
			}
		}

		[Fact]
		public void ARowRemovedDuringAPassLeavesTheOthersToBeChecked()
		{
			TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
			smtp.Start();
			using (Form1 form = Open())
			{
				ipmonitor monitor = Monitor(form);
				ListView list = WatchAFailingHostThenAnother(monitor, ((IPEndPoint)smtp.LocalEndpoint).Port.ToString());
				// Setting the countdown to 0 makes the next tick start a pass.
				Get<Label>(monitor, "lbNextCheck").Text = "0";
				Click(monitor, "timer1_Tick");
				// The pass is mailing localhost's alert when the user removes its row.
				Assert.True(WaitFor(() => smtp.Pending()));
				// The pass is blocked on SMTP, so the first row is removed mid-pass; ReceiveMail
				// then lets the pass go on.
				list.Items[0].Selected = true;
				Click(monitor, "menuItem1_Click");
				ReceiveMail(smtp);
				Assert.True(WaitFor(() => !Get<bool>(monitor, "checkInProgress")));
				Assert.Equal("127.0.0.1", list.Items[0].SubItems[1].Text);
				Assert.Matches("^[0-9]+$", list.Items[0].SubItems[2].Text);
			}
			smtp.Stop();
		}

		[Fact]
		public void TheListAndTheAlertSettingsAreThereAgainAfterARestart()
		{
			using (Form1 form = Open())
			{
				ipmonitor monitor = Monitor(form);
				foreach (string host in new string[] { "localhost", "127.0.0.1" })
				{
					Get<TextBox>(monitor, "tbHost").Text = host;
					Click(monitor, "button1_Click");
				}
				Get<RadioButton>(monitor, "rbAlertMail").Checked = true;
				Get<TextBox>(monitor, "tbMailAlertRecipient").Text = "ops@mesh.example";
				Get<RadioButton>(form, "rbExit").Checked = true;
				form.Close();
			}
			using (Form1 form = Open(false))
			{
				ipmonitor monitor = Monitor(form);
				ListView list = Get<ListView>(monitor, "listView1");
				Assert.Equal("localhost", list.Items[0].Text);
				Assert.True(Get<RadioButton>(monitor, "rbAlertMail").Checked);
				Assert.Equal("ops@mesh.example", Get<TextBox>(monitor, "tbMailAlertRecipient").Text);
				list.Items[0].Selected = true;
				// menuItem1_Click removes the selected row, and menuItem2_Click clears the rest.
				Click(monitor, "menuItem1_Click");
				Assert.Single(list.Items);
				Click(monitor, "menuItem2_Click");
				Assert.Empty(list.Items);
			}
		}
	}
}
