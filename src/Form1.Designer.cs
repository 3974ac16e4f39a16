using System;
using System.Drawing;
using System.Windows.Forms;

namespace mesh
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TabPage tabPage5;
		private System.Windows.Forms.TabPage tabPage13;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage6;
		private System.Windows.Forms.TabPage tabPage7;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbMain;
		private System.Windows.Forms.TextBox tbBegin;
		private System.Windows.Forms.TextBox tbEnd;
		private System.Windows.Forms.Button btnScan;
		private SourceGrid2.Grid gridComputers;
		private System.Windows.Forms.ContextMenu cmComputers;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TabControl tabControl2;
		private System.Windows.Forms.ContextMenu cmInfo;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.TabPage tbpSensors;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private Tracker.TrackerControl tracker1;
		private Tracker.TrackerControl tracker2;
		private Tracker.TrackerControl tracker3;
		private WorkerTextBox tbHWcpu;
		private WorkerTextBox tbHWmem;
		private WorkerTextBox tbHWhdd;
		private System.Windows.Forms.ComboBox cbFixedDisks2;
		private System.Windows.Forms.TabPage tbpServices;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.TabPage tbpProcesses;
		private System.Windows.Forms.ListView listView2;
		private System.Windows.Forms.TabPage tbpSoftware;
		private System.Windows.Forms.ListView listView3;
		private System.Windows.Forms.TabPage tbpSysInfo;
		private mesh.SysInfo sysInfo;
		private System.Windows.Forms.TabPage tbpCheckDisk;
		private System.Windows.Forms.ComboBox cbFixedDisks;
		private System.Windows.Forms.CheckBox cbCHKDSK1;
		private System.Windows.Forms.CheckBox cbCHKDSK2;
		private System.Windows.Forms.CheckBox cbCHKDSK3;
		private System.Windows.Forms.CheckBox cbCHKDSK4;
		private System.Windows.Forms.CheckBox cbCHKDSK5;
		private System.Windows.Forms.CheckBox cbCHKDSK6;
		private System.Windows.Forms.Button button14;
		private System.Windows.Forms.TextBox tbCDResult;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.Button button12;
		private System.Windows.Forms.ComboBox comboBox3;
		private System.Windows.Forms.Button button11;
		private System.Windows.Forms.Button button10;
		private SourceGrid2.Grid grid2;
		private WorkerTextBox tbLog2;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.TextBox tbProcess;
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.Button button7;
		private SourceGrid2.Grid gridList;
		private WorkerTextBox tbLog;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox tbWUcomputer;
		private System.Windows.Forms.TextBox tbWUip;
		private System.Windows.Forms.TextBox tbWUmac;
		private System.Windows.Forms.Button button13;
		private SourceGrid2.Grid grid3;
		private System.Windows.Forms.TextBox tbLogWU;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Panel pnlBehavior;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rbExit;
		private System.Windows.Forms.RadioButton rbTray;
		private System.Windows.Forms.Panel pnlRemoteAccess;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox tbUser;
		private System.Windows.Forms.TextBox tbPass;
		private System.Windows.Forms.CheckBox cbAuth;
		private System.Windows.Forms.Panel pnlGuardian;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.NumericUpDown nudGuardian;
		private System.Windows.Forms.Button button8;
		private System.Windows.Forms.Panel pnlNetFlow;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.NumericUpDown nudNetFlow;
		private System.Windows.Forms.Button button9;
		private System.Windows.Forms.Panel pnlCompRefresh;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.NumericUpDown nudScanInterval;
		private System.Windows.Forms.CheckBox cbRefresh;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.LinkLabel linkLabel2;
		private System.Windows.Forms.StatusBar statusBar1;
		public WorkerStatusBarPanel sbpLabel;
		private System.Windows.Forms.StatusBarPanel sbpGuardianStatus;
		private System.Windows.Forms.StatusBarPanel sbpNetFlowStatus;
		public System.Windows.Forms.StatusBarPanel sbpZapperStatus;
		public System.Windows.Forms.StatusBarPanel sbpMonitorStatus;
		private System.Windows.Forms.ProgressBar osProgress1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Timer timer2;
		private System.Windows.Forms.Timer timer3;
		private System.Windows.Forms.Timer hwSensorsTimer;
		private System.Windows.Forms.Timer timerNotifier;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenu cmTray;
		private System.Windows.Forms.MenuItem openMenu;
		private System.Windows.Forms.MenuItem hideMenu;
		private System.Windows.Forms.MenuItem exitMenu;
		private CustomUIControls.TaskbarNotifier taskbarNotifier2;
		private System.Windows.Forms.ToolTip toolTip1;

		public Form1()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.tabPage13 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage6 = new System.Windows.Forms.TabPage();
			this.tabPage7 = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tbMain = new System.Windows.Forms.TextBox();
			this.tbBegin = new System.Windows.Forms.TextBox();
			this.tbEnd = new System.Windows.Forms.TextBox();
			this.btnScan = new System.Windows.Forms.Button();
			this.gridComputers = new SourceGrid2.Grid();
			this.cmComputers = new System.Windows.Forms.ContextMenu();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.tabControl2 = new System.Windows.Forms.TabControl();
			this.cmInfo = new System.Windows.Forms.ContextMenu();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.tbpSensors = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.tracker1 = new Tracker.TrackerControl();
			this.tracker2 = new Tracker.TrackerControl();
			this.tracker3 = new Tracker.TrackerControl();
			this.tbHWcpu = new WorkerTextBox();
			this.tbHWmem = new WorkerTextBox();
			this.tbHWhdd = new WorkerTextBox();
			this.cbFixedDisks2 = new System.Windows.Forms.ComboBox();
			this.tbpServices = new System.Windows.Forms.TabPage();
			this.listView1 = new System.Windows.Forms.ListView();
			this.tbpProcesses = new System.Windows.Forms.TabPage();
			this.listView2 = new System.Windows.Forms.ListView();
			this.tbpSoftware = new System.Windows.Forms.TabPage();
			this.listView3 = new System.Windows.Forms.ListView();
			this.tbpSysInfo = new System.Windows.Forms.TabPage();
			this.sysInfo = new mesh.SysInfo();
			this.tbpCheckDisk = new System.Windows.Forms.TabPage();
			this.cbFixedDisks = new System.Windows.Forms.ComboBox();
			this.cbCHKDSK1 = new System.Windows.Forms.CheckBox();
			this.cbCHKDSK2 = new System.Windows.Forms.CheckBox();
			this.cbCHKDSK3 = new System.Windows.Forms.CheckBox();
			this.cbCHKDSK4 = new System.Windows.Forms.CheckBox();
			this.cbCHKDSK5 = new System.Windows.Forms.CheckBox();
			this.cbCHKDSK6 = new System.Windows.Forms.CheckBox();
			this.button14 = new System.Windows.Forms.Button();
			this.tbCDResult = new System.Windows.Forms.TextBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.button12 = new System.Windows.Forms.Button();
			this.comboBox3 = new System.Windows.Forms.ComboBox();
			this.button11 = new System.Windows.Forms.Button();
			this.button10 = new System.Windows.Forms.Button();
			this.grid2 = new SourceGrid2.Grid();
			this.tbLog2 = new WorkerTextBox();
			this.panel4 = new System.Windows.Forms.Panel();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.tbProcess = new System.Windows.Forms.TextBox();
			this.button6 = new System.Windows.Forms.Button();
			this.button7 = new System.Windows.Forms.Button();
			this.gridList = new SourceGrid2.Grid();
			this.tbLog = new WorkerTextBox();
			this.panel5 = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.tbWUcomputer = new System.Windows.Forms.TextBox();
			this.tbWUip = new System.Windows.Forms.TextBox();
			this.tbWUmac = new System.Windows.Forms.TextBox();
			this.button13 = new System.Windows.Forms.Button();
			this.grid3 = new SourceGrid2.Grid();
			this.tbLogWU = new System.Windows.Forms.TextBox();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.pnlBehavior = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbExit = new System.Windows.Forms.RadioButton();
			this.rbTray = new System.Windows.Forms.RadioButton();
			this.pnlRemoteAccess = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.tbUser = new System.Windows.Forms.TextBox();
			this.tbPass = new System.Windows.Forms.TextBox();
			this.cbAuth = new System.Windows.Forms.CheckBox();
			this.pnlGuardian = new System.Windows.Forms.Panel();
			this.label12 = new System.Windows.Forms.Label();
			this.nudGuardian = new System.Windows.Forms.NumericUpDown();
			this.button8 = new System.Windows.Forms.Button();
			this.pnlNetFlow = new System.Windows.Forms.Panel();
			this.label13 = new System.Windows.Forms.Label();
			this.nudNetFlow = new System.Windows.Forms.NumericUpDown();
			this.button9 = new System.Windows.Forms.Button();
			this.pnlCompRefresh = new System.Windows.Forms.Panel();
			this.label14 = new System.Windows.Forms.Label();
			this.nudScanInterval = new System.Windows.Forms.NumericUpDown();
			this.cbRefresh = new System.Windows.Forms.CheckBox();
			this.label15 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.sbpLabel = new WorkerStatusBarPanel();
			this.sbpGuardianStatus = new System.Windows.Forms.StatusBarPanel();
			this.sbpNetFlowStatus = new System.Windows.Forms.StatusBarPanel();
			this.sbpZapperStatus = new System.Windows.Forms.StatusBarPanel();
			this.sbpMonitorStatus = new System.Windows.Forms.StatusBarPanel();
			this.osProgress1 = new System.Windows.Forms.ProgressBar();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.timer3 = new System.Windows.Forms.Timer(this.components);
			this.hwSensorsTimer = new System.Windows.Forms.Timer(this.components);
			this.timerNotifier = new System.Windows.Forms.Timer(this.components);
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmTray = new System.Windows.Forms.ContextMenu();
			this.openMenu = new System.Windows.Forms.MenuItem();
			this.hideMenu = new System.Windows.Forms.MenuItem();
			this.exitMenu = new System.Windows.Forms.MenuItem();
			this.taskbarNotifier2 = new CustomUIControls.TaskbarNotifier();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Controls.Add(this.tabPage5);
			this.tabControl1.Controls.Add(this.tabPage13);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage6);
			this.tabControl1.Controls.Add(this.tabPage7);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			this.tabPage1.Text = "Computers";
			this.tabPage3.Text = "NetFlow";
			this.tabPage4.Text = "Guardian";
			this.tabPage5.Text = "WakeUp";
			this.tabPage13.Text = "Monitor";
			this.tabPage2.Text = "Zapper";
			this.tabPage6.Text = "Settings";
			this.tabPage7.Text = "About";
			// 
			// tabPage1: Computers
			// 
			this.tabPage1.Controls.Add(this.panel2);
			this.tabPage1.Controls.Add(this.splitter1);
			this.tabPage1.Controls.Add(this.gridComputers);
			this.tabPage1.Controls.Add(this.panel1);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.tbMain);
			this.panel1.Controls.Add(this.tbBegin);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.tbEnd);
			this.panel1.Controls.Add(this.btnScan);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Size = new System.Drawing.Size(760, 32);
			this.label1.Location = new System.Drawing.Point(8, 10);
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.Text = "Network";
			this.tbMain.Location = new System.Drawing.Point(64, 6);
			this.tbMain.Size = new System.Drawing.Size(112, 20);
			this.toolTip1.SetToolTip(this.tbMain, "Network prefix, e.g. 192.168.101.");
			this.tbBegin.Location = new System.Drawing.Point(180, 6);
			this.tbBegin.Size = new System.Drawing.Size(40, 20);
			this.label2.Location = new System.Drawing.Point(224, 10);
			this.label2.Size = new System.Drawing.Size(16, 16);
			this.label2.Text = "to";
			this.tbEnd.Location = new System.Drawing.Point(244, 6);
			this.tbEnd.Size = new System.Drawing.Size(40, 20);
			this.btnScan.Location = new System.Drawing.Point(292, 4);
			this.btnScan.Name = "btnScan";
			this.btnScan.Text = "Scan";
			this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
			this.gridComputers.ContextMenu = this.cmComputers;
			this.gridComputers.Dock = System.Windows.Forms.DockStyle.Left;
			this.gridComputers.Name = "gridComputers";
			this.gridComputers.Size = new System.Drawing.Size(330, 400);
			this.gridComputers.Click += new System.EventHandler(this.gridComputers_Click);
			this.cmComputers.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuItem10});
			this.menuItem10.Text = "&Clear list";
			this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
			this.splitter1.Location = new System.Drawing.Point(330, 32);
			this.splitter1.Size = new System.Drawing.Size(3, 400);
			this.panel2.Controls.Add(this.tabControl2);
			this.panel2.Controls.Add(this.label3);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label3.Dock = System.Windows.Forms.DockStyle.Top;
			this.label3.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
			this.label3.Size = new System.Drawing.Size(420, 20);
			this.label3.Text = "888.888.888.888";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tabControl2: Computer Info
			// 
			this.tabControl2.ContextMenu = this.cmInfo;
			this.tabControl2.Controls.Add(this.tbpSensors);
			this.tabControl2.Controls.Add(this.tbpServices);
			this.tabControl2.Controls.Add(this.tbpProcesses);
			this.tabControl2.Controls.Add(this.tbpSoftware);
			this.tabControl2.Controls.Add(this.tbpSysInfo);
			this.tabControl2.Controls.Add(this.tbpCheckDisk);
			this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl2.Name = "tabControl2";
			this.tabControl2.SelectedIndexChanged += new System.EventHandler(this.tabControl2_SelectedIndexChanged);
			this.cmInfo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuItem7});
			this.menuItem7.Text = "&Refresh";
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			this.tbpSensors.Controls.Add(this.label4);
			this.tbpSensors.Controls.Add(this.tracker1);
			this.tbpSensors.Controls.Add(this.tbHWcpu);
			this.tbpSensors.Controls.Add(this.label5);
			this.tbpSensors.Controls.Add(this.tracker2);
			this.tbpSensors.Controls.Add(this.tbHWmem);
			this.tbpSensors.Controls.Add(this.label6);
			this.tbpSensors.Controls.Add(this.cbFixedDisks2);
			this.tbpSensors.Controls.Add(this.tracker3);
			this.tbpSensors.Controls.Add(this.tbHWhdd);
			this.tbpSensors.Name = "tbpSensors";
			this.tbpSensors.Text = "HW Sensors";
			this.label4.Location = new System.Drawing.Point(16, 8);
			this.label4.Size = new System.Drawing.Size(100, 16);
			this.label4.Text = "CPU load (%)";
			this.tracker1.Location = new System.Drawing.Point(16, 56);
			this.tracker1.Size = new System.Drawing.Size(100, 200);
			this.tbHWcpu.Location = new System.Drawing.Point(16, 264);
			this.tbHWcpu.ReadOnly = true;
			this.tbHWcpu.Size = new System.Drawing.Size(100, 20);
			this.label5.Location = new System.Drawing.Point(136, 8);
			this.label5.Size = new System.Drawing.Size(100, 16);
			this.label5.Text = "Free memory (MB)";
			this.tracker2.Location = new System.Drawing.Point(136, 56);
			this.tracker2.Size = new System.Drawing.Size(100, 200);
			this.tbHWmem.Location = new System.Drawing.Point(136, 264);
			this.tbHWmem.ReadOnly = true;
			this.tbHWmem.Size = new System.Drawing.Size(100, 20);
			this.label6.Location = new System.Drawing.Point(256, 8);
			this.label6.Size = new System.Drawing.Size(120, 16);
			this.label6.Text = "Free disk space (MB)";
			this.cbFixedDisks2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFixedDisks2.Location = new System.Drawing.Point(256, 28);
			this.cbFixedDisks2.Size = new System.Drawing.Size(150, 21);
			this.tracker3.Location = new System.Drawing.Point(256, 56);
			this.tracker3.Size = new System.Drawing.Size(100, 200);
			this.tbHWhdd.Location = new System.Drawing.Point(256, 264);
			this.tbHWhdd.ReadOnly = true;
			this.tbHWhdd.Size = new System.Drawing.Size(100, 20);
			this.tbpServices.Controls.Add(this.listView1);
			this.tbpServices.Name = "tbpServices";
			this.tbpServices.Text = "Services";
			this.listView1.Columns.Add("Name", 200, System.Windows.Forms.HorizontalAlignment.Left);
			this.listView1.Columns.Add("State", 80, System.Windows.Forms.HorizontalAlignment.Left);
			this.listView1.Columns.Add("Start Mode", 80, System.Windows.Forms.HorizontalAlignment.Left);
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.tbpProcesses.Controls.Add(this.listView2);
			this.tbpProcesses.Name = "tbpProcesses";
			this.tbpProcesses.Text = "Processes";
			this.listView2.Columns.Add("Name", 200, System.Windows.Forms.HorizontalAlignment.Left);
			this.listView2.Columns.Add("PID", 80, System.Windows.Forms.HorizontalAlignment.Right);
			this.listView2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView2.FullRowSelect = true;
			this.listView2.View = System.Windows.Forms.View.Details;
			this.tbpSoftware.Controls.Add(this.listView3);
			this.tbpSoftware.Name = "tbpSoftware";
			this.tbpSoftware.Text = "Software";
			this.listView3.Columns.Add("Name", 200, System.Windows.Forms.HorizontalAlignment.Left);
			this.listView3.Columns.Add("Version", 120, System.Windows.Forms.HorizontalAlignment.Left);
			this.listView3.Columns.Add("Vendor", 200, System.Windows.Forms.HorizontalAlignment.Left);
			this.listView3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView3.FullRowSelect = true;
			this.listView3.View = System.Windows.Forms.View.Details;
			this.tbpSysInfo.Controls.Add(this.sysInfo);
			this.tbpSysInfo.Name = "tbpSysInfo";
			this.tbpSysInfo.Text = "SysInfo";
			this.sysInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbpCheckDisk.Controls.Add(this.cbFixedDisks);
			this.tbpCheckDisk.Controls.Add(this.cbCHKDSK1);
			this.tbpCheckDisk.Controls.Add(this.cbCHKDSK2);
			this.tbpCheckDisk.Controls.Add(this.cbCHKDSK3);
			this.tbpCheckDisk.Controls.Add(this.cbCHKDSK4);
			this.tbpCheckDisk.Controls.Add(this.cbCHKDSK5);
			this.tbpCheckDisk.Controls.Add(this.cbCHKDSK6);
			this.tbpCheckDisk.Controls.Add(this.button14);
			this.tbpCheckDisk.Controls.Add(this.tbCDResult);
			this.tbpCheckDisk.Name = "tbpCheckDisk";
			this.tbpCheckDisk.Text = "Check Disk";
			this.cbFixedDisks.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFixedDisks.Location = new System.Drawing.Point(16, 16);
			this.cbFixedDisks.Size = new System.Drawing.Size(200, 21);
			this.cbCHKDSK1.Location = new System.Drawing.Point(16, 48);
			this.cbCHKDSK1.Size = new System.Drawing.Size(200, 20);
			this.cbCHKDSK1.Text = "Fix errors";
			this.cbCHKDSK2.Location = new System.Drawing.Point(16, 72);
			this.cbCHKDSK2.Size = new System.Drawing.Size(200, 20);
			this.cbCHKDSK2.Text = "Vigorous index check";
			this.cbCHKDSK3.Location = new System.Drawing.Point(16, 96);
			this.cbCHKDSK3.Size = new System.Drawing.Size(200, 20);
			this.cbCHKDSK3.Text = "Skip folder cycle";
			this.cbCHKDSK4.Location = new System.Drawing.Point(16, 120);
			this.cbCHKDSK4.Size = new System.Drawing.Size(200, 20);
			this.cbCHKDSK4.Text = "Force dismount";
			this.cbCHKDSK5.Location = new System.Drawing.Point(16, 144);
			this.cbCHKDSK5.Size = new System.Drawing.Size(200, 20);
			this.cbCHKDSK5.Text = "Recover bad sectors";
			this.cbCHKDSK6.Location = new System.Drawing.Point(16, 168);
			this.cbCHKDSK6.Size = new System.Drawing.Size(200, 20);
			this.cbCHKDSK6.Text = "OK to run at boot up";
			this.button14.Location = new System.Drawing.Point(16, 196);
			this.button14.Text = "Check";
			this.button14.Click += new System.EventHandler(this.button14_Click);
			this.tbCDResult.Location = new System.Drawing.Point(16, 228);
			this.tbCDResult.ReadOnly = true;
			this.tbCDResult.Size = new System.Drawing.Size(360, 20);
			// 
			// tabPage3: NetFlow
			// 
			this.tabPage3.Controls.Add(this.grid2);
			this.tabPage3.Controls.Add(this.tbLog2);
			this.tabPage3.Controls.Add(this.panel3);
			this.panel3.Controls.Add(this.comboBox2);
			this.panel3.Controls.Add(this.button12);
			this.panel3.Controls.Add(this.comboBox3);
			this.panel3.Controls.Add(this.button11);
			this.panel3.Controls.Add(this.button10);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Size = new System.Drawing.Size(760, 64);
			this.comboBox2.Location = new System.Drawing.Point(8, 8);
			this.comboBox2.Size = new System.Drawing.Size(160, 21);
			this.toolTip1.SetToolTip(this.comboBox2, "Computer");
			this.button12.Location = new System.Drawing.Point(176, 7);
			this.button12.Size = new System.Drawing.Size(96, 23);
			this.button12.Text = "Get interfaces";
			this.button12.Click += new System.EventHandler(this.button12_Click);
			this.comboBox3.Location = new System.Drawing.Point(8, 36);
			this.comboBox3.Size = new System.Drawing.Size(264, 21);
			this.toolTip1.SetToolTip(this.comboBox3, "Interface");
			this.button11.Location = new System.Drawing.Point(280, 35);
			this.button11.Text = "Add";
			this.button11.Click += new System.EventHandler(this.button11_Click);
			this.button10.BackColor = System.Drawing.Color.SkyBlue;
			this.button10.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button10.ImageList = this.imageList1;
			this.button10.ImageIndex = 0;
			this.button10.Location = new System.Drawing.Point(400, 8);
			this.button10.Size = new System.Drawing.Size(165, 47);
			this.button10.Text = "NetFlow";
			this.button10.Click += new System.EventHandler(this.button10_Click);
			this.grid2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid2.Name = "grid2";
			this.tbLog2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tbLog2.Multiline = true;
			this.tbLog2.ReadOnly = true;
			this.tbLog2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbLog2.Size = new System.Drawing.Size(760, 100);
			// 
			// tabPage4: Guardian
			// 
			this.tabPage4.Controls.Add(this.gridList);
			this.tabPage4.Controls.Add(this.tbLog);
			this.tabPage4.Controls.Add(this.panel4);
			this.panel4.Controls.Add(this.comboBox1);
			this.panel4.Controls.Add(this.tbProcess);
			this.panel4.Controls.Add(this.button6);
			this.panel4.Controls.Add(this.button7);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel4.Size = new System.Drawing.Size(760, 64);
			this.comboBox1.Location = new System.Drawing.Point(8, 8);
			this.comboBox1.Size = new System.Drawing.Size(160, 21);
			this.toolTip1.SetToolTip(this.comboBox1, "Computer");
			this.tbProcess.Location = new System.Drawing.Point(8, 36);
			this.tbProcess.Size = new System.Drawing.Size(160, 20);
			this.tbProcess.Text = "notepad.exe";
			this.toolTip1.SetToolTip(this.tbProcess, "Process to kill");
			this.button6.Location = new System.Drawing.Point(176, 35);
			this.button6.Text = "Add";
			this.button6.Click += new System.EventHandler(this.button6_Click);
			this.button7.BackColor = System.Drawing.Color.SkyBlue;
			this.button7.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button7.ImageList = this.imageList1;
			this.button7.ImageIndex = 0;
			this.button7.Location = new System.Drawing.Point(400, 8);
			this.button7.Size = new System.Drawing.Size(165, 47);
			this.button7.Text = "Guardian";
			this.button7.Click += new System.EventHandler(this.button7_Click);
			this.gridList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridList.Name = "gridList";
			this.tbLog.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tbLog.Multiline = true;
			this.tbLog.ReadOnly = true;
			this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbLog.Size = new System.Drawing.Size(760, 100);
			// 
			// tabPage5: WakeUp
			// 
			this.tabPage5.Controls.Add(this.grid3);
			this.tabPage5.Controls.Add(this.tbLogWU);
			this.tabPage5.Controls.Add(this.panel5);
			this.panel5.Controls.Add(this.label7);
			this.panel5.Controls.Add(this.tbWUcomputer);
			this.panel5.Controls.Add(this.label8);
			this.panel5.Controls.Add(this.tbWUip);
			this.panel5.Controls.Add(this.label9);
			this.panel5.Controls.Add(this.tbWUmac);
			this.panel5.Controls.Add(this.button13);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel5.Size = new System.Drawing.Size(760, 56);
			this.label7.Location = new System.Drawing.Point(8, 8);
			this.label7.Size = new System.Drawing.Size(120, 16);
			this.label7.Text = "Computer";
			this.tbWUcomputer.Location = new System.Drawing.Point(8, 26);
			this.tbWUcomputer.Size = new System.Drawing.Size(120, 20);
			this.label8.Location = new System.Drawing.Point(136, 8);
			this.label8.Size = new System.Drawing.Size(120, 16);
			this.label8.Text = "IP";
			this.tbWUip.Location = new System.Drawing.Point(136, 26);
			this.tbWUip.Size = new System.Drawing.Size(120, 20);
			this.label9.Location = new System.Drawing.Point(264, 8);
			this.label9.Size = new System.Drawing.Size(120, 16);
			this.label9.Text = "MAC Address";
			this.tbWUmac.Location = new System.Drawing.Point(264, 26);
			this.tbWUmac.ReadOnly = true;
			this.tbWUmac.Size = new System.Drawing.Size(120, 20);
			this.button13.Location = new System.Drawing.Point(392, 25);
			this.button13.Text = "Add";
			this.toolTip1.SetToolTip(this.button13, "Looks up the MAC address and adds the computer");
			this.button13.Click += new System.EventHandler(this.button13_Click_1);
			this.grid3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid3.Name = "grid3";
			this.tbLogWU.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tbLogWU.Multiline = true;
			this.tbLogWU.ReadOnly = true;
			this.tbLogWU.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbLogWU.Size = new System.Drawing.Size(760, 100);
			// 
			// tabPage6: Settings
			// 
			this.tabPage6.Controls.Add(this.pnlBehavior);
			this.tabPage6.Controls.Add(this.pnlGuardian);
			this.tabPage6.Controls.Add(this.pnlNetFlow);
			this.tabPage6.Controls.Add(this.pnlCompRefresh);
			this.tabPage6.Controls.Add(this.treeView1);
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeView1.HideSelection = false;
			this.treeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
				new System.Windows.Forms.TreeNode("General"),
				new System.Windows.Forms.TreeNode("Guardian"),
				new System.Windows.Forms.TreeNode("NetFlow"),
				new System.Windows.Forms.TreeNode("Computer Info")});
			this.treeView1.Size = new System.Drawing.Size(160, 400);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			// The remote access panel sits inside the behavior panel, so "General" fills the page
			// with both.
			this.pnlBehavior.Controls.Add(this.pnlRemoteAccess);
			this.pnlBehavior.Controls.Add(this.groupBox1);
			this.pnlBehavior.Visible = false;
			this.groupBox1.Controls.Add(this.rbExit);
			this.groupBox1.Controls.Add(this.rbTray);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Size = new System.Drawing.Size(400, 72);
			this.groupBox1.Text = "When the window is closed";
			this.rbExit.Location = new System.Drawing.Point(16, 20);
			this.rbExit.Size = new System.Drawing.Size(300, 20);
			this.rbExit.Text = "Exit MESH";
			this.rbTray.Location = new System.Drawing.Point(16, 44);
			this.rbTray.Size = new System.Drawing.Size(300, 20);
			this.rbTray.Text = "Minimize in tray";
			this.pnlRemoteAccess.Controls.Add(this.groupBox2);
			this.pnlRemoteAccess.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox2.Controls.Add(this.cbAuth);
			this.groupBox2.Controls.Add(this.label10);
			this.groupBox2.Controls.Add(this.tbUser);
			this.groupBox2.Controls.Add(this.label11);
			this.groupBox2.Controls.Add(this.tbPass);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Size = new System.Drawing.Size(400, 104);
			this.groupBox2.Text = "Remote access";
			this.cbAuth.Location = new System.Drawing.Point(16, 20);
			this.cbAuth.Size = new System.Drawing.Size(300, 20);
			this.cbAuth.Text = "Use the current user";
			this.label10.Location = new System.Drawing.Point(16, 48);
			this.label10.Size = new System.Drawing.Size(72, 16);
			this.label10.Text = "User";
			this.tbUser.Location = new System.Drawing.Point(96, 46);
			this.tbUser.Size = new System.Drawing.Size(160, 20);
			this.label11.Location = new System.Drawing.Point(16, 76);
			this.label11.Size = new System.Drawing.Size(72, 16);
			this.label11.Text = "Password";
			this.tbPass.Location = new System.Drawing.Point(96, 74);
			this.tbPass.PasswordChar = '*';
			this.tbPass.Size = new System.Drawing.Size(160, 20);
			this.pnlGuardian.Controls.Add(this.label12);
			this.pnlGuardian.Controls.Add(this.nudGuardian);
			this.pnlGuardian.Controls.Add(this.button8);
			this.pnlGuardian.Visible = false;
			this.label12.Location = new System.Drawing.Point(16, 20);
			this.label12.Size = new System.Drawing.Size(160, 16);
			this.label12.Text = "Guardian interval (seconds)";
			this.nudGuardian.Location = new System.Drawing.Point(180, 18);
			this.nudGuardian.Maximum = new decimal(3600);
			this.nudGuardian.Minimum = new decimal(1);
			this.nudGuardian.Size = new System.Drawing.Size(56, 20);
			this.nudGuardian.Value = new decimal(30);
			this.button8.Location = new System.Drawing.Point(244, 16);
			this.button8.Text = "Set";
			this.button8.Click += new System.EventHandler(this.button8_Click);
			this.pnlNetFlow.Controls.Add(this.label13);
			this.pnlNetFlow.Controls.Add(this.nudNetFlow);
			this.pnlNetFlow.Controls.Add(this.button9);
			this.pnlNetFlow.Visible = false;
			this.label13.Location = new System.Drawing.Point(16, 20);
			this.label13.Size = new System.Drawing.Size(160, 16);
			this.label13.Text = "NetFlow refresh (seconds)";
			this.nudNetFlow.Location = new System.Drawing.Point(180, 18);
			this.nudNetFlow.Maximum = new decimal(3600);
			this.nudNetFlow.Minimum = new decimal(1);
			this.nudNetFlow.Size = new System.Drawing.Size(56, 20);
			this.nudNetFlow.Value = new decimal(5);
			this.button9.Location = new System.Drawing.Point(244, 16);
			this.button9.Text = "Set";
			this.button9.Click += new System.EventHandler(this.button9_Click);
			this.pnlCompRefresh.Controls.Add(this.label14);
			this.pnlCompRefresh.Controls.Add(this.nudScanInterval);
			this.pnlCompRefresh.Controls.Add(this.cbRefresh);
			this.pnlCompRefresh.Visible = false;
			this.label14.Location = new System.Drawing.Point(16, 20);
			this.label14.Size = new System.Drawing.Size(160, 16);
			this.label14.Text = "Info refresh (seconds)";
			this.nudScanInterval.Location = new System.Drawing.Point(180, 18);
			this.nudScanInterval.Maximum = new decimal(3600);
			this.nudScanInterval.Minimum = new decimal(1);
			this.nudScanInterval.Size = new System.Drawing.Size(56, 20);
			this.nudScanInterval.Value = new decimal(10);
			this.nudScanInterval.ValueChanged += new System.EventHandler(this.nudScanInterval_ValueChanged);
			this.cbRefresh.Location = new System.Drawing.Point(16, 48);
			this.cbRefresh.Size = new System.Drawing.Size(300, 20);
			this.cbRefresh.Text = "Refresh the info tabs automatically";
			this.cbRefresh.CheckedChanged += new System.EventHandler(this.cbRefresh_CheckedChanged);
			// 
			// tabPage7: About
			// 
			this.tabPage7.Controls.Add(this.label15);
			this.tabPage7.Controls.Add(this.linkLabel1);
			this.tabPage7.Controls.Add(this.linkLabel2);
			this.label15.Font = new System.Drawing.Font("Verdana", 14F, System.Drawing.FontStyle.Bold);
			this.label15.Location = new System.Drawing.Point(16, 16);
			this.label15.Size = new System.Drawing.Size(400, 32);
			this.label15.Text = "M E S H";
			this.linkLabel1.Location = new System.Drawing.Point(16, 56);
			this.linkLabel1.Size = new System.Drawing.Size(200, 16);
			this.linkLabel1.Text = "http://mesh-home.example";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			this.linkLabel2.Location = new System.Drawing.Point(16, 80);
			this.linkLabel2.Size = new System.Drawing.Size(200, 16);
			this.linkLabel2.Text = "author@mesh-home.example";
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
			// 
			// statusBar1
			// 
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
				this.sbpLabel,
				this.sbpGuardianStatus,
				this.sbpNetFlowStatus,
				this.sbpZapperStatus,
				this.sbpMonitorStatus});
			this.statusBar1.ShowPanels = true;
			this.sbpLabel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbpGuardianStatus.Text = "Off";
			this.sbpGuardianStatus.ToolTipText = "Guardian";
			this.sbpGuardianStatus.Width = 40;
			this.sbpNetFlowStatus.Text = "Off";
			this.sbpNetFlowStatus.ToolTipText = "NetFlow";
			this.sbpNetFlowStatus.Width = 40;
			this.sbpZapperStatus.Text = "Off";
			this.sbpZapperStatus.ToolTipText = "Zapper";
			this.sbpZapperStatus.Width = 40;
			this.sbpMonitorStatus.Text = "Off";
			this.sbpMonitorStatus.ToolTipText = "Monitor";
			this.sbpMonitorStatus.Width = 40;
			this.osProgress1.Visible = false;
			// 
			// imageList1: the off and on images of the Guardian and NetFlow buttons (blank art)
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(165, 47);
			this.imageList1.Images.Add(new System.Drawing.Bitmap(165, 47));
			this.imageList1.Images.Add(new System.Drawing.Bitmap(165, 47));
			// 
			// timers
			// 
			this.timer1.Interval = 30000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.timer2.Interval = 5000;
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			this.timer3.Interval = 10000;
			this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
			this.hwSensorsTimer.Enabled = true;
			this.hwSensorsTimer.Interval = 2000;
			this.hwSensorsTimer.Tick += new System.EventHandler(this.hwSensorsTimer_Tick);
			this.timerNotifier.Enabled = true;
			this.timerNotifier.Interval = 1000;
			this.timerNotifier.Tick += new System.EventHandler(this.timerNotifier_Tick);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.cmTray;
			this.notifyIcon1.Icon = this.Icon;
			this.notifyIcon1.Text = "MESH";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			this.cmTray.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.openMenu, this.hideMenu, this.exitMenu});
			this.openMenu.Text = "&Open";
			this.openMenu.Visible = false;
			this.openMenu.Click += new System.EventHandler(this.openMenu_Click);
			this.hideMenu.Text = "&Hide";
			this.hideMenu.Click += new System.EventHandler(this.hideMenu_Click);
			this.exitMenu.Text = "E&xit";
			this.exitMenu.Click += new System.EventHandler(this.exitMenu_Click);
			this.taskbarNotifier2.CloseClick += new System.EventHandler(this.CloseClick);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(760, 540);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.statusBar1);
			this.Name = "Form1";
			this.Text = "MESH";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Resize += new System.EventHandler(this.Form1_Resize);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}
	}

	/// <summary>
	/// A text box that worker threads write to: their Text and AppendText run on the form's
	/// thread (a box on a page never shown has no window of its own), or at once when the form
	/// has no window (yet, or any more).
	/// </summary>
	public class WorkerTextBox : System.Windows.Forms.TextBox
	{
		internal static bool HandToForm(Control control, MethodInvoker update)
		{
			Control form = control.TopLevelControl;
			if (form == null || !form.InvokeRequired || !form.IsHandleCreated) return false;
			form.BeginInvoke(update);
			return true;
		}

		public new void AppendText(string text)
		{
			if (!HandToForm(this, delegate { base.AppendText(text); })) base.AppendText(text);
		}

		public override string Text
		{
			get { return base.Text; }
			set { if (!HandToForm(this, delegate { base.Text = value; })) base.Text = value; }
		}
	}

	/// <summary>
	/// A status bar panel that worker threads write to: its Text is set as WorkerTextBox sets its own.
	/// </summary>
	public class WorkerStatusBarPanel : System.Windows.Forms.StatusBarPanel
	{
		public new string Text
		{
			get { return base.Text; }
			set { if (Parent == null || !WorkerTextBox.HandToForm(Parent, delegate { base.Text = value; })) base.Text = value; }
		}
	}
}
