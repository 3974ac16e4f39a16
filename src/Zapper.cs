/*
 * Shows a live list of TCP connections and, while switched on, closes any connection whose remote
 * address matches a ticked entry in a deny list. The start button toggles a 5000 ms timer. Each
 * tick starts a background thread running get_tcp_table, unless a scan is still running. That
 * method reads the connection table through Disconnecter and applies every change to the lists on
 * the UI thread through Invoke. When MyFunctions.is_xp_os returns true, the table carries process
 * data, so rows get an icon, name, PID and path; otherwise only addresses, ports and state are
 * shown. Context menus close a connection, kill its process by name, or copy its remote endpoint
 * into the deny list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace mesh
{
	public class Zapper : UserControl
	{
		/// <summary>
		/// get_image_list_index returns a path's position here as its icon index in imageList; the
		/// constructor seeds default_system_app at position 0.
		/// </summary>
		private System.Collections.Specialized.StringCollection str_col;
		/// <summary>
		/// Holds the table read by the most recent process-aware scan; it is written at the end of
		/// each such scan.
		/// </summary>
		private Disconnecter.CMIB_TCPEXTABLE mmib_tcp_ext_table;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Splitter splitter5;
		private System.Windows.Forms.Panel panel18;
		private System.Windows.Forms.TextBox tbDenyIPPort;
		private System.Windows.Forms.Label label42;
		private System.Windows.Forms.ListView lvDenyIP;
		private System.Windows.Forms.Button btnDenyIP;
		private System.Windows.Forms.TextBox tbDenyIP;
		private System.Windows.Forms.Label label40;
		private System.Windows.Forms.Panel panel20;
		private System.Windows.Forms.Button button15;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Label label41;
		private System.Windows.Forms.CheckedListBox clbDenyPort;
		private System.Windows.Forms.Panel panel19;
		private System.Windows.Forms.Button btStartZapper;
		private System.Windows.Forms.ColumnHeader columnHeader15;
		private System.Windows.Forms.ColumnHeader columnHeader16;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.Timer timerZapper;
		private System.Windows.Forms.Panel panel16;
		private System.Windows.Forms.ListView listView4;
		private System.Windows.Forms.Panel panel26;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		private System.Windows.Forms.ColumnHeader columnHeader11;
		private System.Windows.Forms.ColumnHeader columnHeader12;
		private System.Windows.Forms.ColumnHeader columnHeader13;
		private System.Windows.Forms.ColumnHeader columnHeader14;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu cmDenyIP;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.ToolTip toolTip1;

		/// <summary>
		/// True while no scan thread is running; the timer tick only starts a scan when it is set,
		/// and get_tcp_table clears it on entry and sets it again on every exit path.
		/// </summary>
		bool noThreads=true;
		/// <summary>
		/// Key and icon used for processes whose executable path is not read, either because the
		/// process is named "System" or because reading its module failed.
		/// </summary>
		string default_system_app="System";

		/// <summary>
		/// Hosting form, used for its status bar panels, balloon and notifier messages, and process
		/// killing; handlers dereference it, so the constructor needs a non-null form.
		/// </summary>
		private Form1 parentForm =null;

		public Zapper(Form1 frm)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.parentForm = frm;


			// Rows in the connection list carry image indices from get_image_list_index, which
			// only display because this list points at imageList.
			listView4.SmallImageList=this.imageList;
			str_col=new System.Collections.Specialized.StringCollection();
			str_col.Add(default_system_app);

		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Zapper));
			this.panel6 = new System.Windows.Forms.Panel();
			this.splitter5 = new System.Windows.Forms.Splitter();
			this.panel18 = new System.Windows.Forms.Panel();
			this.tbDenyIPPort = new System.Windows.Forms.TextBox();
			this.label42 = new System.Windows.Forms.Label();
			this.lvDenyIP = new System.Windows.Forms.ListView();
			this.columnHeader15 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader16 = new System.Windows.Forms.ColumnHeader();
			this.cmDenyIP = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.btnDenyIP = new System.Windows.Forms.Button();
			this.tbDenyIP = new System.Windows.Forms.TextBox();
			this.label40 = new System.Windows.Forms.Label();
			this.panel20 = new System.Windows.Forms.Panel();
			this.button15 = new System.Windows.Forms.Button();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.label41 = new System.Windows.Forms.Label();
			this.clbDenyPort = new System.Windows.Forms.CheckedListBox();
			this.panel19 = new System.Windows.Forms.Panel();
			this.btStartZapper = new System.Windows.Forms.Button();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.timerZapper = new System.Windows.Forms.Timer(this.components);
			this.panel16 = new System.Windows.Forms.Panel();
			this.listView4 = new System.Windows.Forms.ListView();
			this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.panel26 = new System.Windows.Forms.Panel();
			this.label20 = new System.Windows.Forms.Label();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panel6.SuspendLayout();
			this.panel18.SuspendLayout();
			this.panel20.SuspendLayout();
			this.panel19.SuspendLayout();
			this.panel16.SuspendLayout();
			this.panel26.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.splitter5);
			this.panel6.Controls.Add(this.panel18);
			this.panel6.Controls.Add(this.panel20);
			this.panel6.Controls.Add(this.panel19);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel6.Location = new System.Drawing.Point(0, 0);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(256, 375);
			this.panel6.TabIndex = 5;
			// 
			// splitter5
			// 
			this.splitter5.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter5.Location = new System.Drawing.Point(0, 220);
			this.splitter5.MinExtra = 220;
			this.splitter5.MinSize = 150;
			this.splitter5.Name = "splitter5";
			this.splitter5.Size = new System.Drawing.Size(256, 3);
			this.splitter5.TabIndex = 19;
			this.splitter5.TabStop = false;
			// 
			// panel18
			// 
			this.panel18.Controls.Add(this.tbDenyIPPort);
			this.panel18.Controls.Add(this.label42);
			this.panel18.Controls.Add(this.lvDenyIP);
			this.panel18.Controls.Add(this.btnDenyIP);
			this.panel18.Controls.Add(this.tbDenyIP);
			this.panel18.Controls.Add(this.label40);
			this.panel18.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel18.Location = new System.Drawing.Point(0, 64);
			this.panel18.Name = "panel18";
			this.panel18.Size = new System.Drawing.Size(256, 159);
			this.panel18.TabIndex = 13;
			// 
			// tbDenyIPPort
			// 
			this.tbDenyIPPort.Location = new System.Drawing.Point(144, 24);
			this.tbDenyIPPort.Name = "tbDenyIPPort";
			this.tbDenyIPPort.Size = new System.Drawing.Size(48, 20);
			this.tbDenyIPPort.TabIndex = 16;
			this.tbDenyIPPort.Text = "all";
			this.toolTip1.SetToolTip(this.tbDenyIPPort, "Block port number - use \"all\" for all ports");
			// 
			// label42
			// 
			this.label42.Location = new System.Drawing.Point(144, 8);
			this.label42.Name = "label42";
			this.label42.Size = new System.Drawing.Size(40, 16);
			this.label42.TabIndex = 15;
			this.label42.Text = "Port";
			// 
			// lvDenyIP
			// 
			this.lvDenyIP.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.lvDenyIP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvDenyIP.CheckBoxes = true;
			this.lvDenyIP.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																							 this.columnHeader15,
																																							 this.columnHeader16});
			this.lvDenyIP.ContextMenu = this.cmDenyIP;
			this.lvDenyIP.FullRowSelect = true;
			this.lvDenyIP.GridLines = true;
			this.lvDenyIP.Location = new System.Drawing.Point(0, 48);
			this.lvDenyIP.MultiSelect = false;
			this.lvDenyIP.Name = "lvDenyIP";
			this.lvDenyIP.Size = new System.Drawing.Size(256, 104);
			this.lvDenyIP.TabIndex = 14;
			this.lvDenyIP.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader15
			// 
			this.columnHeader15.Text = "Remote IP";
			// 
			// columnHeader16
			// 
			this.columnHeader16.Text = "Port";
			// 
			// cmDenyIP
			// 
			this.cmDenyIP.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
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
			// btnDenyIP
			// 
			this.btnDenyIP.Location = new System.Drawing.Point(200, 24);
			this.btnDenyIP.Name = "btnDenyIP";
			this.btnDenyIP.Size = new System.Drawing.Size(48, 23);
			this.btnDenyIP.TabIndex = 13;
			this.btnDenyIP.Text = "Add";
			this.btnDenyIP.Click += new System.EventHandler(this.btnDenyIP_Click);
			// 
			// tbDenyIP
			// 
			this.tbDenyIP.Location = new System.Drawing.Point(8, 24);
			this.tbDenyIP.Name = "tbDenyIP";
			this.tbDenyIP.Size = new System.Drawing.Size(128, 20);
			this.tbDenyIP.TabIndex = 12;
			this.tbDenyIP.Text = "192.168.101.";
			this.toolTip1.SetToolTip(this.tbDenyIP, "Block IP Address");
			// 
			// label40
			// 
			this.label40.Location = new System.Drawing.Point(8, 8);
			this.label40.Name = "label40";
			this.label40.Size = new System.Drawing.Size(104, 16);
			this.label40.TabIndex = 11;
			this.label40.Text = "Deny Remote IP";
			// 
			// panel20
			// 
			this.panel20.Controls.Add(this.button15);
			this.panel20.Controls.Add(this.textBox2);
			this.panel20.Controls.Add(this.label41);
			this.panel20.Controls.Add(this.clbDenyPort);
			this.panel20.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel20.Enabled = false;
			this.panel20.Location = new System.Drawing.Point(0, 223);
			this.panel20.Name = "panel20";
			this.panel20.Size = new System.Drawing.Size(256, 152);
			this.panel20.TabIndex = 12;
			// 
			// button15
			// 
			this.button15.Location = new System.Drawing.Point(200, 8);
			this.button15.Name = "button15";
			this.button15.Size = new System.Drawing.Size(48, 23);
			this.button15.TabIndex = 17;
			this.button15.Text = "Add";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(152, 8);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(40, 20);
			this.textBox2.TabIndex = 16;
			this.textBox2.Text = "";
			this.toolTip1.SetToolTip(this.textBox2, "Port number");
			// 
			// label41
			// 
			this.label41.Location = new System.Drawing.Point(4, 10);
			this.label41.Name = "label41";
			this.label41.Size = new System.Drawing.Size(156, 16);
			this.label41.TabIndex = 15;
			this.label41.Text = "Deny connection to local port";
			// 
			// clbDenyPort
			// 
			this.clbDenyPort.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.clbDenyPort.IntegralHeight = false;
			this.clbDenyPort.Location = new System.Drawing.Point(0, 32);
			this.clbDenyPort.Name = "clbDenyPort";
			this.clbDenyPort.Size = new System.Drawing.Size(256, 120);
			this.clbDenyPort.TabIndex = 14;
			// 
			// panel19
			// 
			this.panel19.Controls.Add(this.btStartZapper);
			this.panel19.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel19.Location = new System.Drawing.Point(0, 0);
			this.panel19.Name = "panel19";
			this.panel19.Size = new System.Drawing.Size(256, 64);
			this.panel19.TabIndex = 11;
			// 
			// btStartZapper
			// 
			this.btStartZapper.BackColor = System.Drawing.Color.SkyBlue;
			this.btStartZapper.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btStartZapper.ImageIndex = 0;
			this.btStartZapper.ImageList = this.imageList2;
			this.btStartZapper.Location = new System.Drawing.Point(48, 8);
			this.btStartZapper.Name = "btStartZapper";
			this.btStartZapper.Size = new System.Drawing.Size(165, 47);
			this.btStartZapper.TabIndex = 8;
			this.btStartZapper.Click += new System.EventHandler(this.btStartZapper_Click);
			// 
			// imageList2
			// 
			this.imageList2.ImageSize = new System.Drawing.Size(165, 47);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.White;
			// 
			// timerZapper
			// 
			this.timerZapper.Interval = 5000;
			this.timerZapper.Tick += new System.EventHandler(this.timerZapper_Tick);
			// 
			// panel16
			// 
			this.panel16.Controls.Add(this.listView4);
			this.panel16.Controls.Add(this.panel26);
			this.panel16.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel16.Location = new System.Drawing.Point(256, 0);
			this.panel16.Name = "panel16";
			this.panel16.Size = new System.Drawing.Size(450, 375);
			this.panel16.TabIndex = 6;
			// 
			// listView4
			// 
			this.listView4.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																								this.columnHeader10,
																																								this.columnHeader11,
																																								this.columnHeader12,
																																								this.columnHeader13,
																																								this.columnHeader14});
			this.listView4.ContextMenu = this.contextMenu1;
			this.listView4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView4.FullRowSelect = true;
			this.listView4.Location = new System.Drawing.Point(0, 16);
			this.listView4.Name = "listView4";
			this.listView4.Size = new System.Drawing.Size(450, 359);
			this.listView4.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listView4.TabIndex = 5;
			this.listView4.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader10
			// 
			this.columnHeader10.Text = "Local IP";
			// 
			// columnHeader11
			// 
			this.columnHeader11.Text = "Port";
			// 
			// columnHeader12
			// 
			this.columnHeader12.Text = "Remote IP";
			this.columnHeader12.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnHeader13
			// 
			this.columnHeader13.Text = "Port";
			// 
			// columnHeader14
			// 
			this.columnHeader14.Text = "Status";
			this.columnHeader14.Width = 228;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																									this.menuItem3,
																																									this.menuItem4,
																																									this.menuItem5});
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 0;
			this.menuItem3.Text = "&Close Connection";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.Text = "Kill &Process";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "&Add IP:Port to Deny List";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// panel26
			// 
			this.panel26.Controls.Add(this.label20);
			this.panel26.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel26.Location = new System.Drawing.Point(0, 0);
			this.panel26.Name = "panel26";
			this.panel26.Size = new System.Drawing.Size(450, 16);
			this.panel26.TabIndex = 4;
			// 
			// label20
			// 
			this.label20.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.label20.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label20.Dock = System.Windows.Forms.DockStyle.Top;
			this.label20.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label20.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.label20.Location = new System.Drawing.Point(0, 0);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(450, 17);
			this.label20.TabIndex = 25;
			this.label20.Text = "Active TCP Connections";
			this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// Zapper
			// 
			this.Controls.Add(this.panel16);
			this.Controls.Add(this.panel6);
			this.Name = "Zapper";
			this.Size = new System.Drawing.Size(706, 375);
			this.panel6.ResumeLayout(false);
			this.panel18.ResumeLayout(false);
			this.panel20.ResumeLayout(false);
			this.panel19.ResumeLayout(false);
			this.panel16.ResumeLayout(false);
			this.panel26.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The button's image index doubles as the on/off state: 0 means stopped, so a click flips
		/// the image, the timer and the status panel together.
		/// </summary>
		private void btStartZapper_Click(object sender, System.EventArgs e)
		{
			if(this.btStartZapper.ImageIndex == 0)
			{
				this.btStartZapper.ImageIndex = 1;
				// Scans begin only after the first interval elapses, 5000 ms from the click, and
				// repeat every interval until the button is clicked again.
				this.timerZapper.Enabled = true;
				this.parentForm.sbpZapperStatus.Text = "On";
				this.parentForm.sbpZapperStatus.BorderStyle = StatusBarPanelBorderStyle.Sunken;
				this.parentForm.baloon("Zapper is now started!");
			}
			else
			{
				this.btStartZapper.ImageIndex = 0;
				this.timerZapper.Enabled = false;
				this.parentForm.sbpZapperStatus.Text = "Off";
				this.parentForm.sbpZapperStatus.BorderStyle = StatusBarPanelBorderStyle.Raised;
				this.parentForm.baloon("Zapper is now stopped!");
			}
		}

		/// <summary>
		/// Runs on the UI thread; while a previous scan still holds noThreads false, the tick does
		/// nothing, so scans never overlap through this path.
		/// </summary>
		private void timerZapper_Tick(object sender, System.EventArgs e)
		{
			Application.DoEvents();
			if(this.noThreads)
			{
				System.Threading.Thread t = new System.Threading.Thread(
					new System.Threading.ThreadStart(this.get_tcp_table));
				t.Name = "check";
				t.Start();
			}
		}

		/// <summary>
		/// Adds the two text boxes' contents unvalidated, and duplicates are allowed. The port text
		/// must be "all" or the exact port number for a scan to match. The entry starts checked, so
		/// the next scan acts on it.
		/// </summary>
		private void btnDenyIP_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = new ListViewItem(this.tbDenyIP.Text);
			lvi.SubItems.Add(this.tbDenyIPPort.Text);
			lvi.Checked = true;
			this.lvDenyIP.Items.Add(lvi);
			// Width -1 fits the first column to its longest item, and -2 stretches the last column
			// to its header or the remaining space.
			this.lvDenyIP.Columns[0].Width = -1;
			this.lvDenyIP.Columns[1].Width = -2;
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			this.lvDenyIP.Items.Clear();
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// The deny list has MultiSelect off, so at most one item is selected and only that one
			// is removed.
			if(this.lvDenyIP.SelectedItems.Count >0)
			{
				this.lvDenyIP.Items.Remove(this.lvDenyIP.SelectedItems[0]);
			}
		}

		/// <summary>
		/// Rebuilds every column of the connection list, each (Width - 10) / count pixels wide; for
		/// example, a width of 450 with 8 headers gives 440 / 8 = 55. An empty array leaves the
		/// list with no columns.
		/// </summary>
		private void set_columns_header(string[] pstr)
		{
			this.listView4.Columns.Clear();
			  if(pstr.Length == 0)
			{
				return;
			}
			int w = this.listView4.Width-10;
			w /= pstr.Length;
			for (int i=0; i< pstr.Length; i++)
			{
				this.listView4.Columns.Add(pstr[i], w, 
					HorizontalAlignment.Left);
			}
		}

		/// <summary>
		/// Linear search over str_col; on a miss, the path and its icon are appended. The new
		/// image's position is returned, so a fourth image added to three yields 3.
		/// </summary>
		private int get_image_list_index(string full_path)
		{
			int i=0;
			for(i=0; i<this.str_col.Count; i++)
			{
				if(this.str_col[i] == full_path)
				{
					return i;
				}
			}
			this.str_col.Add(full_path);
			this.imageList.Images.Add(MyFunctions.GetIcon(full_path, false));
			return this.imageList.Images.Count-1;
		}

		/// <summary>
		/// Removes the rows whose connection the scan no longer found.
		/// </summary>
		private void remove_gone_rows(System.Collections.ArrayList listed)
		{
			// Walks backwards so RemoveAt does not shift the items still to be visited; only rows
			// collected in listed during this scan survive.
			for(int l=this.listView4.Items.Count-1; l>=0; l--)
			{
				if(!listed.Contains(this.listView4.Items[l]))
				{
					this.listView4.Items.RemoveAt(l);
				}
			}
		}

		/// <summary>
		/// Runs on a background thread started by timerZapper_Tick. It reads the table off the UI
		/// thread, then applies all list changes inside Invoke. Existing rows are updated in place,
		/// new ones are appended, and vanished ones are dropped. Connections matching the deny list
		/// are closed instead of shown.
		/// </summary>
		public void get_tcp_table()
		{
			this.noThreads = false;
			// Locks on the shared Thread type object, so scans run one at a time, and any other
			// code locking the same object would also wait here.
			lock(typeof(System.Threading.Thread))
			{
				try
				{
					// Layout is suspended on the UI thread and resumed there, either on the
					// null-table return or after both branches.
					Invoke(new MethodInvoker(delegate {
						base.SuspendLayout();
					}));
					bool ok=false;
					string[] header_list;

					bool error_in_path=false;
					if( MyFunctions.is_xp_os())
					{
						Invoke(new MethodInvoker(delegate {
							this.listView4.SuspendLayout();
							this.listView4.BeginUpdate();
						}));

						// The table is read on the background thread, outside Invoke, so the UI
						// stays responsive; a null result undoes the suspended layout and clears
						// the busy flag before returning.
						Disconnecter.CMIB_TCPEXTABLE table=Disconnecter.GetTcpExTable();
						
						if(table == null)
						{
							Invoke(new MethodInvoker(delegate {
								this.listView4.EndUpdate();
								this.listView4.ResumeLayout();
								base.ResumeLayout(false);
							}));
							this.noThreads = true;
							return;
						}

						Invoke(new MethodInvoker(delegate {
							header_list = new string[]{"Process Name","PID" ,"Local Addr", "Port", 
								"Remote Addr","Port", "State", "Process path"};
					
								this.set_columns_header(header_list);

							System.Collections.ArrayList listed = new System.Collections.ArrayList();
							int i=0;
							for(i=0; i < table.dwNumEntries; i++)
							{

								// Skips entries without a process object and those whose local
								// address is 0.0.0.0.
								if(table.table[i].pProcess != null && table.table[i].get_localip() != "0.0.0.0")
								{
									string local_ip = table.table[i].get_localip();
									string local_port = table.table[i].get_local_port().ToString();

									string remote_ip = table.table[i].get_remoteip();
									string remote_port = table.table[i].get_remote_port().ToString();

									ok =false;
									int td=0;
									for(td=0; td < this.lvDenyIP.Items.Count; td++)
									{
										if(this.lvDenyIP.Items[td].Text == remote_ip && this.lvDenyIP.Items[td].Checked == true)
										{
											string probe = this.lvDenyIP.Items[td].SubItems[1].Text;
											if(probe == "all" || probe == remote_port)
											{
												int s =Disconnecter.CloseConnection(local_ip+":"+local_port+"-"+remote_ip+":"+remote_port+"-X-X");
												if(s == 0)
												{
													this.parentForm.messages4notifier.Add("Refused "+remote_ip+"!");
													ok = true;
												}
											}
										}
									}

									if(!ok)
									{

										string path="";
										// Processes named "System" keep the default icon and an
										// empty path. Reading MainModule for others can throw,
										// which falls back to the default and sets error_in_path
										// for the warning after the loop.
										int index=this.get_image_list_index(this.default_system_app);
										if(table.table[i].pProcess.ProcessName != "System")
										{
											try
											{
												path=table.table[i].pProcess.MainModule.FileName;
										
												index = this.get_image_list_index(path	);
											}
											catch
											{
												path="";
												index = this.get_image_list_index(this.default_system_app	);
												error_in_path = true;
											}
										}

										// Sub-items follow header_list: name, PID, local address,
										// port, remote address, port, state and path, which is the
										// layout the context menus index into.
										ListViewItem lvi = new ListViewItem(table.table[i].pProcess.ProcessName, index);
										lvi.SubItems.AddRange(new string[] { table.table[i].dwProcessId.ToString(),
											local_ip,local_port,
											remote_ip,remote_port,table.table[i].get_state(), path});

									
										//check where they exist  legacy or new !
										bool exists=false;

										for(int l=0; l<this.listView4.Items.Count; l++)
										{
											ListViewItem t = this.listView4.Items[l];
										
											// A row's identity is the process name, PID and both
											// endpoints; its state is refreshed before the test.
											if( t.Text == table.table[i].pProcess.ProcessName &&
												t.SubItems[1].Text == table.table[i].dwProcessId.ToString() &&
												t.SubItems[2].Text == table.table[i].get_localip() &&
												t.SubItems[3].Text ==table.table[i].get_local_port().ToString() &&
												t.SubItems[4].Text == table.table[i].get_remoteip() &&
												t.SubItems[5].Text == table.table[i].get_remote_port().ToString()
											
												)
											{
												// The row counts as existing even when it is removed.
												t.SubItems[6].Text = table.table[i].get_state();
												listed.Add(t);
												// Only LISTENING and ESTABLISHED rows stay visible;
												// a row in any other state is dropped. It still
												// counts as listed, so remove_gone_rows skips it.
												if(t.SubItems[6].Text != "LISTENING" && 
										            t.SubItems[6].Text != "ESTABLISHED")
												{
													this.listView4.Items.Remove(t);
												}
												exists = true;
												break;
											}
										}
										// New connections are appended; the list's ascending sort
										// orders rows by their first column.
										if(!exists)
										{
											this.listView4.Items.Add(lvi);
											listed.Add(lvi);
										}

									
									}
								}
							}
							// Drops rows whose connection did not appear in this scan.
							this.remove_gone_rows(listed);
							if(error_in_path)
							{
								this.parentForm.sbpLabel.Text = "Warning all processes paths couldn't be retrieved. This can be due to a privilege lacks.";
							}
							this.mmib_tcp_ext_table = table;

							// Assumes the eight columns just created by set_columns_header: seven
							// fit their content and the path column takes the rest.
							this.listView4.Columns[0].Width = -1;
							this.listView4.Columns[1].Width = -1;
							this.listView4.Columns[2].Width = -1;
							this.listView4.Columns[3].Width = -1;
							this.listView4.Columns[4].Width = -1;
							this.listView4.Columns[5].Width = -1;
							this.listView4.Columns[6].Width = -1;
							this.listView4.Columns[7].Width = -2;

							this.listView4.EndUpdate();
							this.listView4.ResumeLayout();
						}));
					}
					else// win98 + only ip - port info
					{
						try
						{
							// State.All makes the filter below accept every row, whatever its
							// state.
							Disconnecter.State st = Disconnecter.State.All;
							Disconnecter.MIB_TCPROW[] rows=Disconnecter.getTcpTable();
							
							Invoke(new MethodInvoker(delegate {
								System.Collections.ArrayList listed = new System.Collections.ArrayList();

	
			
								header_list = new string[] {"Local IP","Port" ,
															   "Remote IP", "Port", 
															   "State"};
								this.set_columns_header(header_list);						

								for(int i=0; i< rows.Length; i++)
								{

									Disconnecter.MIB_TCPROW row = rows[i];
									string local_ip=Disconnecter.IPIntToString(row.dwLocalAddr);
								
									if(local_ip == "0.0.0.0")
									{
										continue;
									}
									// Ports arrive in network byte order and are converted with
									// ntohs before display and comparison.
									string local_port=(Disconnecter.ntohs(row.dwLocalPort)).ToString();

									string remote_ip=Disconnecter.IPIntToString(row.dwRemoteAddr);
									string remote_port=(Disconnecter.ntohs(row.dwRemotePort)).ToString();

									//check ip:port exist in deny list

									ok =false;
									for(int td=0; td < this.lvDenyIP.Items.Count; td++)
									{
										if(this.lvDenyIP.Items[td].Text == remote_ip && 
											this.lvDenyIP.Items[td].Checked == true)
										{
											string probe = this.lvDenyIP.Items[td].SubItems[1].Text;
											if(probe == "all" || probe == remote_port)
											{
												int s =Disconnecter.CloseConnection(local_ip+":"+local_port+"-"+remote_ip+":"+remote_port+"-X-X");
												if(s == 0)
												{
													ok = true;
													this.parentForm.messages4notifier.Add("Refused "+remote_ip+"!");
												}
											}
										}
									}

									if(!ok)
									{
										if(st == Disconnecter.State.All || st == (Disconnecter.State)row.dwState)
										{
									
											ListViewItem lvi = new ListViewItem(local_ip);
											lvi.SubItems.Add(Disconnecter.ntohs(row.dwLocalPort).ToString());
											lvi.SubItems.Add(remote_ip);
											lvi.SubItems.Add(Disconnecter.ntohs(row.dwRemotePort).ToString());
											lvi.SubItems.Add(((Disconnecter.State)row.dwState).ToString());
						
											//check where they exist  legacy or new !
											bool exists=false;
							
											for(int l=0; l<this.listView4.Items.Count; l++)
											{
												ListViewItem t = this.listView4.Items[l];
								
												// Without process data, a row's identity is its
												// local address, local port, remote address and
												// remote port.
												if( t.Text == local_ip)
												{
													if(t.SubItems[1].Text == Disconnecter.ntohs(row.dwLocalPort).ToString() &&
														t.SubItems[2].Text == remote_ip &&
														t.SubItems[3].Text == Disconnecter.ntohs(row.dwRemotePort).ToString())
													{
														// As in the process-aware branch, the stored state
														// is refreshed before the test; here it compares the
														// enum names "Listening" and "Established".
														t.SubItems[4].Text =((Disconnecter.State)row.dwState).ToString();
														listed.Add(t);
														if(t.SubItems[4].Text != "Listening" && 
															t.SubItems[4].Text != "Established")
														{
															this.listView4.Items.Remove(t);
														}
														exists = true;
														break;
													}
												}
											}
											// Each new row is added inside its own update block,
											// and columns are resized at once, the last one
											// stretched with -2.
											if(!exists)// new item has arrived in the tcp list!
											{
												this.listView4.BeginUpdate();
												this.listView4.Items.Add(lvi);
												listed.Add(lvi);
												this.listView4.EndUpdate();
												this.listView4.Columns[0].Width = -1;
												this.listView4.Columns[1].Width = -1;
												this.listView4.Columns[2].Width = -1;
												this.listView4.Columns[3].Width = -1;
												this.listView4.Columns[4].Width = -2;
											}
							
										}
									}
								}
								this.remove_gone_rows(listed);
							}));
						}
						catch(Exception x)
						{
							this.parentForm.sbpLabel.Text = "Error : "+x.Message;
						}

					}
					Invoke(new MethodInvoker(delegate {
						base.ResumeLayout(false);
					}));
				}
				catch(Exception x)
				{
				// Reports any other failure in the status label; the busy flag is reset below
				// either way.
				this.parentForm.sbpLabel.Text = "Error : "+x.Message;

				}
			}
			// Lets the next timer tick start a new scan.
			this.noThreads = true;
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			if(this.listView4.SelectedItems.Count >0)
			{
				/// getting xp to win9x format
				string str;
				ListViewItem lvi = this.listView4.SelectedItems[0];
				// The local address, local port, remote address and remote port are sub-items 2 to
				// 5 in the process-aware layout and 0 to 3 in the older one, giving the same
				// string format the scan builds.
				int a = MyFunctions.is_xp_os() ? 2 : 0;
				str = lvi.SubItems[a].Text;
				str = str+":"+lvi.SubItems[a+1].Text;
				str = str+"-"+lvi.SubItems[a+2].Text;
				str = str+":"+lvi.SubItems[a+3].Text;
				str += "-X-X";
				 // A return of 0 removes the selected row. -1, 65 and 87 each get their own
				 // message; any other code is shown as a number.
				 int ret=Disconnecter.CloseConnection(str);

				if(ret==0)
				{
					this.listView4.Items.Remove(this.listView4.SelectedItems[0]);
				}
				else
				{
					if(ret==-1)
					{
						MessageBox.Show ("Close Connection Unsuccessful!","MESH");
					}
					else if(ret==65)
					{
						MessageBox.Show ("User has no sufficient privilege to execute this API " +
							"successfully","MESH");
					}
					else if(ret==87)
					{
						MessageBox.Show("Specified port is not in state to be " +
							"closed down","MESH");
					}
					else
					{
						MessageBox.Show("Unknown error ("+ret+")","MESH");
					}
				}

			}
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			if(this.listView4.SelectedItems.Count >0)
			{
				ListViewItem lvi = this.listView4.SelectedItems[0];
				// Takes the remote address and port, sub-items 4 and 5 in the process-aware layout
				// and 2 and 3 in the older one; the new entry is left unchecked, so the scan
				// ignores it until it is ticked.
				int a = MyFunctions.is_xp_os() ? 4 : 2;
				ListViewItem newlvi = new ListViewItem(lvi.SubItems[a].Text);
				newlvi.SubItems.Add(lvi.SubItems[a+1].Text);
				this.lvDenyIP.Items.Add(newlvi);

				// Resized as in btnDenyIP_Click.
				this.lvDenyIP.Columns[0].Width = -1;
				this.lvDenyIP.Columns[1].Width = -2;


			}
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			if(this.listView4.SelectedItems.Count >0)
			{
				// Uses the first column as the process name and appends ".exe". In the older
				// layout, that column holds the local address instead.
				string pname = this.listView4.SelectedItems[0].Text;
				try
				{
					// Failures from the kill request surface as a warning box rather than
					// propagating.
					this.parentForm.KillProcess("127.0.0.1", pname+".exe");
				}
				catch(Exception xe)
				{
					MessageBox.Show(xe.Message, "Warning");
				}



				
			}
		}
	}
}
