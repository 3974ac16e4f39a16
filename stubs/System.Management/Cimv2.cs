// Stand-in for the WMI service's root\cimv2 classes on this machine: each query reads live data
// from Linux (/proc, /sys, /etc/init.d, dpkg) and hands back the properties with WMI's types.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
	internal static class Cimv2
	{
		[DllImport("libc", SetLastError = true)]
		static extern int kill(int pid, int sig);
		[DllImport("libc")]
		static extern int readlink(string path, byte[] buffer, int size);

		// The program's file name, as Process.ProcessName gives it under Mono; the kernel's
		// command name where the program can't be read (kernel threads).
		static string ProcessName(string dir)
		{
			byte[] buffer = new byte[4096];
			int n = readlink(dir + "/exe", buffer, buffer.Length);
			return n > 0 ? Path.GetFileName(System.Text.Encoding.UTF8.GetString(buffer, 0, n)) : Read(dir + "/comm");
		}

		internal static bool IsLocal(string host)
		{
			StringComparison ic = StringComparison.OrdinalIgnoreCase;
			if (host == "." || host.StartsWith("127.") || string.Equals(host, "localhost", ic)
				|| string.Equals(host, Environment.MachineName, ic) || string.Equals(host, Dns.GetHostName(), ic))
				return true;
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
					if (string.Equals(a.Address.ToString(), host, ic))
						return true;
			return false;
		}

		internal static List<ManagementObject> Load(string className)
		{
			List<ManagementObject> list = new List<ManagementObject>();
			switch (className.ToLowerInvariant())
			{
				case "win32_process":
					foreach (string dir in Directory.GetDirectories("/proc"))
					{
						uint pid;
						if (!uint.TryParse(Path.GetFileName(dir), out pid))
							continue;
						string name = ProcessName(dir);
						if (name != null)
							list.Add(Obj("Win32_Process", "Caption", name + ".exe", "Name", name + ".exe", "ProcessId", pid));
					}
					break;
				case "win32_perfrawdata_tcpip_networkinterface":
					// The 32-bit raw counters wrap modulo 2^32, as WMI's do.
					string[] lines = File.ReadAllLines("/proc/net/dev");
					for (int i = 2; i < lines.Length; i++)
					{
						string[] p = lines[i].Split(':');
						string name = p[0].Trim();
						string[] f = p[1].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
						long speed;
						long.TryParse(Read("/sys/class/net/" + name + "/speed"), out speed);
						list.Add(Obj("Win32_PerfRawData_Tcpip_NetworkInterface", "Name", name,
							"CurrentBandwidth", unchecked((uint)(Math.Max(speed, 0) * 1000000)),
							"BytesReceivedPerSec", unchecked((uint)ulong.Parse(f[0])),
							"BytesSentPerSec", unchecked((uint)ulong.Parse(f[8]))));
					}
					break;
				case "win32_networkadapterconfiguration":
					uint index = 0;
					foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
					{
						if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
							continue;
						List<string> ips = new List<string>();
						int v4 = 0;
						foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
							if (a.Address.AddressFamily == AddressFamily.InterNetwork)
								ips.Insert(v4++, a.Address.ToString());
							else
								ips.Add(a.Address.ToString());
						byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
						list.Add(Obj("Win32_NetworkAdapterConfiguration", "Index", index++, "Caption", ni.Name, "Description", ni.Name,
							"IPEnabled", v4 > 0, "IPAddress", v4 > 0 ? ips.ToArray() : null,
							"MacAddress", mac.Length > 0 ? BitConverter.ToString(mac).Replace('-', ':') : null));
					}
					break;
				case "win32_logicaldisk":
					// Fixed volumes: block devices in mount order, once each; else the root file system.
					List<string[]> vols = new List<string[]>();
					string[] mounts = File.ReadAllLines("/proc/mounts");
					foreach (string line in mounts)
					{
						string[] f = line.Split(' ');
						if (f[0].StartsWith("/dev/") && !vols.Exists(v => v[0] == f[0]))
							vols.Add(f);
					}
					if (vols.Count == 0)
						vols.Add(Array.FindLast(mounts, l => l.Split(' ')[1] == "/").Split(' '));
					foreach (string[] v in vols)
					{
						string path = v[1].Replace("\\040", " ");
						DriveInfo d = new DriveInfo(path);
						// WMI lists every logical disk, removable and network too; this stub lists
						// only block-device volumes, lettered from C: in order.
						list.Add(Obj("Win32_LogicalDisk", "DeviceID", (char)('C' + list.Count) + ":", "Caption", (char)('C' + list.Count) + ":",
							"VolumeName", path, "Description", "Local Fixed Disk", "DriveType", 3u, "FileSystem", v[2],
							"Size", (ulong)d.TotalSize, "FreeSpace", (ulong)d.AvailableFreeSpace));
					}
					break;
				case "win32_perfformatteddata_perfos_processor":
					long[] a1 = CpuTimes();
					Thread.Sleep(200);
					long[] a2 = CpuTimes();
					long total = a2[0] - a1[0], idle = a2[1] - a1[1];
					// WMI gives an instance for each processor besides _Total; this stub gives
					// only _Total.
					list.Add(Obj("Win32_PerfFormattedData_PerfOS_Processor", "Name", "_Total",
						"PercentProcessorTime", total > 0 ? (ulong)(100 * (total - idle) / total) : 0UL));
					break;
				case "win32_perfformatteddata_perfos_memory":
					list.Add(Obj("Win32_PerfFormattedData_PerfOS_Memory", "AvailableMBytes", MemKB("MemAvailable") / 1024));
					break;
				case "win32_computersystem":
					list.Add(Obj("Win32_ComputerSystem", "Name", Environment.MachineName, "NumberOfLogicalProcessors", (uint)Environment.ProcessorCount,
						"TotalPhysicalMemory", MemKB("MemTotal") * 1024, "UserName", Environment.UserName));
					break;
				case "win32_operatingsystem":
					string os = File.ReadAllText("/etc/os-release");
					long btime = long.Parse(Regex.Match(File.ReadAllText("/proc/stat"), @"btime (\d+)").Groups[1].Value);
					DateTime boot = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(btime).ToLocalTime();
					int offset = (int)TimeZone.CurrentTimeZone.GetUtcOffset(boot).TotalMinutes;
					list.Add(Obj("Win32_OperatingSystem", "Caption", Regex.Match(os, "PRETTY_NAME=\"?([^\"\n]*)").Groups[1].Value,
						"Version", Read("/proc/sys/kernel/osrelease"), "CSName", Environment.MachineName,
						"LastBootUpTime", boot.ToString("yyyyMMddHHmmss.ffffff") + (offset < 0 ? "-" : "+") + Math.Abs(offset).ToString("000"),
						"TotalVisibleMemorySize", MemKB("MemTotal"), "FreePhysicalMemory", MemKB("MemAvailable")));
					break;
				case "win32_service":
					// Decided as `service --status-all` does: each executable script's status action
					// saying "usage:" is Unknown; exit code 0 with some output is Running; else Stopped.
					string[] scripts = Directory.GetFiles("/etc/init.d");
					Array.Sort(scripts, StringComparer.Ordinal);
					foreach (string script in scripts)
					{
						string name = Path.GetFileName(script), state;
						ProcessStartInfo si = new ProcessStartInfo("/bin/sh", "-c '[ -x \"$0\" ] || exit 99; \"$0\" status 2>&1' " + script);
						si.UseShellExecute = false;
						si.RedirectStandardOutput = true;
						using (Process p = Process.Start(si))
						{
							string output = p.StandardOutput.ReadToEnd();
							p.WaitForExit();
							if (p.ExitCode == 99 || name.Contains(".dpkg-"))
								continue;
							state = output.ToLowerInvariant().Contains("usage:") ? "Unknown" : p.ExitCode == 0 && output != "" ? "Running" : "Stopped";
						}
						bool auto = false;
						foreach (string rc in Directory.GetDirectories("/etc", "rc?.d"))
							auto |= Directory.GetFiles(rc, "S??" + name).Length > 0;
						list.Add(Obj("Win32_Service", "Name", name, "State", state, "StartMode", auto ? "Auto" : "Manual"));
					}
					break;
				case "win32_product":
					foreach (string para in File.ReadAllText("/var/lib/dpkg/status").Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
					{
						Dictionary<string, string> f = new Dictionary<string, string>();
						foreach (string line in para.Split('\n'))
							if (line.IndexOf(':') > 0 && line[0] != ' ')
								f[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
						if (f.ContainsKey("Package") && f["Status"] == "install ok installed")
							list.Add(Obj("Win32_Product", "Name", f["Package"], "Version", f["Version"], "Vendor", f["Maintainer"]));
					}
					break;
				default:
					// WMI reports an unknown class with a ManagementException; this stub throws a
					// plain Exception, which a catch for ManagementException misses.
					throw new Exception("Invalid class");
			}
			return list;
		}

		internal static uint Invoke(ManagementObject o, string method, ManagementBaseObject args)
		{
			if (o.ClassName == "Win32_Process" && method == "Terminate")
			{
				// WMI's Terminate passes its Reason argument as the exit code; this stub ignores
				// args and always sends signal 9.
				if (kill((int)(uint)o["ProcessId"], 9) == 0)
					return 0;
				return Marshal.GetLastWin32Error() == 1 ? 2u : 8u;	// EPERM: access denied
			}
			if (o.ClassName == "Win32_LogicalDisk" && method == "Chkdsk")
			{
				// No checker for the file system: unsupported. A mounted volume is not checked
				// now; with OkToRunAtBootUp, /forcefsck asks the boot scripts to check at reboot.
				if (!File.Exists("/sbin/fsck." + o["FileSystem"]))
					return 2;
				// WMI's Chkdsk checks a volume at once when it can lock it; this stub never does
				// and reads only OkToRunAtBootUp.
				PropertyData boot = args.Find("OkToRunAtBootUp");
				if (boot == null || !Convert.ToBoolean(boot.Value))
					return 5;
				File.WriteAllText("/forcefsck", "");
				return 1;
			}
			throw new Exception("Method not found");
		}

		static ManagementObject Obj(string className, params object[] nameValues)
		{
			ManagementObject o = new ManagementObject { ClassName = className };
			for (int i = 0; i < nameValues.Length; i += 2)
				if (nameValues[i + 1] != null)
					o[(string)nameValues[i]] = nameValues[i + 1];
			return o;
		}

		static string Read(string path)
		{
			try
			{
				return File.ReadAllText(path).Trim();
			}
			catch (Exception)
			{
				return null;
			}
		}

		static ulong MemKB(string field)
		{
			return ulong.Parse(Regex.Match(File.ReadAllText("/proc/meminfo"), field + @":\s*(\d+)").Groups[1].Value);
		}

		// Whole-machine jiffies: { total, idle + iowait }.
		static long[] CpuTimes()
		{
			string[] f = File.ReadAllLines("/proc/stat")[0].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			long total = 0;
			for (int i = 1; i <= 8 && i < f.Length; i++)
				total += long.Parse(f[i]);
			return new long[] { total, long.Parse(f[4]) + long.Parse(f[5]) };
		}
	}
}
