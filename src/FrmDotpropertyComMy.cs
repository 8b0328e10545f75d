/*
 * A form that drives a WebView2 browser through a DevTools context and switches a run between
 * started and stopped states. Loading creates the browser core and driver, then applies URL
 * filters from the session config. The process button starts a run, locking the option controls
 * and enabling both timers, or stops it, which restores the controls, stamps the session and saves
 * it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Web.WebView2.Core;

using Newtonsoft.Json;

using Sunny.UI;

using WebView2.DevTools.Dom;

namespace Obsalin
{
	public partial class FrmDotpropertyComMy : FrmWithCallBack
	{
		public FrmDotpropertyComMy(Form frmMenu, string account) : base(frmMenu, account, "DotpropertyComMy")
		{
			InitializeComponent();
			Browser = new Browser(WebView);
			// The continue button is shown only when the session already holds targets.
			BtnContinue.Visible = Session.Targets.Count > 0;
			Load += FrmDotpropertyComMy_Load;
			// Closing mid-run stops the process so the session is saved before the form goes away.
			FormClosing += (s, e) => { if (Session.IsProcessing) StopProcess(); };
		}

		private async void FrmDotpropertyComMy_Load(object sender, EventArgs e)
		{
			// The core must exist before a DevTools context can be created on it, so these awaits
			// run in order.
			await Browser.WebView.EnsureCoreWebView2Async();
			Driver = await Browser.WebView.CoreWebView2.CreateDevToolsContextAsync();
			InitBrowser();
		}

		// === Event Functions and Declaration

		private void ContinueLastProcess()
		{
			BtnContinue.Visible = false;
			// Resumes only when the stored last process matches this value; otherwise the button
			// is just hidden.
			if (Session.LastProcess == Module1.SERT("", 1792726678))
				StartProcess();
		}

		private void StartProcess()
		{
			Category.Enabled = false;
			LimitResults.Enabled = false;
			SaveToList.Enabled = false;
			BtnOtherOptions.Enabled = false;
			BtnActions.Enabled = false;
			Progres.Visible = true;
			BtnExportToExcel.Visible = false;
			Session.IsProcessing = true;
			Session.IsStopScroll = true;
			BtnProses.Text = CT.Current.Stop;
			BtnProses.Enabled = true;
			timerSaveSetting.Enabled = true;
			timerSaveToDb.Enabled = true;
			StartScrape();
		}

		private void BtnProses_Click(object sender, EventArgs e)
		{
			if (Session.IsProcessing)
			{
				StopProcess();
				return;
			}
			// The category is captured before starting so the run uses the chosen value.
			Session.Category = Category.Text;
			BtnContinue.Visible = false;
			StartProcess();
		}

		private void InitBrowser()
		{
			if (!string.IsNullOrEmpty(Session.Cfg.FilterUrls))
				Browser.InitFilterUrl(Session.Cfg.FilterUrls.Split(Module1.SERT("奢", 879253790), StringSplitOptions.None), CoreWebView2WebResourceContext.All);
		}

		private void StopProcess()
		{
			Session.IsStopScroll = true;
			Session.IsProcessing = false; // 'Reset.

			Category.Enabled = true;
			LimitResults.Enabled = true;
			SaveToList.Enabled = true;
			BtnAddList.Enabled = true;
			BtnRefreshList.Enabled = true;
			BtnOtherOptions.Enabled = true;
			BtnActions.Enabled = true;
			BtnProses.Text = CT.Current.Start;
			BtnProses.Enabled = true;
			Progres.Visible = false;
			// Export is offered only when the run produced data.
			BtnExportToExcel.Visible = Result.Datas.Count > 0;
			timerSaveSetting.Enabled = false;
			timerSaveToDb.Enabled = false;
			Session.LastUpdate = DateTime.Now;
			SaveSession(false);
		}

		private void IncrementProgress()
		{
			Progres.Value = Progres.Value + 1;
		}

		private void ShowWaiting(int seconds)
		{
			Waiting.Visible = true;
			// Seconds become the timer's milliseconds, so 5 gives 5000; the tick stops the timer,
			// so the notice hides once.
			TimerWaiting.Interval = seconds * 1000;
			TimerWaiting.Start();
		}

		private void timerWaiting_Tick()
		{
			TimerWaiting.Stop();
			Waiting.Visible = false;
		}
	}
}
