using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;
using static mesh.tests.Helpers;

namespace mesh.tests
{
	public class ZapperTests : IDisposable
	{
		Form1 form = Open();
		Zapper zapper;
		ListView connections;
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		string port;
		static readonly string Self = Process.GetCurrentProcess().ProcessName;

		public ZapperTests()
		{
			// The Zapper page shows, as a user would see it; Mono selects no rows of a list view
			// that has not been shown.
			Get<TabControl>(form, "tabControl1").SelectedIndex = 5;
			Application.DoEvents();
			zapper = (Zapper)Get<TabPage>(form, "tabPage2").Controls[0];
			connections = Get<ListView>(zapper, "listView4");
			listener.Start();
			port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
		}

		public void Dispose()
		{
			listener.Stop();
			form.Dispose();
		}

		// The row of the connection whose remote end is the listener, as the scan lists it.
		ListViewItem Row(string process)
		{
			zapper.get_tcp_table();
			return connections.Items.Cast<ListViewItem>().FirstOrDefault(i => i.SubItems[5].Text == port && i.Text == process);
		}

		[Fact]
		public void CloseConnectionResetsTheClient()
		{
			TcpClient client = new TcpClient("127.0.0.1", int.Parse(port));
			Socket server = listener.AcceptSocket();
						ListViewItem row = Row(Self);
			Assert.NotNull(row);
			Assert.Equal("ESTABLISHED", row.SubItems[6].Text);
			Assert.Equal("127.0.0.1", row.SubItems[4].Text);
			row.Selected = true;
			Click(zapper, "menuItem3_Click");
			Assert.Throws<IOException>(() => client.GetStream().Read(new byte[1], 0, 1));
			server.Close();
		}

		[Fact]
		public void ARowGoesOnceItsConnectionHasClosed()
		{
			TcpClient client = new TcpClient("127.0.0.1", int.Parse(port));
			Socket server = listener.AcceptSocket();
			Assert.NotNull(Row(Self));
			client.Close();
			server.Close();
			Assert.Null(Row(Self));
		}

		[Fact]
		public void DenyListClosesTheNextMatchingConnection()
		{
			TcpClient first = new TcpClient("127.0.0.1", int.Parse(port));
			listener.AcceptSocket();
			Row(Self).Selected = true;
			Click(zapper, "menuItem5_Click");
			ListView deny = Get<ListView>(zapper, "lvDenyIP");
			Assert.Equal(port, deny.Items[0].SubItems[1].Text);
			deny.Items[0].Checked = true;

			TcpClient second = new TcpClient("127.0.0.1", int.Parse(port));
			listener.AcceptSocket();
			zapper.get_tcp_table();
			Assert.Contains("Refused 127.0.0.1!", form.messages4notifier.Cast<string>());
			Assert.Throws<IOException>(() => second.GetStream().Read(new byte[1], 0, 1));
		}

		[Fact]
		public void KillProcessEndsTheConnectionsProcess()
		{
			// sleep holds a connection to the listener; it is started by bash, so that it is not
			// one of this process's own children.
			Process.Start("bash", "-c \"sleep 300 3<>/dev/tcp/127.0.0.1/" + port + " & wait\"");
			listener.AcceptSocket();
			ListViewItem row = null;
			Assert.True(WaitFor(() => (row = Row("sleep")) != null));
			row.Selected = true;
			Click(zapper, "menuItem4_Click");
			Assert.True(WaitFor(() => !Directory.Exists("/proc/" + row.SubItems[1].Text)));
		}
	}
}
