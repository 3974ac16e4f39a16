// Stand-in for the CCard.Net.Sockets library: ping, trace route, TCP port check and mail, each
// handed on to the framework's own Ping, TcpClient and SmtpClient.
using System;
using System.Collections;
using System.Diagnostics;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CCard.Net.Sockets
{
	public class Ping
	{
		public string Host;
		// The round trip in ms as digits when the host answered, else the failure as text.
		public string PingResponse = "";

		public void PingHost()
		{
			try
			{
				using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
				{
					PingReply r = p.Send(Host, 1500);
					PingResponse = r.Status == IPStatus.Success ? r.RoundtripTime.ToString() : r.Status.ToString();
				}
			}
			catch (Exception e)
			{
				PingResponse = (e.InnerException ?? e).Message;
			}
		}
	}

	public class Trace
	{
		// One line per hop: hop number, address (or "*"), round trip or failure.
		public static ArrayList HostTrace(string host)
		{
			ArrayList lines = new ArrayList();
			byte[] data = new byte[32];
			using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
			{
				for (int ttl = 1; ttl <= 30; ttl++)
				{
					PingReply r;
					Stopwatch sw = Stopwatch.StartNew();
					try
					{
						r = p.Send(host, 500, data, new PingOptions(ttl, true));
					}
					catch (Exception e)
					{
						lines.Add(ttl + "\t*\t" + (e.InnerException ?? e).Message);
						break;
					}
					if (r.Status == IPStatus.Success || r.Status == IPStatus.TtlExpired)
						lines.Add(ttl + "\t" + r.Address + "\t" + sw.ElapsedMilliseconds + " ms");
					else
						lines.Add(ttl + "\t*\t" + r.Status);
					if (r.Status == IPStatus.Success)
						break;
				}
			}
			return lines;
		}
	}

	public class Scan
	{
		public string Host;
		public string Port;
		// "OK" once a TCP connection to Host:Port opened, else "Failed".
		public string ScanResponse = "Failed";

		public void ScanPort()
		{
			try
			{
				using (TcpClient c = new TcpClient())
				{
					IAsyncResult r = c.BeginConnect(Host, Convert.ToInt32(Port), null, null);
					if (r.AsyncWaitHandle.WaitOne(1500))
					{
						c.EndConnect(r);
						ScanResponse = "OK";
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}

	public class eMail
	{
		public string From;
		public string MailServer;
		public int Port = 25;
		public string Recipient;
		public string Subject;
		public string MailText;

		// True when the SMTP server took the message.
		public bool SendMail()
		{
			try
			{
				using (SmtpClient c = new SmtpClient(MailServer, Port))
				{
					c.Timeout = 10000;
					c.Send(From, Recipient, Subject, MailText);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
