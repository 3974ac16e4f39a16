using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace mesh
{
	/// <summary>
	/// Start-up window with the program's name and the current status line; it runs on its own
	/// thread so that Form1_Load can go on loading behind it.
	/// </summary>
	public class splash : System.Windows.Forms.Form
	{
		private static splash frmSplash = null;
		private static Thread thread = null;
		private Label lblStatus;

		public splash()
		{
			Label lblName = new Label();
			lblName.Text = "M E S H";
			lblName.Font = new Font("Verdana", 20F, FontStyle.Bold);
			lblName.TextAlign = ContentAlignment.MiddleCenter;
			lblName.Dock = DockStyle.Fill;
			lblStatus = new Label();
			lblStatus.Dock = DockStyle.Bottom;
			lblStatus.Height = 24;
			lblStatus.TextAlign = ContentAlignment.MiddleCenter;
			this.Controls.Add(lblName);
			this.Controls.Add(lblStatus);
			this.BackColor = Color.SkyBlue;
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Size = new Size(320, 120);
		}

		public static void ShowSplashScreen()
		{
			if (frmSplash != null) return;
			frmSplash = new splash();
			thread = new Thread(new ThreadStart(delegate { Application.Run(frmSplash); }));
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public static void SetStatus(string status)
		{
			if (frmSplash == null) return;
			frmSplash.lblStatus.Text = status;
		}

		public static void CloseForm()
		{
			if (frmSplash == null) return;
			splash frm = frmSplash;
			frmSplash = null;
			// The splash may not have shown yet; its own thread closes it once it has.
			while (!frm.IsHandleCreated && thread.IsAlive) Thread.Sleep(10);
			if (frm.IsHandleCreated) frm.Invoke(new MethodInvoker(frm.Close));
			thread.Join();
		}
	}
}
