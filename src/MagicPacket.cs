using System;
using System.Net;
using System.Net.Sockets;

namespace mesh
{
	/// <summary>
	/// The Wake-on-LAN frame: six 0xFF bytes, then the MAC address 16 times, sent over UDP to
	/// port 9 of the address that the "wakeupaddress" setting names.
	/// </summary>
	public class MagicPacket
	{
		private byte[] mac = new byte[6];

		public MagicPacket(string macAddress)
		{
			string hex = macAddress.Replace(":", "").Replace("-", "");
			for (int i = 0; i < 6; i++)
				mac[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
		}

		public void WakeUp()
		{
			byte[] packet = new byte[102];
			for (int i = 0; i < 6; i++)
				packet[i] = 0xFF;
			for (int i = 1; i <= 16; i++)
				Array.Copy(mac, 0, packet, i * 6, 6);
			string address = System.Configuration.ConfigurationSettings.AppSettings["wakeupaddress"];
			UdpClient client = new UdpClient();
			client.EnableBroadcast = true;
			client.Send(packet, packet.Length, new IPEndPoint(IPAddress.Parse(address == null ? "255.255.255.255" : address), 9));
			client.Close();
		}
	}
}
