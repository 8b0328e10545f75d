using System.Windows.Forms;

namespace Obsalin
{
	partial class FrmDotpropertyComMy
	{
		private System.ComponentModel.IContainer components = new System.ComponentModel.Container();
		internal ProgressBar Progres = new ProgressBar { Visible = false };
		internal Label Waiting = new Label { Text = "...", AutoSize = true, Visible = false };
		internal Timer TimerWaiting;
		internal Timer timerSaveSetting;
		internal Timer timerSaveToDb;
		internal TextBox Category = new TextBox();
		internal NumericUpDown LimitResults = new NumericUpDown { Maximum = 100000, Value = 10 };
		internal CheckBox SaveToList = new CheckBox { Text = "Save to list", AutoSize = true };
		internal Button BtnOtherOptions = new Button { Text = "Options" };
		internal Button BtnActions = new Button { Text = "Actions" };
		internal Button BtnExportToExcel = new Button { Text = "Export", Visible = false };
		internal Button BtnProses = new Button();
		internal Button BtnContinue = new Button { Text = "Continue", Visible = false };
		internal Button BtnAddList = new Button { Text = "Add list" };
		internal Button BtnRefreshList = new Button { Text = "Refresh list" };
		internal Microsoft.Web.WebView2.WinForms.WebView2 WebView = new Microsoft.Web.WebView2.WinForms.WebView2 { Dock = DockStyle.Fill };

		protected override void Dispose(bool disposing)
		{
			if (disposing) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			TimerWaiting = new Timer(components);
			timerSaveSetting = new Timer(components);
			timerSaveToDb = new Timer(components);
			LogBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Bottom, Height = 120 };
			BtnProses.Text = CT.Current.Start;
			BtnProses.Click += BtnProses_Click;
			BtnContinue.Click += (s, e) => ContinueLastProcess();
			TimerWaiting.Tick += (s, e) => timerWaiting_Tick();
			var panel = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 200, FlowDirection = FlowDirection.TopDown };
			panel.Controls.AddRange(new Control[] { Category, LimitResults, SaveToList, BtnProses, BtnContinue, BtnOtherOptions, BtnActions, BtnAddList, BtnRefreshList, BtnExportToExcel, Progres, Waiting });
			Controls.Add(WebView);
			Controls.Add(panel);
			Controls.Add(LogBox);
			ClientSize = new System.Drawing.Size(1000, 650);
			Text = "Dotproperty.com.my";
		}
	}
}
