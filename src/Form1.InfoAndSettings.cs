/*
 * Queries a remote Windows machine over WMI for services, processes, software, disks, CPU, memory
 * and network adapters, using either the current user's identity or the user name and password
 * typed in the settings tab. Settings are stored as key/value add entries under appSettings in the
 * executable's .exe.config. SetValue reloads, edits and rewrites the whole file on each call.
 * Closing the form either hides it to the tray or saves settings, except after WndProc has flagged
 * a Windows session end, when saving always wins. Hardware sensor readings run on worker threads
 * guarded by per-sensor running flags, and a timer drains queued notifier messages into popups.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using SourceGrid2;
using SourceGrid2.Cells.Real;
using System.Management;
using CustomUIControls;

namespace mesh
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Refreshes the selected tab of tabControl2 for the machine shown in label3;
		/// menuItem7_Click also calls it directly. It returns early while the tab control is hidden
		/// or label3 holds either placeholder value, so no WMI connection is tried. A failed HasWMI
		/// check resets label3 to the placeholder, which makes every later tick return early until
		/// a new address is set.
		/// </summary>
		private void timer3_Tick(object sender, System.EventArgs e)
		{
			if (tabControl2.Visible == false) return;
			if (label3.Text == "---.---.---.---" || label3.Text == "888.888.888.888") return;

			String results = HasWMI(label3.Text);
			if (results != "OK")
			{
				MessageBox.Show(results, "WMI", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				label3.Text = "---.---.---.---";
				return;
			}

			// The timer is stopped while the query runs so a slow remote call can't be re-entered
			// by the next tick. It is restarted below even after an exception, because the catch
			// does not rethrow.
			timer3.Enabled = false;
			this.Cursor = Cursors.WaitCursor;

			try
			{
				// Only these three tab names start a query; any other tab just ends with the
				// status text blanked. Each branch clears its own list before its getter fills it
				// again.
				switch (tabControl2.SelectedTab.Name)
				{
					case "tbpServices":
						listView1.Items.Clear();
						sbpLabel.Text = "Investigating [Services] on " + label3.Text +"...";
						this.get_services(label3.Text);
						break;

					case "tbpProcesses":
						listView2.Items.Clear();
						sbpLabel.Text = "Investigating [Processes] on " + label3.Text + "...";
						this.get_processes(label3.Text);
						break;

					case "tbpSoftware":
						listView3.Items.Clear();
						sbpLabel.Text = "Investigating [Software] on " + label3.Text + "...";
						this.get_software(label3.Text);
						break;
				}

				sbpLabel.Text = " ";
			}
			catch (Exception ex)
			{
				sbpLabel.Text = ex.Message;
			}
			
			this.Cursor = Cursors.Default;
			timer3.Enabled = true;
		}

		/// <summary>
		/// loadConfigDoc sets docName, which saveConfigDoc then uses as the target path, so the
		/// load must come first. Saving N settings therefore reads and writes the file N times. A
		/// missing appSettings section throws instead of returning false; any failure after that
		/// point, including the save, returns false.
		/// </summary>
		public bool SetValue(String key, String value)
		{
			XmlDocument doc = new XmlDocument();
			this.loadConfigDoc(doc);
 
			// retrieve the appSettings node
			this.node = doc.SelectSingleNode("//appSettings");

			if (node == null)
				throw new InvalidOperationException("appSettings section not found");

			try
			{
				// select the 'add' element that contains the key
				XmlElement elem = (XmlElement)node.SelectSingleNode("//add[@key='" + key + "']");

				// The query path begins with //, so the match is taken from the whole document,
				// not only from within appSettings.
				if (elem != null) {
					// add element already exists; modify it
					elem.SetAttribute("value", value);
				}
				else { 
					// key not found, so add it
					XmlElement newElement = doc.CreateElement("add");
					newElement.SetAttribute("key", key);
					newElement.SetAttribute("value", value);
					// Keys not yet present are appended as the last child of appSettings.
					node.AppendChild(newElement);
				}
				saveConfigDoc(doc, docName);
				return true;
			}
			catch { return false; }
		}

		/// <summary>
		/// Overwrites the file at the given path with an indented copy of the document. Errors
		/// propagate to the caller, and SetValue turns them into a false result.
		/// </summary>
		private void saveConfigDoc(XmlDocument cfgDoc, String cfgDocPath)
		{
			try
			{
				// save the document in a formatted manner
				XmlTextWriter tx = new XmlTextWriter(cfgDocPath, null);
				tx.Formatting = System.Xml.Formatting.Indented;
				cfgDoc.WriteTo(tx);
				tx.Flush();
				tx.Close();
			}
			catch { throw; }
		}

		/// <summary>
		/// Builds the path as StartupPath, a backslash, the entry assembly's name and
		/// ".exe.config"; for example, an assembly named mesh started from C:\Tools gives
		/// C:\Tools\mesh.exe.config. Load throws if that file is absent, and the exception leaves
		/// SetValue uncaught.
		/// </summary>
		private XmlDocument loadConfigDoc(XmlDocument cfgDoc)
		{
			docName = System.Windows.Forms.Application.StartupPath  + "\\";
			docName += System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
			docName += ".exe.config";
			cfgDoc.Load(docName);
			return cfgDoc;
		}

		// this is the method that can trap the Windows
		// shutdown events to enable timed shutdowns (shutdown -t xxx)
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// The session-end query only sets endSessionPending for Form1_Closing to read; the
			// message still goes on to base handling.
			if (m.Msg == WM_QUERYENDSESSION)
			{
				endSessionPending = true;
			}

			base.WndProc(ref m);
		}
		/// <summary>
		/// Taskbar errors are swallowed so the form is still hidden. The tray menu is switched to
		/// offer Open instead of Hide, then a notifier popup is shown.
		/// </summary>
		private void MinimizeInTray()
		{
			try
			{
				// hide from window bar - only if i can
				if (this.ShowInTaskbar == true) this.ShowInTaskbar = false;
			}
			catch (Exception) { }
			this.Visible = false;
			this.WindowState = FormWindowState.Minimized;
			this.baloon("MESH is now minimized in tray!");
			this.openMenu.Visible = true;
			this.hideMenu.Visible = false;
		}
		/// <summary>
		/// Undoes MinimizeInTray, restoring the window state before making the form visible and
		/// switching the tray menu back to offer Hide.
		/// </summary>
		private void ShowFromTray()
		{
			this.WindowState = FormWindowState.Normal;
			this.Visible = true;
			try
			{
				this.ShowInTaskbar = true;
			}
			catch (Exception) { }
			this.openMenu.Visible = false;
			this.hideMenu.Visible = true;
		}
		/// <summary>
		/// All three timers are stopped first so no refresh tick queries while the file is being
		/// rewritten. They are not re-enabled here; both callers shown go on to close the form or
		/// exit the process.
		/// </summary>
		private void SaveAppSettings()
		{
			this.timer1.Enabled = false;
			this.timer2.Enabled = false;
			this.timer3.Enabled = false;

			this.sbpLabel.Text = "Saving config data...";
			Cursor.Current = Cursors.WaitCursor;
			this.SetValue("user", tbUser.Text);
			// Only the output of EncDec.Encrypt is written to the file; tbPass keeps the plain
			// text for the WMI connection options.
			this.SetValue("pass", EncDec.Encrypt(tbPass.Text, "mEsH"));
			this.SetValue("ipaddress", tbMain.Text);
			this.SetValue("ipaddressfrom", tbBegin.Text);
			this.SetValue("ipaddressto", tbEnd.Text);

			// Booleans are stored as the strings "true" and "false".
			if (cbAuth.Checked) this.SetValue("useCurrUsr", "true");
			else this.SetValue("useCurrUsr", "false");

			this.SetValue("netflowtimer", nudNetFlow.Value.ToString());
			this.SetValue("guardiantimer", nudGuardian.Value.ToString());
			this.SetValue("tabinforefresh", nudScanInterval.Value.ToString());

			if (cbRefresh.Checked) this.SetValue("refreshtab", "true");
			else this.SetValue("refreshtab", "false");

			// minimizeonexit is the inverse of rbExit: a checked exit radio saves "false".
			if (rbExit.Checked) this.SetValue("minimizeonexit", "false");
			else this.SetValue("minimizeonexit", "true");
				
			// The four list writers run after all key/value settings are written.
			WriteWakeUpList();
			WriteGuardianList();
			WriteNetFlowList();
			WriteComputersList();

			Cursor.Current = Cursors.Arrow;
		}
		/// <summary>
		/// A pending session end takes priority: settings are saved and the close proceeds even in
		/// tray mode, so the close is not cancelled while Windows is ending the session.
		/// </summary>
		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (endSessionPending)
			{
				this.SaveAppSettings();
				e.Cancel = false;
				return;
			}

			// check if the exit option was selected or the minimize in tray
			if (rbTray.Checked) {
				// In tray mode the close is cancelled and the form only hides; settings are not
				// saved on this path.
				e.Cancel = true;
				MinimizeInTray();
			}
			else 
			{
				this.SaveAppSettings();
				e.Cancel = false;
			}
		}

		private void nudScanInterval_ValueChanged(object sender, System.EventArgs e)
		{
			// The numeric box is in seconds; for example, 30 becomes an interval of 30000 ms.
			this.timer3.Interval = (int)this.nudScanInterval.Value*1000;
		}
		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Hands the target to the shell, which opens it with the system's default handler.
			System.Diagnostics.Process.Start("http://mesh-home.example");		
		}
		private void linkLabel2_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("mailto:author@mesh-home.example");		
		}
		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			// Runs an immediate refresh through the tick handler, so the same placeholder and WMI
			// checks apply.
			timer3_Tick(sender, e);		
		}
		/// <summary>
		/// A failure to build or send the magic packet only goes to the status bar. WakeUpComputer
		/// still logs the attempt.
		/// </summary>
		private void SendWakeUpPacket(string MACAddress)
		{
			try
			{
				MagicPacket packet = new MagicPacket(MACAddress);
				packet.WakeUp();
			}
			catch (Exception ex)
			{
				this.sbpLabel.Text = ex.Message;
			}
		}
		private void WakeUpComputer(object sender, SourceGrid2.PositionEventArgs e)
		{
			// Column 3 of grid3 holds the MAC address. The log line is appended whether or not
			// sending succeeded.
			SendWakeUpPacket(grid3[e.Position.Row, 3].Value.ToString());
			this.tbLogWU.AppendText("\r\n" + DateTime.Now.ToLongTimeString() + " Waking up " + grid3[e.Position.Row, 3].Value.ToString());
		}
		/// <summary>
		/// Looks up the remote machine's network configuration over WMI and adds its name, IP and
		/// MAC as a new grid3 row. When cbAuth is checked the current user's identity is used;
		/// otherwise the typed user name and password are.
		/// </summary>
		private void button13_Click_1(object sender, System.EventArgs e)
		{
			try
			{
				ConnectionOptions conOptions	= new ConnectionOptions();
				if (!cbAuth.Checked)
				{
					conOptions.Username			= tbUser.Text;
					conOptions.Password			= tbPass.Text;
				}

				if (tbWUcomputer.Text == "" && tbWUip.Text == "")
				{
					MessageBox.Show("You must fill the IP or the computer name fields!", "No IP or Computer name");
					return;
				}

				// A lookup that fails leaves no MAC of an earlier one to be paired with this machine.
				tbWUmac.Text = "";
				ManagementScope m_ConnectScope;
				// When both fields are filled, the computer name is used and the IP field is
				// ignored.
				if (tbWUcomputer.Text != "")
					m_ConnectScope	= new ManagementScope(@"\\" + tbWUcomputer.Text + "\\root\\cimv2", 
						conOptions);
				else
					m_ConnectScope	= new ManagementScope(@"\\" + tbWUip.Text + "\\root\\cimv2", conOptions);
			
				ObjectQuery oQuery				= new ObjectQuery("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'True'");
				ManagementObjectSearcher oSearcher	= new ManagementObjectSearcher(m_ConnectScope, oQuery);
				ManagementObjectCollection oReturnCollection = oSearcher.Get();
			
				string macAddress				= string.Empty;
				string[] ipAddress				= new string[1];

				// Only the first IP-enabled adapter returned is kept; later ones are just
				// disposed.
				foreach ( ManagementObject oReturn in oReturnCollection )
				{
					// return the mac addy and ip addy
					if (macAddress == string.Empty)
					{
						macAddress = oReturn["MacAddress"].ToString();
						ipAddress = (string[])oReturn["IPAddress"];
					}
					oReturn.Dispose();
				}

				tbWUmac.Text = macAddress;
				// tbWUip is overwritten with the first address of the chosen adapter. The name is
				// looked up from it only when the lookup was made by IP.
				tbWUip.Text = ipAddress[0];
				if (tbWUcomputer.Text == "")
					tbWUcomputer.Text = this.get_computername(tbWUip.Text);
			}
			catch (Exception ex)
			{
				this.sbpLabel.Text = ex.Message;
			}

			// update the listView
			if (tbWUmac.Text != "")
			{
				// Each new row is inserted at index 1, just below the header row, so the newest
				// entry is listed first. Its buttons find their row from the event position when
				// clicked.
				grid3.Rows.Insert(1);
				grid3[1, 0] = new SourceGrid2.Cells.Real.Button("WakeUp", new SourceGrid2.PositionEventHandler(WakeUpComputer));
				grid3[1, 1] = new SourceGrid2.Cells.Real.Cell(tbWUcomputer.Text);
				grid3[1, 2] = new SourceGrid2.Cells.Real.Cell(tbWUip.Text);
				grid3[1, 3] = new SourceGrid2.Cells.Real.Cell(tbWUmac.Text);
				grid3[1, 4] = new SourceGrid2.Cells.Real.Button("Remove", new SourceGrid2.PositionEventHandler(Click_Remove3));
			}
		}
		private void openMenu_Click(object sender, System.EventArgs e)
		{
			this.ShowFromTray();
		}
		private void hideMenu_Click(object sender, System.EventArgs e)
		{
			this.MinimizeInTray();		
		}
		private void exitMenu_Click(object sender, System.EventArgs e)
		{
			this.SaveAppSettings();
			Environment.Exit(0);
		}
		private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
		{
			if (openMenu.Visible)
				ShowFromTray();
			else
				if (hideMenu.Visible)
					MinimizeInTray();
		}

		/// <summary>
		/// Returns entries formatted as drive, volume name and size, for example "C: - System
		/// [465GB]". A Size of 500107862016 bytes divides to 476940 MB; that is over 1024, so
		/// integer division gives 465 GB. Exactly 1024 MB still shows as "1024MB". Unused slots of
		/// the 100-slot array stay null. On a WMI error, the entries filled so far are returned and
		/// the message goes to the status bar.
		/// </summary>
		private string[] GetFixedDisks(string computer)
		{
			String[] diskString			= new String[100];
			int diskCount				= 0;
			try
			{
				ConnectionOptions conOptions				= new ConnectionOptions();
				if (!cbAuth.Checked)
				{
					conOptions.Username		= tbUser.Text;
					conOptions.Password		= tbPass.Text;
				}

				ManagementScope m_ConnectScope	= new ManagementScope(@"\\" + computer + "\\root\\cimv2", 
					conOptions);
			
				ObjectQuery oQuery				= new ObjectQuery("SELECT * FROM Win32_LogicalDisk where Description='Local Fixed Disk'");
				ManagementObjectSearcher oSearcher	= new ManagementObjectSearcher(m_ConnectScope, oQuery);
				ManagementObjectCollection oReturnCollection = oSearcher.Get();
			
				String strSize				="";
				UInt64 intSize_MB;
				foreach ( ManagementObject oReturn in oReturnCollection )
				{
					// get the size
					intSize_MB			= Convert.ToUInt64(oReturn["Size"].ToString()) / (1024*1024);
					
					// based on the size select the right value to display
					if (intSize_MB > 1024) 
					{
						// giga
						intSize_MB		= intSize_MB / 1024;
						strSize			= Convert.ToString(intSize_MB) + "GB";
					}
					else
					{
						// mega
						strSize			= Convert.ToString(intSize_MB) + "MB";
					}
					// compose the value in the right
					diskString[diskCount]	= oReturn["DeviceID"].ToString() + " - " + Convert.ToString(oReturn["VolumeName"]) + 
						" [" + strSize + "]";
					diskCount++;
				}
			}
			catch (Exception ex)
			{
				this.sbpLabel.Text = ex.Message;
			}

			return diskString;
		}
		/// <summary>
		/// Runs Chkdsk on the chosen disk of the machine in label3, passing the six checkbox
		/// options as its parameters.
		/// </summary>
		private void button14_Click(object sender, System.EventArgs e)
		{
			if (cbFixedDisks.Text == "")
			{
				this.tbCDResult.Text = "No disk specified!";
				return;
			}

			try
			{
				this.sbpLabel.Text = "";
				this.Cursor = Cursors.WaitCursor;
				tbCDResult.Text = "waiting for chkdsk...";
				// Repaints now, because the WMI call blocks the UI thread until Chkdsk returns.
				tbCDResult.Refresh();
				
				ConnectionOptions conOptions				= new ConnectionOptions();
				if (!cbAuth.Checked)
				{
					conOptions.Username		= tbUser.Text;
					conOptions.Password		= tbPass.Text;
				}

				ManagementScope m_ConnectScope	= new ManagementScope(@"\\" + label3.Text + "\\root\\cimv2", 
					conOptions);
			
				ObjectQuery oQuery				= new ObjectQuery("SELECT * FROM Win32_LogicalDisk");
				ManagementObjectSearcher oSearcher	= new ManagementObjectSearcher(m_ConnectScope, oQuery);
				ManagementObjectCollection oReturnCollection = oSearcher.Get();

				//	Need this to get a ManagementBaseObject of input parameters
				ManagementClass mcWin32LogicalDisk	= new ManagementClass("Win32_LogicalDisk");
				// The parameter object comes from the local Win32_LogicalDisk class definition,
				// then is passed to InvokeMethod on the remote instance.
				ManagementBaseObject parameter		= mcWin32LogicalDisk.GetMethodParameters("Chkdsk");
				
				//	Fill input parameters
				parameter["FixErrors"]				= cbCHKDSK1.Checked;
				parameter["VigorousIndexCheck"]		= cbCHKDSK2.Checked;
				parameter["SkipFolderCycle"]		= cbCHKDSK3.Checked;
				parameter["ForceDismount"]			= cbCHKDSK4.Checked;
				parameter["RecoverBadSectors"]		= cbCHKDSK5.Checked;
				parameter["OkToRunAtBootUp"]		= cbCHKDSK6.Checked;
				
				int retValue						= 0;

				ManagementBaseObject returnVal		= null;
				foreach ( ManagementObject oReturn in oReturnCollection )
				{
					// select indeed only the selected disk
					if (oReturn["DeviceID"].ToString() == cbFixedDisks.SelectedItem.ToString().Substring(0, 2))
					{
						returnVal	= oReturn.InvokeMethod("Chkdsk", parameter, null);
						retValue	= Convert.ToInt32(returnVal["returnValue"]);
				
						// Codes 0 to 5 are mapped to text; any other code is shown as unknown.
						switch(retValue)
						{
							case 0:
								this.tbCDResult.Text = "Success";
								break;
							case 1:
								this.tbCDResult.Text = "Success - Volume locked and Chkdsk scheduled on reboot";
								break;
							case 2:
								this.tbCDResult.Text = "Unsupported file system";
								break;
							case 3:
								this.tbCDResult.Text = "Unknown file system";
								break;
							case 4:
								this.tbCDResult.Text = "No media in drive";
								break;
							case 5:
								this.tbCDResult.Text = "Unknown error";
								break;
							default:
								this.tbCDResult.Text = "Unknown exit code";
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.sbpLabel.Text = ex.Message;
			}

			// If no disk matched or an exception occurred, the waiting text is cleared so no stale
			// status remains.
			if (tbCDResult.Text == "waiting for chkdsk...") tbCDResult.Text = "";
			this.Cursor = Cursors.Arrow;
		}
		/// <summary>
		/// hwSensorsTimer runs only while tab 0 is selected. Tabs 1 and 2 rebuild their combo box
		/// from column 2 of gridComputers, starting at row 1 to skip the header.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			hwSensorsTimer.Enabled = false;

			switch(tabControl1.SelectedIndex) 
			{
				case 0: // hw sensors
					hwSensorsTimer.Enabled = true;
					break;
				case 1:
					// include any new machines for scanning
					this.comboBox2.Items.Clear();
					for (int i = 1; i < this.gridComputers.RowsCount; i++)
						comboBox2.Items.Add(gridComputers[i, 2].Value.ToString());
					break;
				case 2:
					// include any new machines for scanning
					this.comboBox1.Items.Clear();
					for (int i = 1; i < this.gridComputers.RowsCount; i++)
						comboBox1.Items.Add(gridComputers[i, 2].Value.ToString());
					break;
				case 3:
					break;
			}

		}
		private void menuItem10_Click(object sender, System.EventArgs e)
		{
			// Removes every row except header row 0.
			gridComputers.Rows.RemoveRange(1, gridComputers.RowsCount-1);
		}
		/// <summary>
		/// A click on a data cell in column 1 opens \\ followed by that cell's text through the
		/// shell. Errors go to the status bar.
		/// </summary>
		private void gridComputers_Click(object sender, System.EventArgs e)
		{
			if (gridComputers.RowsCount == 1) return;
			if (gridComputers.MouseCell == null) return;
			if (gridComputers.MouseCell.Column == 1 && gridComputers.MouseCell.Row >= 1)
			try
			{
				if (gridComputers.MouseCell != null)
				{
					System.Diagnostics.Process.Start(@"\\" + gridComputers.MouseCell.DisplayText);
				}
				// clear status message
				this.sbpLabel.Text = "";
			}
			catch (Exception ex)
			{
				this.sbpLabel.Text = ex.Message;
			}
		}

		/// <summary>
		/// Runs on a worker thread started by hwSensorsTimer_Tick. The running flag is set on entry
		/// and cleared on exit, so the timer starts at most one worker for this sensor at a time.
		/// All three sensor methods lock the same object, so their WMI queries run one after
		/// another. Only the first processor row returned is read.
		/// </summary>
		private void get_cpuLoad()
		{
			get_cpuLoad_running		= true;
			lock(typeof(System.Threading.Thread))
			{
				string remoteComputer	= label3.Text;
				try
				{
					ConnectionOptions conOptions			= new ConnectionOptions();
					if (!cbAuth.Checked)
					{
						conOptions.Username		= tbUser.Text;
						conOptions.Password		= tbPass.Text;
					}
					ManagementScope m_ConnectScope			= new ManagementScope(@"\\" + remoteComputer + "\\root\\cimv2",conOptions);
					ObjectQuery oQuery						= new ObjectQuery("SELECT * FROM Win32_PerfFormattedData_PerfOS_Processor");
					ManagementObjectSearcher oSearcher		= new ManagementObjectSearcher(m_ConnectScope, oQuery);
					ManagementObjectCollection oReturnCollection = oSearcher.Get();
			
					int cpuUsage = 0;

					foreach ( ManagementObject oReturn in oReturnCollection )
					{
						cpuUsage	= Convert.ToInt32(oReturn["PercentProcessorTime"].ToString());
						break;
					}

					this.tracker1.Value	= cpuUsage;
					this.tbHWcpu.Text = cpuUsage.ToString();
				}
				catch (Exception ex)
				{
					this.sbpLabel.Text = ex.Message;
					this.tracker1.Value = 0;
					this.tbHWcpu.Text = "Error";
				}
			}
			get_cpuLoad_running		= false;
		}
		/// <summary>
		/// Reads free space and size of the disk chosen in cbFixedDisks2 and shows free megabytes
		/// against total. For example, 107374182400 free and 500107862016 total bytes become 102400
		/// and 476940 MB. If no drive matches, both stay 0.
		/// </summary>
		private void get_hddLoad()
		{
			get_hddLoad_running		= true;

			lock(typeof(System.Threading.Thread))
			{
				string remoteComputer	= label3.Text;
				try
				{
					ConnectionOptions conOptions			= new ConnectionOptions();
					if (!cbAuth.Checked)
					{
						conOptions.Username		= tbUser.Text;
						conOptions.Password		= tbPass.Text;
					}
					ManagementScope m_ConnectScope			= new ManagementScope(@"\\" + remoteComputer + "\\root\\cimv2", conOptions);
					ObjectQuery oQuery						= new ObjectQuery("SELECT * FROM Win32_LogicalDisk where DriveType=3");
					ManagementObjectSearcher oSearcher		= new ManagementObjectSearcher(m_ConnectScope, oQuery);
					ManagementObjectCollection oReturnCollection = oSearcher.Get();
			
					long freeSpace	= 0;
					long totalSpace	= 0;

					foreach ( ManagementObject oReturn in oReturnCollection )
					{
						if (oReturn["DriveType"].ToString() == "3" && 
							oReturn["DeviceID"].ToString() == cbFixedDisks2.SelectedItem.ToString().Substring(0, 2))
						{
							freeSpace	= Convert.ToInt64(oReturn["FreeSpace"].ToString());
							totalSpace	= Convert.ToInt64(oReturn["Size"].ToString());
							break;
						}
					}
					
					// convert to MB
					freeSpace		= freeSpace / (1024*1024);
					totalSpace		= totalSpace / (1024*1024);

					this.tracker3.Maximum	= Convert.ToInt32(totalSpace);
					this.tracker3.Value		= Convert.ToInt32(freeSpace);
					this.tbHWhdd.Text = freeSpace.ToString();
				}
				catch (Exception ex)
				{
					this.sbpLabel.Text = ex.Message;
					this.tracker3.Value = 0;
					this.tbHWhdd.Text = "Error";
				}
			}
			get_hddLoad_running		= false;
		}
		/// <summary>
		/// tracker2's maximum comes from get_remote_mem. Its value is AvailableMBytes from the
		/// first memory performance row, so the bar shows free memory against that total.
		/// </summary>
		private void get_memLoad()
		{
			get_memLoad_running		= true;
			try
			{
				// The tracker maximum comes from the remote memory total first; if that fails the
				// method returns with the running flag cleared, so the next tick tries again.
				this.tracker2.Maximum	= Convert.ToInt32(this.get_remote_mem(label3.Text)); 
			}
			catch (Exception)
			{
				this.tracker2.Value = 0;
				this.tbHWmem.Text = "Error";
				get_memLoad_running		= false;
				return;
			}

			lock(typeof(System.Threading.Thread))
			{
				string remoteComputer	= label3.Text;
				try
				{
					ConnectionOptions conOptions			= new ConnectionOptions();
					if (!cbAuth.Checked)
					{
						conOptions.Username		= tbUser.Text;
						conOptions.Password		= tbPass.Text;
					}
					ManagementScope m_ConnectScope			= new ManagementScope(@"\\" + remoteComputer + "\\root\\cimv2",conOptions);
					ObjectQuery oQuery						= new ObjectQuery("SELECT * FROM Win32_PerfFormattedData_PerfOS_Memory");
					ManagementObjectSearcher oSearcher		= new ManagementObjectSearcher(m_ConnectScope, oQuery);
					ManagementObjectCollection oReturnCollection = oSearcher.Get();
					
					int freeMem		= 0;
					foreach ( ManagementObject oReturn in oReturnCollection )
					{
						freeMem		= Convert.ToInt32(oReturn["AvailableMBytes"].ToString()); 
						break;
					}

					this.tracker2.Value	= freeMem;
					this.tbHWmem.Text	= freeMem.ToString();
				}
				catch (Exception ex)
				{
					this.sbpLabel.Text	= ex.Message;
					this.tracker2.Value	= 0;
					this.tbHWmem.Text	= "Error";
				}
			}
			get_memLoad_running	= false;
		}
		private void hwSensorsTimer_Tick(object sender, System.EventArgs e)
		{
			// this is the timer that updates the hw sensor information 
			// in the tab control

			// hw sensors timer should update only if the window state is open or is currently selected
			if (this.WindowState == FormWindowState.Minimized) return;

			// Sensors update only while tab 0 of tabControl2 is selected and label3 holds a real
			// address. A sensor gets a new thread only after its previous run has cleared its
			// flag.
			if (tabControl2.SelectedIndex == 0 && label3.Text != "---.---.---.---" && label3.Text != "888.888.888.888")
			{
				if (!get_cpuLoad_running)
				{
					System.Threading.Thread worker = new System.Threading.Thread(new System.Threading.ThreadStart(this.get_cpuLoad));
					worker.Name = "cpuLoad1";
					worker.Start();
				}
				if (!get_memLoad_running)
				{
					System.Threading.Thread worker = new System.Threading.Thread(new System.Threading.ThreadStart(this.get_memLoad));
					worker.Name = "memLoad1";
					worker.Start();
				}
				if (!get_hddLoad_running)
				{
					System.Threading.Thread worker = new System.Threading.Thread(new System.Threading.ThreadStart(this.get_hddLoad));
					worker.Name = "hddLoad1";
					worker.Start();
				}
			}
		}

		/// <summary>
		/// Keeps the tray menu in step when the window is minimized or restored through the title
		/// bar rather than the tray.
		/// </summary>
		private void Form1_Resize(object sender, System.EventArgs e)
		{
			if (this.WindowState == FormWindowState.Minimized)
			{
				this.openMenu.Visible	= true;
				this.hideMenu.Visible	= false;
			}
			else
			{
				this.openMenu.Visible	= false;
				this.hideMenu.Visible	= true;
			}
		}
		/// <summary>
		/// Hides all five settings panels so treeView1_AfterSelect can then show only those for the
		/// chosen node.
		/// </summary>
		private void hidePanels()
		{
			this.pnlBehavior.Visible	= false;
			this.pnlCompRefresh.Visible = false;
			this.pnlGuardian.Visible	= false;
			this.pnlNetFlow.Visible		= false;
			this.pnlRemoteAccess.Visible = false;
		}
		/// <summary>
		/// Sets the notifier to be closable and to stay up while hovered, then shows the text under
		/// a fixed title.
		/// </summary>
		public void baloon(string baloonText)
		{
			this.taskbarNotifier2.CloseClickable = true;
			this.taskbarNotifier2.EnableSelectionRectangle = false;
			this.taskbarNotifier2.KeepVisibleOnMousOver = true;
			this.taskbarNotifier2.ReShowOnMouseOver = true;
			
			this.taskbarNotifier2.Show("M E S H", baloonText, 200, 3000, 200);
		}
		/// <summary>
		/// Drains messages4notifier oldest first while holding the list's lock, with the notifier
		/// timer paused so no tick starts another drain meanwhile.
		/// </summary>
		private void processMessages()
		{
			this.timerNotifier.Enabled = false;
			lock(this.messages4notifier)
			{
				while (this.messages4notifier.Count > 0)
				{
					baloon(this.messages4notifier[0].ToString());
					this.messages4notifier.RemoveAt(0);
				}
			}
			this.timerNotifier.Enabled = true;
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Only leaf nodes switch panels. General shows two panels, both docked to Fill; a node
			// with any other text leaves all panels hidden.
			if (e.Node.GetNodeCount(true) == 0)
			{
				this.hidePanels();

				switch(e.Node.Text)
				{
					case "General":
						// behavior
						this.pnlBehavior.Dock		= DockStyle.Fill;
						this.pnlBehavior.Visible	= true;
						
						// remote access
						this.pnlRemoteAccess.Dock	= DockStyle.Fill;
						this.pnlRemoteAccess.Visible = true;
						break;

					case "Guardian":
						// guardian
						this.pnlGuardian.Dock		= DockStyle.Fill;
						this.pnlGuardian.Visible	= true;
						break;

					case "NetFlow":
						// netflow
						this.pnlNetFlow.Dock		= DockStyle.Fill;
						this.pnlNetFlow.Visible		= true;
						break;

					case "Computer Info":
						// comp refresh
						this.pnlCompRefresh.Dock	= DockStyle.Fill;
						this.pnlCompRefresh.Visible = true;
						break;
				}
			}
		}
		private void timerNotifier_Tick(object sender, System.EventArgs e)
		{
			// Count is read without the lock as a quick check; processMessages checks it again
			// while holding the lock.
			if (messages4notifier.Count > 0)
				this.processMessages();
		}
	}
}
