/*
 * Keeps a list of hosts and, on a countdown, pings each one and checks the service ports that were
 * ticked when it was added. Alerts go out by mail or by opening a file. A one-second timer counts
 * down the lbNextCheck label, and when the count passes zero it starts checkList on a new thread.
 * checkList sends every change to the list and the controls back to the window's thread through
 * Invoke. Rows are written to monitor.dat next to the executable on Dispose and read back on the
 * first Load. Alert settings come from the app settings on Load and go to the parent form's
 * SetValue when the window receives a close or end-session message. Adding, checking, saving and
 * loading all share one column order: host, IP, ping, HTTP, DNS, SNMP, SMTP, MS SQL, last poll.
 */
namespace mesh
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using CCard.Net.Sockets;

	public class ipmonitor : System.Windows.Forms.UserControl
	{
		// define windows message constants... there's got to be a better way to get these, but...
		const int WM_QUERYENDSESSION	= 0x11;
		const int WM_CLOSE				= 0x10;
		const int WM_QUIT				= 0x12;
		const int WM_DESTROY			= 0x2;

		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lbNextCheck;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox tbMSSQLPort;
		private System.Windows.Forms.TextBox tbSMTPPort;
		private System.Windows.Forms.TextBox tbSNMPPort;
		private System.Windows.Forms.TextBox tbDNSPort;
		private System.Windows.Forms.TextBox tbHTTPPort;
		private System.Windows.Forms.CheckBox cbMSSQL;
		private System.Windows.Forms.CheckBox cbSmtp;
		private System.Windows.Forms.CheckBox cbSnmp;
		private System.Windows.Forms.CheckBox cbDns;
		private System.Windows.Forms.CheckBox cbHttp;
		private System.Windows.Forms.RadioButton rbIP;
		private System.Windows.Forms.RadioButton rbHost;
		private System.Windows.Forms.TextBox tbIP;
		private System.Windows.Forms.TextBox tbHost;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.TextBox tbAlertSoundFile;
		private System.Windows.Forms.RadioButton rbAlertNone;
		private System.Windows.Forms.RadioButton rbAlertSound;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.RadioButton rbAlertMail;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader chPing;
		private System.Windows.Forms.ColumnHeader chHTTP;
		private System.Windows.Forms.ColumnHeader chDNS;
		private System.Windows.Forms.ColumnHeader chSNMP;
		private System.Windows.Forms.ColumnHeader chSMTP;
		private System.Windows.Forms.ColumnHeader chSQL;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.Button button7;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ColumnHeader chHost;
		private System.Windows.Forms.ColumnHeader chIP;
		private System.Windows.Forms.ColumnHeader chLastPool;
		private System.Windows.Forms.TextBox tbMailAlertRecipient;
		private System.Windows.Forms.TextBox tbMailServerPort;
		private System.Windows.Forms.TextBox tbMailServer;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu ctmCompList;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.CheckBox cbAttachTrace;
		private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// Minutes between passes, copied from numericUpDown1, whose range is 1 to 60. The
		/// countdown is reset to checkInterval*60 seconds after each pass starts.
		/// </summary>
		private int checkInterval = 1;
		/// <summary>
		/// Must be non-null. Alerts, status updates, the on/off toggle and SaveSettings all use it
		/// directly.
		/// </summary>
		private Form1 parentForm = null;
		/// <summary>
		/// Set for the length of a pass. While it is set, timer1_Tick returns without counting
		/// down.
		/// </summary>
		private bool checkInProgress = false;
		/// <summary>
		/// Makes a second Load event skip reloading, so the file does not replace rows that were
		/// added since the first load.
		/// </summary>
		private bool alreadyLoaded = false;

		public ipmonitor(Form1 frm)
		{
			InitializeComponent();
			parentForm = frm;
		}

		/// <summary>
		/// Each of the four messages triggers SaveSettings, so one shutdown can save more than
		/// once. Every message is still passed to base, so closing goes ahead as normal.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// listen for specific windows messages we're interested in
			if (m.Msg == WM_QUERYENDSESSION)
			{
				SaveSettings();
			}
			if (m.Msg == WM_CLOSE)
			{
				SaveSettings();
			}
			if (m.Msg == WM_QUIT)
			{
				SaveSettings();
			}
			if (m.Msg == WM_DESTROY)
			{
				SaveSettings();
			}
			
			// pass all messages to base...
			base.WndProc(ref m);
		}

		/// <summary>
		/// The rows are saved first, while listView1 still holds them, and this happens whatever
		/// the value of disposing.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			SaveListDataToFile();
		
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the controls. All five service boxes start ticked. Both alert groups start
		/// disabled until their radio button is chosen. timer1 ticks every 1000 ms but stays off
		/// until button7 turns it on. The column order set on listView1 here fixes the sub-item
		/// indexes that every other method uses.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (ipmonitor));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.button7 = new System.Windows.Forms.Button();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.lbNextCheck = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tbMSSQLPort = new System.Windows.Forms.TextBox();
			this.tbSMTPPort = new System.Windows.Forms.TextBox();
			this.tbSNMPPort = new System.Windows.Forms.TextBox();
			this.tbDNSPort = new System.Windows.Forms.TextBox();
			this.tbHTTPPort = new System.Windows.Forms.TextBox();
			this.cbMSSQL = new System.Windows.Forms.CheckBox();
			this.cbSmtp = new System.Windows.Forms.CheckBox();
			this.cbSnmp = new System.Windows.Forms.CheckBox();
			this.cbDns = new System.Windows.Forms.CheckBox();
			this.cbHttp = new System.Windows.Forms.CheckBox();
			this.rbIP = new System.Windows.Forms.RadioButton();
			this.rbHost = new System.Windows.Forms.RadioButton();
			this.tbIP = new System.Windows.Forms.TextBox();
			this.tbHost = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.tbAlertSoundFile = new System.Windows.Forms.TextBox();
			this.rbAlertNone = new System.Windows.Forms.RadioButton();
			this.rbAlertSound = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbAttachTrace = new System.Windows.Forms.CheckBox();
			this.tbMailAlertRecipient = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.tbMailServerPort = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.tbMailServer = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.rbAlertMail = new System.Windows.Forms.RadioButton();
			this.listView1 = new System.Windows.Forms.ListView();
			this.chHost = new System.Windows.Forms.ColumnHeader();
			this.chIP = new System.Windows.Forms.ColumnHeader();
			this.chPing = new System.Windows.Forms.ColumnHeader();
			this.chHTTP = new System.Windows.Forms.ColumnHeader();
			this.chDNS = new System.Windows.Forms.ColumnHeader();
			this.chSNMP = new System.Windows.Forms.ColumnHeader();
			this.chSMTP = new System.Windows.Forms.ColumnHeader();
			this.chSQL = new System.Windows.Forms.ColumnHeader();
			this.chLastPool = new System.Windows.Forms.ColumnHeader();
			this.ctmCompList = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(608, 184);
			this.tabControl1.TabIndex = 14;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.button7);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.numericUpDown1);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.lbNextCheck);
			this.tabPage1.Controls.Add(this.groupBox1);
			this.tabPage1.Controls.Add(this.rbIP);
			this.tabPage1.Controls.Add(this.rbHost);
			this.tabPage1.Controls.Add(this.tbIP);
			this.tabPage1.Controls.Add(this.tbHost);
			this.tabPage1.Controls.Add(this.button1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(600, 158);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Add Computer";
			// 
			// button7
			// 
			this.button7.BackColor = System.Drawing.Color.SkyBlue;
			this.button7.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button7.ImageIndex = 0;
			this.button7.ImageList = this.imageList2;
			this.button7.Location = new System.Drawing.Point(368, 8);
			this.button7.Name = "button7";
			this.button7.Size = new System.Drawing.Size(165, 47);
			this.button7.TabIndex = 24;
			this.button7.Click += new System.EventHandler(this.button7_Click);
			// 
			// imageList2
			// 
			this.imageList2.ImageSize = new System.Drawing.Size(165, 47);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.White;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(488, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 23;
			this.label3.Text = "minute(s)";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(360, 88);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 22;
			this.label1.Text = "Check interval";
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Location = new System.Drawing.Point(440, 85);
			this.numericUpDown1.Maximum = new System.Decimal(new int[] {
																		   60,
																		   0,
																		   0,
																		   0});
			this.numericUpDown1.Minimum = new System.Decimal(new int[] {
																		   1,
																		   0,
																		   0,
																		   0});
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(48, 20);
			this.numericUpDown1.TabIndex = 21;
			this.toolTip1.SetToolTip(this.numericUpDown1, "Check interval (minutes)");
			this.numericUpDown1.Value = new System.Decimal(new int[] {
																		 1,
																		 0,
																		 0,
																		 0});
			this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(400, 112);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 20;
			this.label2.Text = "Next check in...";
			// 
			// lbNextCheck
			// 
			this.lbNextCheck.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbNextCheck.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lbNextCheck.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbNextCheck.Location = new System.Drawing.Point(400, 128);
			this.lbNextCheck.Name = "lbNextCheck";
			this.lbNextCheck.TabIndex = 19;
			this.lbNextCheck.Text = "60";
			this.lbNextCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.toolTip1.SetToolTip(this.lbNextCheck, "Next scheduled check");
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.tbMSSQLPort);
			this.groupBox1.Controls.Add(this.tbSMTPPort);
			this.groupBox1.Controls.Add(this.tbSNMPPort);
			this.groupBox1.Controls.Add(this.tbDNSPort);
			this.groupBox1.Controls.Add(this.tbHTTPPort);
			this.groupBox1.Controls.Add(this.cbMSSQL);
			this.groupBox1.Controls.Add(this.cbSmtp);
			this.groupBox1.Controls.Add(this.cbSnmp);
			this.groupBox1.Controls.Add(this.cbDns);
			this.groupBox1.Controls.Add(this.cbHttp);
			this.groupBox1.Location = new System.Drawing.Point(184, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(168, 144);
			this.groupBox1.TabIndex = 18;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Check for";
			// 
			// tbMSSQLPort
			// 
			this.tbMSSQLPort.Location = new System.Drawing.Point(120, 112);
			this.tbMSSQLPort.Name = "tbMSSQLPort";
			this.tbMSSQLPort.Size = new System.Drawing.Size(32, 20);
			this.tbMSSQLPort.TabIndex = 9;
			this.tbMSSQLPort.Text = "1433";
			this.toolTip1.SetToolTip(this.tbMSSQLPort, "MS SQL Server Port");
			// 
			// tbSMTPPort
			// 
			this.tbSMTPPort.Location = new System.Drawing.Point(120, 88);
			this.tbSMTPPort.Name = "tbSMTPPort";
			this.tbSMTPPort.Size = new System.Drawing.Size(32, 20);
			this.tbSMTPPort.TabIndex = 8;
			this.tbSMTPPort.Text = "25";
			this.toolTip1.SetToolTip(this.tbSMTPPort, "SMTP Port");
			// 
			// tbSNMPPort
			// 
			this.tbSNMPPort.Location = new System.Drawing.Point(120, 64);
			this.tbSNMPPort.Name = "tbSNMPPort";
			this.tbSNMPPort.Size = new System.Drawing.Size(32, 20);
			this.tbSNMPPort.TabIndex = 7;
			this.tbSNMPPort.Text = "161";
			this.toolTip1.SetToolTip(this.tbSNMPPort, "SNMP Port");
			// 
			// tbDNSPort
			// 
			this.tbDNSPort.Location = new System.Drawing.Point(120, 40);
			this.tbDNSPort.Name = "tbDNSPort";
			this.tbDNSPort.Size = new System.Drawing.Size(32, 20);
			this.tbDNSPort.TabIndex = 6;
			this.tbDNSPort.Text = "53";
			this.toolTip1.SetToolTip(this.tbDNSPort, "DNS Port");
			// 
			// tbHTTPPort
			// 
			this.tbHTTPPort.Location = new System.Drawing.Point(120, 16);
			this.tbHTTPPort.Name = "tbHTTPPort";
			this.tbHTTPPort.Size = new System.Drawing.Size(32, 20);
			this.tbHTTPPort.TabIndex = 5;
			this.tbHTTPPort.Text = "80";
			this.toolTip1.SetToolTip(this.tbHTTPPort, "HTTP Port");
			// 
			// cbMSSQL
			// 
			this.cbMSSQL.Checked = true;
			this.cbMSSQL.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbMSSQL.Location = new System.Drawing.Point(8, 112);
			this.cbMSSQL.Name = "cbMSSQL";
			this.cbMSSQL.TabIndex = 4;
			this.cbMSSQL.Text = "MS SQL Server";
			// 
			// cbSmtp
			// 
			this.cbSmtp.Checked = true;
			this.cbSmtp.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbSmtp.Location = new System.Drawing.Point(8, 88);
			this.cbSmtp.Name = "cbSmtp";
			this.cbSmtp.TabIndex = 3;
			this.cbSmtp.Text = "SMTP";
			// 
			// cbSnmp
			// 
			this.cbSnmp.Checked = true;
			this.cbSnmp.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbSnmp.Location = new System.Drawing.Point(8, 64);
			this.cbSnmp.Name = "cbSnmp";
			this.cbSnmp.TabIndex = 2;
			this.cbSnmp.Text = "SNMP";
			// 
			// cbDns
			// 
			this.cbDns.Checked = true;
			this.cbDns.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbDns.Location = new System.Drawing.Point(8, 40);
			this.cbDns.Name = "cbDns";
			this.cbDns.TabIndex = 1;
			this.cbDns.Text = "DNS";
			// 
			// cbHttp
			// 
			this.cbHttp.Checked = true;
			this.cbHttp.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbHttp.Location = new System.Drawing.Point(8, 16);
			this.cbHttp.Name = "cbHttp";
			this.cbHttp.TabIndex = 0;
			this.cbHttp.Text = "HTTP";
			// 
			// rbIP
			// 
			this.rbIP.Location = new System.Drawing.Point(8, 40);
			this.rbIP.Name = "rbIP";
			this.rbIP.Size = new System.Drawing.Size(48, 24);
			this.rbIP.TabIndex = 17;
			this.rbIP.Text = "IP";
			this.rbIP.CheckedChanged += new System.EventHandler(this.rbIP_CheckedChanged);
			// 
			// rbHost
			// 
			this.rbHost.Checked = true;
			this.rbHost.Location = new System.Drawing.Point(8, 16);
			this.rbHost.Name = "rbHost";
			this.rbHost.Size = new System.Drawing.Size(48, 24);
			this.rbHost.TabIndex = 16;
			this.rbHost.TabStop = true;
			this.rbHost.Text = "Host";
			// 
			// tbIP
			// 
			this.tbIP.Location = new System.Drawing.Point(56, 40);
			this.tbIP.Name = "tbIP";
			this.tbIP.ReadOnly = true;
			this.tbIP.Size = new System.Drawing.Size(120, 20);
			this.tbIP.TabIndex = 15;
			this.tbIP.Text = "192.168.101.114";
			this.toolTip1.SetToolTip(this.tbIP, "IP address");
			// 
			// tbHost
			// 
			this.tbHost.Location = new System.Drawing.Point(56, 16);
			this.tbHost.Name = "tbHost";
			this.tbHost.Size = new System.Drawing.Size(120, 20);
			this.tbHost.TabIndex = 14;
			this.tbHost.Text = "workstation01";
			this.toolTip1.SetToolTip(this.tbHost, "Hostname");
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(64, 96);
			this.button1.Name = "button1";
			this.button1.TabIndex = 13;
			this.button1.Text = "Add";
			this.toolTip1.SetToolTip(this.button1, "Add computer");
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.groupBox3);
			this.tabPage2.Controls.Add(this.rbAlertNone);
			this.tabPage2.Controls.Add(this.rbAlertSound);
			this.tabPage2.Controls.Add(this.groupBox2);
			this.tabPage2.Controls.Add(this.rbAlertMail);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(600, 158);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Alert Settings";
			this.tabPage2.Visible = false;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label7);
			this.groupBox3.Controls.Add(this.button2);
			this.groupBox3.Controls.Add(this.tbAlertSoundFile);
			this.groupBox3.Enabled = false;
			this.groupBox3.Location = new System.Drawing.Point(224, 32);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(200, 120);
			this.groupBox3.TabIndex = 4;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "File To Open";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 56);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(184, 56);
			this.label7.TabIndex = 2;
			this.label7.Text = "This file can be an application you want to run, a sound file you want to play or" +
				" any other file you want to open.";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(168, 22);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(24, 23);
			this.button2.TabIndex = 1;
			this.button2.Text = "...";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// tbAlertSoundFile
			// 
			this.tbAlertSoundFile.Location = new System.Drawing.Point(8, 24);
			this.tbAlertSoundFile.Name = "tbAlertSoundFile";
			this.tbAlertSoundFile.Size = new System.Drawing.Size(152, 20);
			this.tbAlertSoundFile.TabIndex = 0;
			this.tbAlertSoundFile.Text = "";
			this.toolTip1.SetToolTip(this.tbAlertSoundFile, "Filename to open");
			// 
			// rbAlertNone
			// 
			this.rbAlertNone.Checked = true;
			this.rbAlertNone.Location = new System.Drawing.Point(432, 8);
			this.rbAlertNone.Name = "rbAlertNone";
			this.rbAlertNone.TabIndex = 3;
			this.rbAlertNone.TabStop = true;
			this.rbAlertNone.Text = "Do Nothing";
			this.toolTip1.SetToolTip(this.rbAlertNone, "No alerts");
			// 
			// rbAlertSound
			// 
			this.rbAlertSound.Location = new System.Drawing.Point(224, 8);
			this.rbAlertSound.Name = "rbAlertSound";
			this.rbAlertSound.TabIndex = 2;
			this.rbAlertSound.Text = "Open File Alert";
			this.toolTip1.SetToolTip(this.rbAlertSound, "Will open/execute/play the selected file");
			this.rbAlertSound.CheckedChanged += new System.EventHandler(this.rbAlertSound_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.cbAttachTrace);
			this.groupBox2.Controls.Add(this.tbMailAlertRecipient);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.tbMailServerPort);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.tbMailServer);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Enabled = false;
			this.groupBox2.Location = new System.Drawing.Point(16, 32);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(200, 120);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "eMail Settings";
			// 
			// cbAttachTrace
			// 
			this.cbAttachTrace.Checked = true;
			this.cbAttachTrace.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAttachTrace.Location = new System.Drawing.Point(8, 97);
			this.cbAttachTrace.Name = "cbAttachTrace";
			this.cbAttachTrace.Size = new System.Drawing.Size(176, 16);
			this.cbAttachTrace.TabIndex = 6;
			this.cbAttachTrace.Text = "Attach Trace information";
			this.toolTip1.SetToolTip(this.cbAttachTrace, "Will attach traceroute info to the email");
			// 
			// tbMailAlertRecipient
			// 
			this.tbMailAlertRecipient.Location = new System.Drawing.Point(8, 72);
			this.tbMailAlertRecipient.Name = "tbMailAlertRecipient";
			this.tbMailAlertRecipient.Size = new System.Drawing.Size(184, 20);
			this.tbMailAlertRecipient.TabIndex = 5;
			this.tbMailAlertRecipient.Text = "administrator@company.com";
			this.toolTip1.SetToolTip(this.tbMailAlertRecipient, "Recipient\'s email address");
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 56);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(72, 16);
			this.label6.TabIndex = 4;
			this.label6.Text = "Recipient";
			// 
			// tbMailServerPort
			// 
			this.tbMailServerPort.Location = new System.Drawing.Point(152, 31);
			this.tbMailServerPort.Name = "tbMailServerPort";
			this.tbMailServerPort.Size = new System.Drawing.Size(40, 20);
			this.tbMailServerPort.TabIndex = 3;
			this.tbMailServerPort.Text = "25";
			this.toolTip1.SetToolTip(this.tbMailServerPort, "SMTP Server Port");
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(152, 15);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(32, 16);
			this.label5.TabIndex = 2;
			this.label5.Text = "Port";
			// 
			// tbMailServer
			// 
			this.tbMailServer.Location = new System.Drawing.Point(8, 31);
			this.tbMailServer.Name = "tbMailServer";
			this.tbMailServer.Size = new System.Drawing.Size(136, 20);
			this.tbMailServer.TabIndex = 1;
			this.tbMailServer.Text = "mail.server.net";
			this.toolTip1.SetToolTip(this.tbMailServer, "SMTP Server name or ip");
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 15);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 16);
			this.label4.TabIndex = 0;
			this.label4.Text = "SMTP Server";
			// 
			// rbAlertMail
			// 
			this.rbAlertMail.Location = new System.Drawing.Point(16, 8);
			this.rbAlertMail.Name = "rbAlertMail";
			this.rbAlertMail.Size = new System.Drawing.Size(144, 24);
			this.rbAlertMail.TabIndex = 0;
			this.rbAlertMail.Text = "Send eMail Alert";
			this.toolTip1.SetToolTip(this.rbAlertMail, "Will send email alert");
			this.rbAlertMail.CheckedChanged += new System.EventHandler(this.rbAlertMail_CheckedChanged);
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.chHost,
																						this.chIP,
																						this.chPing,
																						this.chHTTP,
																						this.chDNS,
																						this.chSNMP,
																						this.chSMTP,
																						this.chSQL,
																						this.chLastPool});
			this.listView1.ContextMenu = this.ctmCompList;
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.Location = new System.Drawing.Point(0, 184);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(608, 216);
			this.listView1.StateImageList = this.imageList1;
			this.listView1.TabIndex = 15;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.Resize += new System.EventHandler(this.listView1_Resize);
			// 
			// chHost
			// 
			this.chHost.Text = "Host";
			// 
			// chIP
			// 
			this.chIP.Text = "IP";
			// 
			// chPing
			// 
			this.chPing.Text = "Ping";
			this.chPing.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// chHTTP
			// 
			this.chHTTP.Text = "HTTP";
			this.chHTTP.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// chDNS
			// 
			this.chDNS.Text = "DNS";
			this.chDNS.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// chSNMP
			// 
			this.chSNMP.Text = "SNMP";
			this.chSNMP.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// chSMTP
			// 
			this.chSMTP.Text = "SMTP";
			this.chSMTP.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// chSQL
			// 
			this.chSQL.Text = "MS SQL";
			this.chSQL.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// chLastPool
			// 
			this.chLastPool.Text = "Last Pooled";
			// 
			// ctmCompList
			// 
			this.ctmCompList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItem1,
																						this.menuItem2});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "&Remove";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "Remove &All";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// ipmonitor
			// 
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.tabControl1);
			this.Name = "ipmonitor";
			this.Size = new System.Drawing.Size(608, 400);
			this.Load += new System.EventHandler(this.ipmonitor_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs Ping.PingHost on its own thread, waits for it at most 2000 ms, then reads
		/// PingResponse whether or not the ping has finished. The lock is the same one checkList
		/// holds. Monitor locks are re-entrant, so a call made from checkList does not block on it.
		/// </summary>
		private string pinging(string host)
		{
			// Create a new instance and ping the host.
			string retStr = "";
			lock (typeof (System.Threading.Thread))
			{
				Ping p = new Ping();
				p.Host  = host;
				int delay = 2000;
				System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(p.PingHost));
				t.Name = "ping[" + host + "]";
				// A foreground thread that is still pinging keeps the process alive until it ends.
				t.IsBackground = false;
				t.Priority = System.Threading.ThreadPriority.Highest;
				t.Start();
				t.Join(delay);
				retStr = p.PingResponse;
			}
			return retStr;
		}

		/// <summary>
		/// Resolves whichever box the radio buttons select; if resolution throws, a warning is
		/// shown and no row is added. The row takes the resolved host name and its first address.
		/// Ticked services start as "--" and unticked ones as "n/a", which checkList skips on every
		/// later pass. Example: with only HTTP and DNS ticked, the sub-items are host, IP, "0 ms",
		/// "--", "--", "n/a", "n/a", "n/a", "Never", one per column.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			// add a new host to the list to watch
			System.Net.IPHostEntry host;

			try
			{
				if (rbHost.Checked)
				{
					host = System.Net.Dns.Resolve(tbHost.Text);
				}
				else
				{
					host = System.Net.Dns.Resolve(tbIP.Text);
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			System.Net.IPAddress[] addresses = host.AddressList;
			
			Console.WriteLine(addresses[0]);
			
			ListViewItem lvi = new ListViewItem(host.HostName);
			lvi.StateImageIndex = 1;
			// Must be false, or the per-cell colours set by setColColorHL are not shown.
			lvi.UseItemStyleForSubItems = false;
			lvi.SubItems.Add(addresses[0].ToString());
			lvi.SubItems.Add ("0 ms");
			if (cbHttp.Checked)
				lvi.SubItems.Add("--");
			else
				lvi.SubItems.Add("n/a");
			if (cbDns.Checked)
				lvi.SubItems.Add("--");
			else
				lvi.SubItems.Add("n/a");
			if (cbSnmp.Checked)
				lvi.SubItems.Add("--");
			else
				lvi.SubItems.Add("n/a");
			if (cbSmtp.Checked)
				lvi.SubItems.Add("--");
			else
				lvi.SubItems.Add("n/a");
			if (cbMSSQL.Checked)
				lvi.SubItems.Add("--");
			else
				lvi.SubItems.Add("n/a");

			lvi.SubItems.Add("Never");
			listView1.Items.Add(lvi);
			// A width of -1 sizes the host and IP columns to their longest entry.
			listView1.Columns[0].Width = -1;
			listView1.Columns[1].Width = -1;
			return;
		}

		/// <summary>
		/// rbHost has no handler of its own. Both radio buttons sit in tabPage1, so ticking rbHost
		/// unticks rbIP and raises this handler as well. Only the selected box stays editable.
		/// </summary>
		private void rbIP_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbIP.Checked)
			{
				tbIP.ReadOnly = false;
				tbHost.ReadOnly = true;
			}
			else
			{
				tbIP.ReadOnly = true;
				tbHost.ReadOnly = false;
			}
		}

		private void numericUpDown1_ValueChanged(object sender, System.EventArgs e)
		{
			checkInterval = (int)numericUpDown1.Value;
		}

		/// <summary>
		/// Works like pinging but with Scan, waiting at most 2000 ms before reading ScanResponse.
		/// The port is passed as the raw text from its box. checkList treats a response of exactly
		/// "Failed" as a failed service.
		/// </summary>
		private string scanPort(string hostname, string port)
		{
			// Scan for a spesific port
				string retStr = "";
				lock (typeof (System.Threading.Thread))
				{
					Scan p = new Scan();
					p.Host  = hostname;
					p.Port = port;

					int delay = 2000;
					System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(p.ScanPort));
					t.Name = "scan[" + hostname + "]";
					t.IsBackground = false;
					t.Priority = System.Threading.ThreadPriority.Highest;
					t.Start();
					t.Join(delay);
					retStr = p.ScanResponse;
				}
				return retStr;
		}

		/// <summary>
		/// Calls Update so the aquamarine highlight is painted straight away, while the check it
		/// marks is still blocking. It touches controls, so checkList calls it only inside Invoke.
		/// </summary>
		private void setColColorHL(ListViewItem row, int colNum, Color colr)
		{
			row.SubItems[colNum].BackColor = colr;
			row.SubItems[colNum].ForeColor = Color.Black;
			listView1.Update();
		}
		
		/// <summary>
		/// Runs on the check thread. A non-numeric port box makes Convert.ToInt32 throw, and
		/// checkList's per-host catch then shows the error. A failed send is reported through
		/// Invoke so the message box belongs to the window's thread.
		/// </summary>
		private void sendMail(string mailtext, string hostname)
		{
			eMail vEMail=new eMail();
			vEMail.From="alert@mesh.example";
			vEMail.MailServer=tbMailServer.Text;
			vEMail.Port=Convert.ToInt32(tbMailServerPort.Text);
			vEMail.Recipient=tbMailAlertRecipient.Text;
			vEMail.Subject="MESH Alert";
			if (cbAttachTrace.Checked)
			{
				ArrayList result=Trace.HostTrace(hostname);
				// Trace output is added only when it has lines, one line per entry under a header
				// naming the host.
				if (result.Count>0)
				{
					mailtext=mailtext+"\r\n\r\n------- Trace info for "+hostname+" -------";
					for (int i=0;i<result.Count;i++)
					{
						mailtext=mailtext+"\r\n"+result[i].ToString();
					}
				}
			}
			vEMail.MailText=mailtext;
			if (!vEMail.SendMail())
				Invoke(new MethodInvoker(delegate {
					MessageBox.Show("EMail was not sent!\r\nVerify the server settings.", "EMail Alert Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}));
		}

		/// <summary>
		/// Holds the shared lock for the whole pass. For each host it pings first; an unreachable
		/// host gets state image 2 and an alert, and its ports are skipped. A reachable host gets
		/// image 0 and then each non-"n/a" service is scanned in turn. Any failure sets image 1 and
		/// adds a line to one alert sent after all its ports are checked.
		/// </summary>
		private void checkList()
		{
			checkInProgress = true;
			lock (typeof (System.Threading.Thread))
			{
				try
				{
					// The rows are taken on the window's thread, and each row's results go to that
					// row, so rows the user removes meanwhile neither shift the pass nor take
					// another row's results.
					ListViewItem[] items = null;
					Invoke(new MethodInvoker(delegate {
						items = new ListViewItem[listView1.Items.Count];
						listView1.Items.CopyTo(items, 0);
					}));
					if (items.Length > 0)
					{
						string host;
						for (int i=0; i < items.Length; i++)
						{
							try
							{
								// Lets the window's thread work through its queued messages before
								// each host.
								Invoke(new MethodInvoker(Application.DoEvents));
								host = items[i].Text;

								Invoke(new MethodInvoker(delegate {
									setColColorHL(items[i], 2, Color.Aquamarine);
									items[i].SubItems[2].Text = "???";
								}));
								string reply = pinging(host);
								Invoke(new MethodInvoker(delegate {
									items[i].SubItems[2].Text = reply;
									setColColorHL(items[i], 2, Color.White);
								}));
							
								// Only a reply that Convert.ToInt32 accepts counts as reached. For
								// example, "15" passes but "15 ms" throws and is treated as
								// failed.
								bool	pingFailed = true;
								try
								{
									Convert.ToInt32(items[i].SubItems[2].Text);
									pingFailed = false;
								}
								catch (Exception){}
								// first check the ping
								if (pingFailed)
								{
									Invoke(new MethodInvoker(delegate {
										items[i].StateImageIndex = 2;
									}));
									parentForm.messages4notifier.Add(host+" is unreachable!");
									if (rbAlertMail.Checked)
										sendMail("MESH Alert!\r\n\r\nComputer "+ host + " is unreachable!\r\n"+ DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString(), host);
									// The file is opened only if it exists, and nothing is
									// reported when it does not.
									if (rbAlertSound.Checked)
									{
										if (System.IO.File.Exists(tbAlertSoundFile.Text))
											System.Diagnostics.Process.Start(tbAlertSoundFile.Text);
									}
								}
								else
								{
									// Each Invoke runs its delegate to completion before
									// returning, so failure lines added inside the delegates are
									// already present when the check after the port scans reads
									// this message.
									string alertmessage;
									alertmessage="MESH Alert!\r\n\r\nComputer " + host;
									Invoke(new MethodInvoker(delegate {
										items[i].StateImageIndex = 0;
									}));
	                                // check for http port
									if (items[i].SubItems[3].Text!="n/a")
									{
										Invoke(new MethodInvoker(delegate {
											setColColorHL(items[i], 3, Color.Aquamarine);
											items[i].SubItems[3].Text = "???";
										}));
										// Each port is read from its box when the check runs, so a
										// changed port applies to every host from the next pass
										// on.
										string result = scanPort(host, tbHTTPPort.Text);
										Invoke(new MethodInvoker(delegate {
											items[i].SubItems[3].Text = result;
											if (items[i].SubItems[3].Text == "Failed")
											{
												items[i].StateImageIndex = 1;
												alertmessage=alertmessage+"\r\nHTTP check FAILED [" + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + "]";
											}
											setColColorHL(items[i], 3, Color.White);
										}));
									}
									// check for dns port
									if (items[i].SubItems[4].Text!="n/a")
									{
										Invoke(new MethodInvoker(delegate {
											setColColorHL(items[i], 4, Color.Aquamarine);
											items[i].SubItems[4].Text = "???";
										}));
										string result = scanPort(host, tbDNSPort.Text);
										Invoke(new MethodInvoker(delegate {
											items[i].SubItems[4].Text = result;
											if (items[i].SubItems[4].Text == "Failed")
											{
												alertmessage=alertmessage+"\r\nDNS check FAILED [" + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + "]";
												items[i].StateImageIndex = 1;
											}
											setColColorHL(items[i], 4, Color.White);
										}));
									}
									// check for snmp port (161)
									if (items[i].SubItems[5].Text!="n/a")
									{
										Invoke(new MethodInvoker(delegate {
											setColColorHL(items[i], 5, Color.Aquamarine);
											items[i].SubItems[5].Text = "???";
										}));
										string result = scanPort(host, tbSNMPPort.Text);
										Invoke(new MethodInvoker(delegate {
											items[i].SubItems[5].Text = result;
											if (items[i].SubItems[5].Text == "Failed")
											{
												alertmessage=alertmessage+"\r\nSNMP check FAILED [" + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + "]";
												items[i].StateImageIndex = 1;
											}
											setColColorHL(items[i], 5, Color.White);
										}));
									}
									// check for smtp port (25)
									if (items[i].SubItems[6].Text!="n/a")
									{
										Invoke(new MethodInvoker(delegate {
											setColColorHL(items[i], 6, Color.Aquamarine);
											items[i].SubItems[6].Text = "???";
										}));
										string result = scanPort(host, tbSMTPPort.Text);
										Invoke(new MethodInvoker(delegate {
											items[i].SubItems[6].Text = result;
											if (items[i].SubItems[6].Text == "Failed")
											{
												alertmessage=alertmessage+"\r\nSMTP check FAILED [" + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + "]";
												items[i].StateImageIndex = 1;
											}
											setColColorHL(items[i], 6, Color.White);
										}));
									}
									// check for MS SQL Server port (1433)
									if (items[i].SubItems[7].Text!="n/a")
									{
										Invoke(new MethodInvoker(delegate {
											setColColorHL(items[i], 7, Color.Aquamarine);
											items[i].SubItems[7].Text = "???";
										}));
										string result = scanPort(host, tbMSSQLPort.Text);
										Invoke(new MethodInvoker(delegate {
											items[i].SubItems[7].Text = result;
											if (items[i].SubItems[7].Text == "Failed")
											{
												alertmessage=alertmessage+"\r\nMS SQL check FAILED [" + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + "]";
												items[i].StateImageIndex = 1;
											}
											setColColorHL(items[i], 7, Color.White);
										}));
									}
									// The fixed header fills the start of the message, so any
									// failure line puts "FAILED" past index 0. Mail wins over
									// opening the file when deciding which alert to raise.
									if (alertmessage.IndexOf("FAILED")>0)
									{
										parentForm.messages4notifier.Add(host+" check FAILED!");
										if (rbAlertMail.Checked)
											sendMail(alertmessage, host);
										else
										if (rbAlertSound.Checked)
										{
											if (System.IO.File.Exists(tbAlertSoundFile.Text))
												System.Diagnostics.Process.Start(tbAlertSoundFile.Text);
										}
									}
								}
								// The poll time is stamped for every host that finished without an
								// exception, whether it was reached or not.
								Invoke(new MethodInvoker(delegate {
									items[i].SubItems[8].Text = DateTime.Now.ToString();
								}));
							}
							catch (Exception ex)
							{
								// An error on one host, such as a mail alert that fails, is shown
								// and the pass goes on.
								parentForm.sbpLabel.Text = "Error : " + items[i].Text + ": " + ex.Message;
							}
						}
					}
				}
				catch (Exception){}
			}
			// The outer catch swallows exceptions from the pass, so this line is reached and the
			// countdown resumes.
			checkInProgress = false;
		}

		/// <summary>
		/// The label text is the countdown state itself, read back and lowered once a second. It
		/// freezes while a pass runs. Example: with a 2-minute interval it counts 120 down to 0,
		/// and on the next tick it starts a pass and resets to 120.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if (checkInProgress)
				return;
			int lbValue=Convert.ToInt32(lbNextCheck.Text);
			lbValue--;
			if (lbValue<0)
			{
				// start the check...
				System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(checkList));
				t.Name = "check";
				t.Start();

				//reset time to check
				lbValue=(checkInterval*60);
			}
			lbNextCheck.Text = lbValue.ToString();
		}

		private void rbAlertSound_CheckedChanged(object sender, System.EventArgs e)
		{
			groupBox3.Enabled = rbAlertSound.Checked;
		}

		private void rbAlertMail_CheckedChanged(object sender, System.EventArgs e)
		{
			groupBox2.Enabled = rbAlertMail.Checked;
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				tbAlertSoundFile.Text = openFileDialog1.FileName;
			}
		}

		/// <summary>
		/// Width -2 makes the last column, the poll time, fill the rest of the view.
		/// </summary>
		private void listView1_Resize(object sender, System.EventArgs e)
		{
			listView1.Columns[listView1.Columns.Count-1].Width = -2;
		}

		/// <summary>
		/// Layout per row: an Int32 state image, an Int32 sub-item count, then each sub-item's text
		/// as a length-prefixed BinaryWriter string, starting with the row text. Example: a
		/// nine-column row writes 8 bytes followed by nine strings. FileMode.Create replaces the
		/// old file, and errors are swallowed.
		/// </summary>
		private void SaveListDataToFile()
		{
			string	fileName = Application.StartupPath + "\\monitor.dat";
			try
			{
				System.IO.Stream stream = System.IO.File.Open(fileName, System.IO.FileMode.Create);
				System.IO.BinaryWriter bw = new System.IO.BinaryWriter(stream);

				// Save all the ListViewItems
				foreach(ListViewItem lvi in listView1.Items)
				{ 
					bw.Write(lvi.StateImageIndex);
					bw.Write(lvi.SubItems.Count);
					foreach (ListViewItem.ListViewSubItem lvsi in lvi.SubItems)
					{
						bw.Write(lvsi.Text == null ? "" : lvsi.Text);
					}
				}
				bw.Flush();
				stream.Close();
			}
			catch (Exception){}
		}
		
		/// <summary>
		/// The keys and the "mail", "open" and "none" values must match those that ipmonitor_Load
		/// reads from AppSettings. If no radio button is ticked, alerttype is not written.
		/// </summary>
		private void SaveSettings()
		{
			parentForm.SetValue("mserver", tbMailServer.Text);
			parentForm.SetValue("mserverport", tbMailServerPort.Text);
			parentForm.SetValue("mrecipient", tbMailAlertRecipient.Text);
			parentForm.SetValue("mattachtrace", cbAttachTrace.Checked.ToString());
			parentForm.SetValue("filetoopen", tbAlertSoundFile.Text);
			if (rbAlertMail.Checked)
				parentForm.SetValue("alerttype", "mail");
			else
			if (rbAlertSound.Checked)
				parentForm.SetValue("alerttype", "open");
			else
			if (rbAlertNone.Checked)
				parentForm.SetValue("alerttype", "none");
		}

		/// <summary>
		/// Reads the layout written by SaveListDataToFile until the stream is used up. The first
		/// string becomes the row text and the rest become sub-items. If the file is missing,
		/// opening it throws and the list is left empty.
		/// </summary>
		private void LoadListDataFromFile()
		{
			string	fileName = Application.StartupPath + "\\monitor.dat";
			System.IO.Stream stream = null;
			try
			{
				// The list is cleared first. A read error part way through leaves the rows read so
				// far, because the exception is swallowed; the file is closed all the same.
				listView1.Items.Clear();
				stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
				System.IO.BinaryReader br = new System.IO.BinaryReader(stream);

				// Load all the ListViewItems
				while (stream.Position < stream.Length)
				{
					ListViewItem lvi = new ListViewItem();
					lvi.UseItemStyleForSubItems = false;
					// UseItemStyleForSubItems is set before any sub-item is added, so per-cell
					// colours work on loaded rows just as they do on added ones.
					lvi.StateImageIndex = br.ReadInt32();
					int count = br.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						if (i == 0)
							lvi.Text = br.ReadString();
						else
							lvi.SubItems.Add(br.ReadString());
					}
					listView1.Items.Add(lvi);
				}
				stream.Close();
				listView1.Columns[0].Width=-1;
				listView1.Columns[1].Width=-1;
				listView1.Columns[listView1.Columns.Count-1].Width = -2;
			}
			catch (Exception)
			{
				if (stream != null)
					stream.Close();
			}
		}

		private void ipmonitor_Load(object sender, System.EventArgs e)
		{
			if (!alreadyLoaded)
			{
				alreadyLoaded = true;
				LoadListDataFromFile();
				string	mserver = System.Configuration.ConfigurationSettings.AppSettings["mserver"];
				string	mserverport = System.Configuration.ConfigurationSettings.AppSettings["mserverport"];
				string	mrecipient = System.Configuration.ConfigurationSettings.AppSettings["mrecipient"];
				// A missing key makes Convert.ToBoolean return false. Text it cannot parse throws,
				// is caught, and leaves the designer's ticked default in place.
				string	mattachtrace = System.Configuration.ConfigurationSettings.AppSettings["mattachtrace"];
				string	filetoopen = System.Configuration.ConfigurationSettings.AppSettings["filetoopen"];
				string	alerttype = System.Configuration.ConfigurationSettings.AppSettings["alerttype"];
				
				tbMailServer.Text = mserver;
				tbMailServerPort.Text = mserverport;
				tbMailAlertRecipient.Text = mrecipient;
				try
				{
					cbAttachTrace.Checked = Convert.ToBoolean(mattachtrace);
				}
				catch (Exception){}
				tbAlertSoundFile.Text = filetoopen;
				// A missing or unknown value falls through to "none". Ticking a radio button here
				// raises its CheckedChanged handler, which enables the matching settings group.
				switch (alerttype)
				{
					case "none":
						rbAlertNone.Checked = true;
						break;
					case "mail":
						rbAlertMail.Checked = true;
						break;
					case "open":
						rbAlertSound.Checked = true;
						break;
					default:
						rbAlertNone.Checked = true;
						break;
				}
			}
		}

		/// <summary>
		/// The button's image index also holds the on/off state. Turning the monitor on restarts
		/// the countdown at the interval in seconds; for example, 5 minutes gives "300". Turning it
		/// off stops the timer but leaves any running pass to finish.
		/// </summary>
		private void button7_Click(object sender, System.EventArgs e)
		{
			if (button7.ImageIndex==0)
			{
				button7.ImageIndex=1;
				lbNextCheck.Text = Convert.ToString(numericUpDown1.Value*60);
				timer1.Enabled = true;
				parentForm.sbpMonitorStatus.Text = "On";
				parentForm.sbpMonitorStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Sunken;
				parentForm.baloon("Monitor is ON!");
			}
			else
			{
				button7.ImageIndex=0;
				timer1.Enabled = false;
				parentForm.sbpMonitorStatus.Text = "Off";
				parentForm.sbpMonitorStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
				parentForm.baloon("Monitor is OFF!");
			}
		}

		/// <summary>
		/// With MultiSelect off, at most one row is selected, so removing index 0 removes the
		/// selected row.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count > 0)
				listView1.SelectedItems[0].Remove();
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			if (listView1.Items.Count > 0)
				listView1.Items.Clear();
		}
	}
}
