// The project's wrapper over the Windows IP Helper API (iphlpapi.dll): the TCP table, with the
// owning process of each connection, and closing a connection by setting its state to DELETE_TCB.
using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;

namespace mesh
{
	public class Disconnecter
	{
		const int NO_ERROR = 0;
		const int ERROR_INSUFFICIENT_BUFFER = 122;
		const int AF_INET = 2;

		/// <summary>
		/// All matches every state; the others are the MIB_TCP_STATE values.
		/// </summary>
		public enum State
		{
			All = 0,
			Closed = 1,
			Listening = 2,
			SynSent = 3,
			SynReceived = 4,
			Established = 5,
			FinWait1 = 6,
			FinWait2 = 7,
			CloseWait = 8,
			Closing = 9,
			LastAck = 10,
			TimeWait = 11,
			DeleteTcb = 12
		}

		public enum TCP_TABLE_CLASS
		{
			TCP_TABLE_OWNER_PID_ALL = 5
		}

		static readonly string[] state_names = { "", "CLOSED", "LISTENING", "SYN_SENT", "SYN_RCVD",
			"ESTABLISHED", "FIN_WAIT1", "FIN_WAIT2", "CLOSE_WAIT", "CLOSING", "LAST_ACK", "TIME_WAIT", "DELETE_TCB" };

		/// <summary>
		/// Addresses are in network byte order; ports are in network byte order in the low 16 bits.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MIB_TCPROW
		{
			public int dwState;
			public int dwLocalAddr;
			public int dwLocalPort;
			public int dwRemoteAddr;
			public int dwRemotePort;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct MIB_TCPROW_OWNER_PID
		{
			public MIB_TCPROW row;
			public int dwOwningPid;
		}

		public class CMIB_TCPEXROW
		{
			public MIB_TCPROW row;
			public int dwProcessId;
			public Process pProcess;

			public string get_localip()
			{
				return IPIntToString(row.dwLocalAddr);
			}

			public int get_local_port()
			{
				return ntohs(row.dwLocalPort);
			}

			public string get_remoteip()
			{
				return IPIntToString(row.dwRemoteAddr);
			}

			public int get_remote_port()
			{
				return ntohs(row.dwRemotePort);
			}

			public string get_state()
			{
				return state_names[row.dwState];
			}
		}

		public class CMIB_TCPEXTABLE
		{
			public int dwNumEntries;
			public CMIB_TCPEXROW[] table;
		}

		[DllImport("iphlpapi.dll")]
		static extern int GetTcpTable(IntPtr pTcpTable, ref int pdwSize, bool bOrder);

		[DllImport("iphlpapi.dll")]
		static extern int GetExtendedTcpTable(IntPtr pTcpTable, ref int pdwSize, bool bOrder, int ulAf, TCP_TABLE_CLASS TableClass, int Reserved);

		[DllImport("iphlpapi.dll")]
		static extern int SetTcpEntry(ref MIB_TCPROW pTcpRow);

		/// <summary>
		/// Calls the API until the buffer is large enough; returns the table (freed by the caller)
		/// or IntPtr.Zero on an error.
		/// </summary>
		static IntPtr read_table(bool with_pid)
		{
			IntPtr buf = IntPtr.Zero;
			int size = 0;
			int ret;
			while((ret = with_pid
				? GetExtendedTcpTable(buf, ref size, true, AF_INET, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL, 0)
				: GetTcpTable(buf, ref size, true)) == ERROR_INSUFFICIENT_BUFFER)
			{
				Marshal.FreeHGlobal(buf);
				buf = Marshal.AllocHGlobal(size);
			}
			if(ret != NO_ERROR)
			{
				Marshal.FreeHGlobal(buf);
				return IntPtr.Zero;
			}
			return buf;
		}

		static object row_at(IntPtr buf, int i, Type t)
		{
			return Marshal.PtrToStructure(new IntPtr(buf.ToInt64() + 4 + i * Marshal.SizeOf(t)), t);
		}

		public static MIB_TCPROW[] getTcpTable()
		{
			IntPtr buf = read_table(false);
			if(buf == IntPtr.Zero)
			{
				return new MIB_TCPROW[0];
			}
			MIB_TCPROW[] rows = new MIB_TCPROW[Marshal.ReadInt32(buf)];
			for(int i = 0; i < rows.Length; i++)
			{
				rows[i] = (MIB_TCPROW)row_at(buf, i, typeof(MIB_TCPROW));
			}
			Marshal.FreeHGlobal(buf);
			return rows;
		}

		/// <summary>
		/// The table with each connection's process; pProcess is null when the process can't be
		/// opened (gone, or no owner as for TIME_WAIT).
		/// </summary>
		public static CMIB_TCPEXTABLE GetTcpExTable()
		{
			IntPtr buf = read_table(true);
			if(buf == IntPtr.Zero)
			{
				return null;
			}
			CMIB_TCPEXTABLE t = new CMIB_TCPEXTABLE();
			t.dwNumEntries = Marshal.ReadInt32(buf);
			t.table = new CMIB_TCPEXROW[t.dwNumEntries];
			for(int i = 0; i < t.dwNumEntries; i++)
			{
				MIB_TCPROW_OWNER_PID r = (MIB_TCPROW_OWNER_PID)row_at(buf, i, typeof(MIB_TCPROW_OWNER_PID));
				CMIB_TCPEXROW e = new CMIB_TCPEXROW();
				e.row = r.row;
				e.dwProcessId = r.dwOwningPid;
				try
				{
					e.pProcess = Process.GetProcessById(r.dwOwningPid);
				}
				catch
				{
					e.pProcess = null;
				}
				t.table[i] = e;
			}
			Marshal.FreeHGlobal(buf);
			return t;
		}

		/// <summary>
		/// Closes the connection given as "localip:port-remoteip:port-X-X". Returns 0 when closed,
		/// -1 when the string can't be read, else SetTcpEntry's error (65 access denied, 87 invalid
		/// parameter, ...).
		/// </summary>
		public static int CloseConnection(string connectionstring)
		{
			try
			{
				string[] parts = connectionstring.Split('-');
				string[] local = parts[0].Split(':');
				string[] remote = parts[1].Split(':');
				MIB_TCPROW row = new MIB_TCPROW();
				row.dwState = (int)State.DeleteTcb;
				row.dwLocalAddr = BitConverter.ToInt32(IPAddress.Parse(local[0]).GetAddressBytes(), 0);
				row.dwLocalPort = htons(int.Parse(local[1]));
				row.dwRemoteAddr = BitConverter.ToInt32(IPAddress.Parse(remote[0]).GetAddressBytes(), 0);
				row.dwRemotePort = htons(int.Parse(remote[1]));
				return SetTcpEntry(ref row);
			}
			catch
			{
				return -1;
			}
		}

		public static string IPIntToString(int ip)
		{
			return new IPAddress(BitConverter.GetBytes(ip)).ToString();
		}

		public static int ntohs(int netport)
		{
			return (ushort)IPAddress.NetworkToHostOrder((short)netport);
		}

		static int htons(int port)
		{
			return (ushort)IPAddress.HostToNetworkOrder((short)port);
		}
	}
}
