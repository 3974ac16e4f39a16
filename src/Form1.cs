/*
 * Holds the main window's behaviour for four grids of remote Windows machines: Guardian ends named
 * processes, and NetFlow samples network interface byte counters through WMI. Form1_Load builds
 * each grid's header row, loads its saved rows and fills the settings controls from the
 * application settings. The WMI calls read the user, password and current-user choice from those
 * controls. Two timers start worker threads, Kill and NetFlow, which lock on the same object, so a
 * Guardian scan and a NetFlow pass never run at once. Each worker reports to its own log box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using System.Net.NetworkInformation;
using SourceGrid2;
using SourceGrid2.Cells.Real;
using SourceGrid2.Cells;
using System.Collections.Generic;
using Tracker;
using ColumnHeader = SourceGrid2.Cells.Real.ColumnHeader;
using CheckBox = SourceGrid2.Cells.Real.CheckBox;
using Button = SourceGrid2.Cells.Real.Button;

namespace mesh
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Every grid follows the same order. It sets the column count, inserts header row 0, fills
		/// the rows, then stretches the columns. Row 0 must exist before loading, because every
		/// handler treats row 1 onward as data.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
				// The splash window stays up for the whole load and is closed only at the end of
				// this method.
				splash.ShowSplashScreen();
				//define progressbar position in the statusbar
				statusBar1.Controls.Add(osProgress1);
				
				#region Computers Grid
				// Each step pauses 150 ms after updating the splash text, so every status stays
				// readable for a moment.
				splash.SetStatus("Loading computers...");
				System.Threading.Thread.Sleep(150);
				//style stuff
				gridComputers.ColumnsCount = 4;
				// Guardian, NetFlow and WakeUp insert new entries at row 1, so the header must
				// already sit at row 0.
				gridComputers.Rows.Insert(0);
				gridComputers[0,0] = new ColumnHeader("");
				gridComputers[0,1] = new ColumnHeader("IP");
				gridComputers[0,2] = new ColumnHeader("Name");
				gridComputers[0,3] = new ColumnHeader("Ping");
				
				// Rows are never shorter than one line of the grid's font.
				gridComputers.AutoSizeMinHeight=gridComputers.Font.Height;
				//data load
				LoadComputersList();

				//auto size width
				gridComputers.AutoStretchColumnsToFitWidth=true;
				gridComputers.StretchColumnsToFitWidth();
				// Growing the width by one pixel and shrinking it back leaves the size unchanged
				// but raises two resizes while column stretching is on.
				gridComputers.Width = gridComputers.Width+1;
				gridComputers.Width = gridComputers.Width-1;
				#endregion
				
				#region Guardian Grid
				splash.SetStatus("Loading Guardian...");
				System.Threading.Thread.Sleep(150);
				//style stuff
				gridList.ColumnsCount = 4;
				gridList.Rows.Insert(0);
				gridList[0,0] = new ColumnHeader("Computer");
				gridList[0,1] = new ColumnHeader("Process");
				gridList[0,2] = new ColumnHeader("Skip");	
				gridList[0,3] = new ColumnHeader("");
				
				gridList.AutoSizeMinHeight=gridList.Font.Height;
				//data load
				LoadGuardianList();

				//auto size width
				gridList.AutoStretchColumnsToFitWidth=true;
				gridList.StretchColumnsToFitWidth();
				gridList.Width = gridList.Width+1;
				gridList.Width = gridList.Width-1;
				#endregion

				#region NetFlow Grid
				splash.SetStatus("Loading NetFlow...");
				System.Threading.Thread.Sleep(150);
				//style stuff
				grid2.ColumnsCount = 6;
				grid2.Rows.Insert(0);
				grid2[0,0] = new ColumnHeader("Computer");
				grid2[0,1] = new ColumnHeader("Interface");
				grid2[0,2] = new ColumnHeader("BandWidth");
				grid2[0,3] = new ColumnHeader("Received KB/s");
				grid2[0,4] = new ColumnHeader("Sent KB/s");
				grid2[0,5] = new ColumnHeader("");
				
				grid2.AutoSizeMinHeight=grid2.Font.Height;
				//data load
				LoadNetFlowList();

				//auto size width
				grid2.AutoStretchColumnsToFitWidth=true;
				grid2.StretchColumnsToFitWidth();
				grid2.Width = grid2.Width+1;
				grid2.Width = grid2.Width-1;
				#endregion

				#region WakeUp Grid
				splash.SetStatus("Loading WakeUp...");
				System.Threading.Thread.Sleep(150);
				//style stuff
				grid3.ColumnsCount = 5;
				grid3.Rows.Insert(0);
				grid3[0,0] = new ColumnHeader("");
				grid3[0,1] = new ColumnHeader("Name");
				grid3[0,2] = new ColumnHeader("IP");
				grid3[0,3] = new ColumnHeader("MAC Address");
				grid3[0,4] = new ColumnHeader("");
				
				grid3.AutoSizeMinHeight=grid3.Font.Height;
				//data load
				LoadWakeUpList();
				
				//auto size width
				grid3.AutoStretchColumnsToFitWidth=true;
				grid3.StretchColumnsToFitWidth();
				grid3.Width = grid3.Width+1;
				grid3.Width = grid3.Width-1;
				#endregion
				#region IPMonitor
				splash.SetStatus("Loading Monitor...");
				System.Threading.Thread.Sleep(150);
				// The monitor and zapper controls get this form passed in and fill their tab
				// pages.
				ipmonitor IPMonitorControl = new ipmonitor(this);
				IPMonitorControl.Parent=tabPage13;
				IPMonitorControl.Show();
				IPMonitorControl.Dock = System.Windows.Forms.DockStyle.Fill;
				#endregion
				#region Zapper
				splash.SetStatus("Loading Zapper...");
				System.Threading.Thread.Sleep(150);
				Zapper ZapperControl = new Zapper(this);
				ZapperControl.Parent=tabPage2;
				ZapperControl.Show();
				ZapperControl.Dock = System.Windows.Forms.DockStyle.Fill;
				#endregion

				#region Load config
				splash.SetStatus("Loading Configuration...");
				System.Threading.Thread.Sleep(150);
				//load settings in the UI
				string user = System.Configuration.ConfigurationSettings.AppSettings["user"];
				string pass = System.Configuration.ConfigurationSettings.AppSettings["pass"];
				string ipaddress = System.Configuration.ConfigurationSettings.AppSettings["ipaddress"];
				string ipaddressfrom = System.Configuration.ConfigurationSettings.AppSettings["ipaddressfrom"];
				string ipaddressto = System.Configuration.ConfigurationSettings.AppSettings["ipaddressto"];
				bool useCurrUsr = true;
				// Only the exact text "false" turns this off. A missing or differently spelled
				// value leaves the current-user login on.
				if (System.Configuration.ConfigurationSettings.AppSettings["useCurrUsr"] == "false"){useCurrUsr = false;}
				string netflowtimer = System.Configuration.ConfigurationSettings.AppSettings["netflowtimer"];
				string guardiantimer =  System.Configuration.ConfigurationSettings.AppSettings["guardiantimer"];
				bool refresh_tab = true;
				if (System.Configuration.ConfigurationSettings.AppSettings["refreshtab"] == "false"){refresh_tab = false;}
				// The exit choice works the same way: "false" selects plain exit, and anything
				// else, including a missing key, selects minimise to tray.
				if (System.Configuration.ConfigurationSettings.AppSettings["minimizeonexit"] == "false"){rbExit.Checked = true;}
				else{rbTray.Checked = true;}
				
				tbUser.Text = user;
				// The stored password is decrypted before it goes into the settings box, and the
				// WMI calls read it from there.
				tbPass.Text = EncDec.Decrypt(pass,"mEsH"); //decode password and set in the UI
				tbMain.Text = ipaddress;
				tbBegin.Text = ipaddressfrom;
				tbEnd.Text = ipaddressto;
				cbAuth.Checked = useCurrUsr;
				// A missing timer key makes Convert.ToInt32 see null and return 0.
				nudGuardian.Value = Convert.ToInt32(guardiantimer);
				nudNetFlow.Value = Convert.ToInt32(netflowtimer);	
				// The up-down values are seconds and the timers want milliseconds, so 5 becomes
				// 5000.
				timer1.Interval = Convert.ToInt16(nudGuardian.Value)*1000;
				timer2.Interval = Convert.ToInt16(nudNetFlow.Value)*1000;
				nudScanInterval.Value = Convert.ToInt16(System.Configuration.ConfigurationSettings.AppSettings["tabinforefresh"]);
				cbRefresh.Checked = refresh_tab;
				//kill splash
				System.Threading.Thread.Sleep(1000);
				splash.CloseForm();
				#endregion
		}

		/// <summary>
		/// Adds a Guardian rule that pairs the chosen computer with the typed process name. Its
		/// Skip box starts unchecked, so the next scan acts on the rule.
		/// </summary>
		private void button6_Click(object sender, System.EventArgs e)
		{
			//insert row after header
			gridList.Rows.Insert(1); 
			//write cells data
			gridList[1,0] = new Cell(comboBox1.Text);
			gridList[1,1] = new Cell(tbProcess.Text);
			gridList[1,2] = new CheckBox(false);
			gridList[1,3] = new Button("Remove",new PositionEventHandler(Click_Remove));
		}

		/// <summary>
		/// The button reports its current row, so removal still hits the right row after inserts
		/// above it have moved it down.
		/// </summary>
		private void Click_Remove(object sender, PositionEventArgs e)
		{
			gridList.Rows.Remove(e.Position.Row);
		}

		private void tabControl2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Only the SysInfo tab is handled. It loads its data on the first visit and keeps it
			// on later visits.
			switch (tabControl2.SelectedTab.Text)
			{
				case "SysInfo":
					if (sysInfo.Loaded==false)
						sysInfo.Refresh();
					break;
			}
		}

		private void button7_Click(object sender, System.EventArgs e)
		{
			// The button's image index holds Guardian's state: 0 means stopped, 1 means running.
			if (button7.ImageIndex==0)
			{
				button7.ImageIndex=1;
				timer1.Enabled = true;
				tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" Guardian started");
				sbpGuardianStatus.Text="On";
				sbpGuardianStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Sunken;
				baloon("Guardian is now started!");
			}
			else
			{button7.ImageIndex=0;
				timer1.Enabled = false;
				tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" Guardian stopped");
				sbpGuardianStatus.Text="Off";
				sbpGuardianStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
				baloon("Guardian is now stopped!");
			}
		}

		/// <summary>
		/// Ends every process on the machine whose caption matches proc_name, ignoring case, and
		/// writes one log line per match. Failures of the connection or query are caught and logged
		/// instead of being thrown.
		/// </summary>
		public void KillProcess(string machine,string proc_name)
		{
			try
			{
				//build credentials
				ConnectionOptions options = new ConnectionOptions();
				// When "current user" is checked, no username is set and the connection uses the
				// running account. Otherwise the settings tab supplies the credentials.
				if(cbAuth.Checked == false)
				{
					options.Username = tbUser.Text;
					options.Password = tbPass.Text;
				}
				ManagementScope scope = new ManagementScope("\\\\"+machine+"\\root\\cimv2", options);

				//mange objects
				ObjectQuery query = new ObjectQuery("SELECT * FROM win32_process");
				ManagementObjectSearcher searcher =
					new ManagementObjectSearcher(scope, query);

				//get all processes
				ManagementObjectCollection processList = searcher.Get();
			
				//WMI Terminate Reason Code Enumeration
				ManagementClass mgmtClass = new ManagementClass("Win32_Process");
				ManagementBaseObject inParams = mgmtClass.GetMethodParameters("Terminate");
				// The same input parameters object, with Reason 0, serves every Terminate call in
				// the loop.
				inParams["Reason"] = 0;

				//kill procedure
				int ReturnValue=0;
				bool killed = false;
				foreach (ManagementObject process in processList)
				{		
					// A name such as "NOTEPAD.EXE" matches "notepad.exe". Every matching process
					// is terminated, not just the first.
					if(process["Caption"].ToString().ToUpper()==proc_name.ToUpper())
					{
						ManagementBaseObject outParams = process.InvokeMethod("Terminate", inParams, null);

						// The Terminate return code picks the log text. Only code 0 sends a
						// message to the notifier list.
						ReturnValue = Convert.ToInt32(outParams["returnValue"]);
						switch(ReturnValue)
						{
							case 0:
								//Successful completion
								tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" ["+proc_name+"/"+machine+": Successful completion. Process terminated.");
								messages4notifier.Add("Killed "+proc_name+"/"+machine+" !");
								break;
							case 2:
								//Access denied
								tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" ["+proc_name+"/"+machine+": Access denied.");
								break;
							case 3:
								//Insufficient privilege
								tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" ["+proc_name+"/"+machine+": Insufficient privilege.");
								break;
							case 8:
								//Unknown failure
								tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" ["+proc_name+"/"+machine+": Unknown failure.");
								break;
							case 9:
								//Path not found
								tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" ["+proc_name+"/"+machine+": Path not found.");
								break;
							case 21:
								//Invalid parameter
								tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" ["+proc_name+"/"+machine+": Invalid parameter.");
								break;
							default:
								tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" ["+proc_name+"/"+machine+": Unknown exit code");
								break;
						}		
						// The flag is set after any Terminate attempt, even a failed one, so "not
						// found" means that no caption matched.
						killed = true;
					}
				}
				if (killed==false)
				{
					tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" ["+proc_name+"/"+machine+"]: Process not found.");
				}
			}
			catch(Exception er)
			{
				// The log line carries the exception message, such as a refused connection or bad
				// credentials.
				tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" ["+proc_name+"/"+machine+": "+er.Message);
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Row 0 is the header, so a count of 1 means no rules and no thread is started.
			if (gridList.RowsCount>1)
			{
				// Each tick starts a new thread. A tick that arrives while a scan runs waits on
				// the lock in Kill.
				System.Threading.Thread thdTemp= new System.Threading.Thread(new System.Threading.ThreadStart(Kill));
				thdTemp.Name="Guardian1";
				thdTemp.Start();
			}
		}
	
		/// <summary>
		/// Runs on a worker thread. Rules whose Skip box is unchecked are passed to KillProcess one
		/// at a time.
		/// </summary>
		public void Kill()
		{
			try
			{
				// NetFlow locks on the same object, so the two workers take turns.
				lock (typeof(System.Threading.Thread))
				{
					// Row 0 is the header, so data rows run from 1 to RowsCount-1. The rows are
					// taken on the window's thread first, so rows the user adds or removes
					// meanwhile don't shift the scan.
					CellBase[][] rows = RowsOf(gridList);
					for (int i=1;i<=rows.Length-1;i++)
					{
						// The Skip checkbox's value prints as "False" when unchecked. Those rows
						// are acted on, and checked rows are passed over.
						if (rows[i][2].Value.ToString() == "False")
						{
							KillProcess(rows[i][0].Value.ToString(),rows[i][1].Value.ToString());
						}
					}
				}
				System.Threading.Thread.Sleep(1);
				// Aborting its own thread raises ThreadAbortException. Its message leads the catch
				// below to write the normal end-of-scan line.
				System.Threading.Thread.CurrentThread.Abort();
			}
			catch(Exception er)
			{
				// The abort message separates a normal finish from a real error. Both are logged.
				if (er.Message=="Thread was being aborted.")
				{	
					tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+": Guardian killer ended scanning processes.");
				}
				else
				{
					tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+": "+er.Message);
				}
			}		
		}

		private void button8_Click(object sender, System.EventArgs e)
		{
			// A value of 10 seconds gives 10000 ms, and the log shows 10000/1000 = 10.
			timer1.Interval = Convert.ToInt16(nudGuardian.Value)*1000;
			tbLog.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+": Guardian interval set to "+timer1.Interval/1000+" seconds");
		}

		private void CloseClick(object obj, EventArgs ea)
		{
			taskbarNotifier2.Hide();
		}

		/// <summary>
		/// Applies the NetFlow interval as button8 does for Guardian. NetFlow also divides by this
		/// interval when it turns byte counts into rates.
		/// </summary>
		private void button9_Click(object sender, System.EventArgs e)
		{
			timer2.Interval = Convert.ToInt16(nudNetFlow.Value)*1000;
			tbLog2.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+": Refresh interval set to "+timer2.Interval/1000+" seconds");
		}

		/// <summary>
		/// Adds a NetFlow row for the chosen computer and interface. The "?" cells hold their place
		/// until the first sample.
		/// </summary>
		private void button11_Click(object sender, System.EventArgs e)
		{
			//make sure the user didnt select an empty interface
			if (comboBox3.Text != "")
			{
				//insert row after header
				grid2.Rows.Insert(1);
				//write cells data
				grid2[1,0] = new Cell(comboBox2.Text);
				grid2[1,1] = new Cell(comboBox3.Text);
				grid2[1,2] = new Cell("?");
				grid2[1,3] = new Cell("?");
				grid2[1,4] = new Cell("?");
				grid2[1,5] = new Button("Remove",new PositionEventHandler(Click_Remove2));
			}
		}

		/// <summary>
		/// Lists the interface names of the network performance class on the computer into
		/// comboBox3. On failure the error goes to the status bar and the list stays empty.
		/// </summary>
		public void get_net_interfaces(string computer)
		{
			try
			{
				//WBEMC connection options
				ConnectionOptions options = new ConnectionOptions();
				if(cbAuth.Checked == false)
				{
					options.Username = tbUser.Text;
					options.Password = tbPass.Text;
				}
				//WBEMC connection scope
				ManagementScope scope = new ManagementScope("\\\\"+computer+"\\root\\cimv2", options);

				//in WMI.WIN32 qyery is a value that represent what we want from the wbem speaker
				ObjectQuery query;
				//with the last filled in objects we get the object searching engine:
				//query the object bassed on scope and query. in this case: computer and Win32_PerfRawData_Tcpip_NetworkInterface
				ManagementObjectSearcher searcher;

				//now we get the data
				//searcher.Get returns an iterator so from object searcher we get the collection of the result
				//of the query
				ManagementObjectCollection collection;

				//for NICs get Win32_PerfRawData_Tcpip_NetworkInterface
				query = new ObjectQuery("SELECT * FROM Win32_PerfRawData_Tcpip_NetworkInterface");

				searcher = new ManagementObjectSearcher(scope,query);
			
				collection = searcher.Get();

				//in this foreach..each entry contains in the colection we have a new object (each NIC is an object)
				foreach (ManagementObject mo in collection)
				{
					// These names are the exact strings that get_net_interface_data compares
					// against later.
					comboBox3.Items.Add(mo["Name"].ToString());
				}
			}
			catch(Exception er)
			{
				sbpLabel.Text=er.Message;
			}
		}

		/// <summary>
		/// Reads one property, wich_data, of the interface called intface from the WMI class
		/// what_data on the computer. It returns the value as text, "?" when no interface matches,
		/// or "Error" on failure.
		/// </summary>
		public string get_net_interface_data(string computer,string intface,string what_data,string wich_data)
		{
			try
			{
				ConnectionOptions options = new ConnectionOptions();
				if(cbAuth.Checked == false)
				{
					options.Username = tbUser.Text;
					options.Password = tbPass.Text;
				}
				ManagementScope scope = new ManagementScope("\\\\"+computer+"\\root\\cimv2", options);
				ObjectQuery query;
				// what_data is placed straight into the query as the class name, and all instances
				// are read and then filtered here.
				query = new ObjectQuery("SELECT * FROM "+what_data);
				ManagementObjectSearcher searcher;
				searcher = new ManagementObjectSearcher(scope,query);
				ManagementObjectCollection collection;
				collection = searcher.Get();
				string _data = "?";
				foreach (ManagementObject mo in collection)
				{
					// Interface names must match exactly, case included, the names listed by
					// get_net_interfaces; with no match the result stays "?", which makes
					// Convert.ToInt64 throw in the caller.
					if (mo["Name"].ToString() == intface)
					{
						_data = mo[wich_data].ToString();
						break;
					}
				}	
				return _data;
			}
			catch(Exception er)
			{
				sbpLabel.Text=er.Message;
				// "Error" cannot be parsed as a number, so in NetFlow this fails that row's
				// Convert.ToInt64.
				return "Error";
			}
		}
	
		/// <summary>
		/// Runs on a worker thread and fills bandwidth, received and sent columns for each NetFlow
		/// row. Any row's failure is caught and logged without stopping the other rows.
		/// </summary>
		public void NetFlow()
		{			
			try
			{
				lock (typeof(System.Threading.Thread))
				{
					// The rows' cells are taken on the window's thread and the results go to those
					// cells, wherever rows added or removed meanwhile have moved them.
					CellBase[][] rows = RowsOf(grid2);
					for (int i=1;i<=rows.Length-1;i++)
					{				
						try
						{
							//bandwidth
							rows[i][2].Value=Convert.ToInt64(get_net_interface_data(rows[i][0].Value.ToString(),rows[i][1].Value.ToString(),"Win32_PerfRawData_Tcpip_NetworkInterface","CurrentBandwidth"))/1000000+" Mbps";
						
							//Received
							if (!oldReceived.ContainsKey(rows[i][3]))
							{
								// The counters are running byte totals, so the first pass only
								// stores a baseline and shows "?". The baseline is keyed by the
								// cell object, so it stays with its row when rows move.
								rows[i][3].Value="? KB/s";
								oldReceived[rows[i][3]]=Convert.ToInt64(get_net_interface_data(rows[i][0].Value.ToString(),rows[i][1].Value.ToString(),"Win32_PerfRawData_Tcpip_NetworkInterface","BytesReceivedPerSec"));
							}
							else
							{
								long newvalue = Convert.ToInt64(get_net_interface_data(rows[i][0].Value.ToString(),rows[i][1].Value.ToString(),"Win32_PerfRawData_Tcpip_NetworkInterface","BytesReceivedPerSec"));
								// Example with a 5 s interval: 5242880 new bytes give 5242880/1024
								// = 5120, then 5120/5 = 1024 KB/s. Integer division drops
								// fractions.
								rows[i][3].Value=((newvalue-oldReceived[rows[i][3]])/1024)/(timer2.Interval/1000)+" KB/s";
								oldReceived[rows[i][3]]=newvalue;
							}
							//Sent
							if (!oldSent.ContainsKey(rows[i][4]))
							{
								rows[i][4].Value="? KB/s";
								oldSent[rows[i][4]]=Convert.ToInt64(get_net_interface_data(rows[i][0].Value.ToString(),rows[i][1].Value.ToString(),"Win32_PerfRawData_Tcpip_NetworkInterface","BytesSentPerSec"));
							}
							else
							{
								long newvalue = Convert.ToInt64(get_net_interface_data(rows[i][0].Value.ToString(),rows[i][1].Value.ToString(),"Win32_PerfRawData_Tcpip_NetworkInterface","BytesSentPerSec"));
								// Sent rates follow the received calculation, with their own
								// baseline table keyed by the sent cell.
								rows[i][4].Value=((newvalue-oldSent[rows[i][4]])/1024)/(timer2.Interval/1000)+" KB/s";
								oldSent[rows[i][4]]=newvalue;
							}	
						}
						catch (Exception er2)
						{
							// The computer name in the log points to the row that failed. That
							// row's earlier columns may already show new values.
							tbLog2.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+": "+er2.Message+" ["+rows[i][0].Value.ToString()+"]");
						}
					}
				}
				System.Threading.Thread.Sleep(1);
				// A self-abort ends the pass, and the catch turns it into the "Network data
				// collected." line.
				System.Threading.Thread.CurrentThread.Abort();
			}
			catch(Exception er)
			{
				if (er.Message=="Thread was being aborted.")
				{	
					tbLog2.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+": Network data collected.");
				}
				else
				{
					tbLog2.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+": "+er.Message);
				}
			}		
		}

		/// <summary>
		/// Starts a NetFlow pass only when at least one data row exists below the header.
		/// </summary>
		private void timer2_Tick(object sender, System.EventArgs e)
		{
			if (grid2.RowsCount>1)
			{
				System.Threading.Thread thdTemp= new System.Threading.Thread(new System.Threading.ThreadStart(NetFlow));
				thdTemp.Name="NetFlow1";
				thdTemp.Start();
			}
		}

		/// <summary>
		/// Toggles NetFlow the same way button7 toggles Guardian, with image index 0 meaning
		/// stopped.
		/// </summary>
		private void button10_Click(object sender, System.EventArgs e)
		{
			if (button10.ImageIndex==0)
			{
				button10.ImageIndex=1;
				timer2.Enabled = true;
				tbLog2.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" NetFlow started");
				sbpNetFlowStatus.Text="On";
				sbpNetFlowStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Sunken;
				baloon("NetFlow is now started!");
			}
			else
			{
				button10.ImageIndex=0;
				timer2.Enabled = false;
				tbLog2.AppendText("\r\n"+DateTime.Now.ToLongTimeString()+" NetFlow stopped");
				sbpNetFlowStatus.Text="Off";
				sbpNetFlowStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
				baloon("NetFlow is now stopped!");
			}
		}

		/// <summary>
		/// Reloads the interface list for the chosen computer. If it comes back empty, Items[0]
		/// throws and the user is told to check the credentials.
		/// </summary>
		private void button12_Click(object sender, System.EventArgs e)
		{
			comboBox3.Items.Clear();
			get_net_interfaces(comboBox2.Text);
			try
			{
				comboBox3.Text = comboBox3.Items[0].ToString();
			}
			catch (Exception){MessageBox.Show("Set proper user/password in Settings tab!","Access Denied",MessageBoxButtons.OK,MessageBoxIcon.Warning);}
		}

		/// <summary>
		/// Removes the NetFlow row whose button was clicked.
		/// </summary>
		private void Click_Remove2(object sender, PositionEventArgs e)
		{
			grid2.Rows.Remove(e.Position.Row);
		}

		/// <summary>
		/// Removes the WakeUp row whose button was clicked, using the same clicked-row rule.
		/// </summary>
		private void Click_Remove3(object sender, PositionEventArgs e)
		{
			grid3.Rows.Remove(e.Position.Row);
		}

		private void cbRefresh_CheckedChanged(object sender, System.EventArgs e)
		{
			// The scan interval is in seconds, so 30 becomes 30000 ms, and timer3 runs only while
			// the box is checked.
			timer3.Interval = ((int)nudScanInterval.Value)*1000;
			timer3.Enabled = cbRefresh.Checked;
		}
	}
}
