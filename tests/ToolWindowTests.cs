using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obsalin.Tests
{
    // Drives the tool window as a user does, on pages written to a temporary folder.
    public class ToolWindowTests
    {
        /// <summary>
        /// Tests delete or write this file before opening the window, to choose between a new
        /// session and a saved one.
        /// </summary>
        private static readonly string SessionFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DotpropertyComMy.json");
        /// <summary>
        /// CreateDirectory returns the existing folder when it is already there.
        /// </summary>
        private static readonly string Pages = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obsalin-pages")).FullName;

        // Opens the tool window from FrmMenu, as the program does, and waits for its browser.
        private static FrmDotpropertyComMy Open()
        {
            // Continuations of the form's awaits then come back to this thread, where Pump runs
            // them through DoEvents.
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var menu = new FrmMenu();
            menu.Show();
            menu.BtnDotpropertyComMy.PerformClick();
            // Last picks the window this click has just opened.
            var frm = Application.OpenForms.OfType<FrmDotpropertyComMy>().Last();
            Pump(() => frm.Driver != null, 30);
            return frm;
        }

        // A new session whose targets are pages headed with the given names, 1 second apart.
        private static FrmDotpropertyComMy OpenWith(params string[] names)
        {
            // No error if the file is missing; without it the window starts a new session.
            File.Delete(SessionFile);
            var frm = Open();
            // A one-second interval keeps each run short.
            frm.Session.Cfg.IntervalDetailMin = frm.Session.Cfg.IntervalDetailMax = 1;
            frm.Session.Targets.AddRange(names.Select(n => new LeadTarget { Url = Page(n, "<h1>" + n + "</h1>"), Name = n }));
            return frm;
        }

        private static string Page(string name, string body)
        {
            var path = Path.Combine(Pages, name + ".html");
            File.WriteAllText(path, "<html><body>" + body + "</body></html>");
            return new Uri(path).AbsoluteUri;
        }

        private static AppSession Saved() => JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionFile));

        // Runs the message loop until the condition holds; false after the timeout.
        private static bool Pump(Func<bool> done, int seconds)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > until) return false;
                Application.DoEvents();
                // The short sleep keeps the loop from spinning at full load.
                Thread.Sleep(10);
            }
            return true;
        }

        private static T Wait<T>(Task<T> task)
        {
            // Result is read only after completion, so it never blocks the thread whose message
            // loop the task needs.
            Assert.True(Pump(() => task.IsCompleted, 30));
            return task.Result;
        }

        private static string Text(FrmDotpropertyComMy frm, string xpath)
            => Wait(Wait(frm.Driver.FindElementSafe(xpath, true)).EvaluateFunctionAsync<string>("e => e.textContent"));

        private static void Close(FrmDotpropertyComMy frm)
        {
            frm.Close();
            // Closing the menu as well leaves no open forms for the next test; tests never run in
            // parallel.
            frm.FrmMenu.Close();
        }

        [Fact]
        public void OpensFromMenuWithItsBrowserReady()
        {
            var frm = Open();
            Assert.NotNull(frm.Driver);
            Assert.NotNull(frm.Browser.WebView.CoreWebView2);
            Assert.Same(Application.OpenForms.OfType<FrmMenu>().Last(), frm.FrmMenu);
            Close(frm);
        }

        [Fact]
        public void DetailRunWalksEveryTargetAndSavesTheOutcome()
        {
            var frm = OpenWith("first", "second");
            frm.Category.Text = "Condo";
            frm.BtnProses.PerformClick();
            Assert.Equal(CT.Current.Stop, frm.BtnProses.Text);
            Assert.False(frm.Category.Enabled);
            Assert.True(Pump(() => !frm.Session.IsProcessing, 60));
            Assert.Empty(frm.Session.Targets);
            Assert.Equal("Condo", frm.Session.Category);
            Assert.True(frm.Category.Enabled);
            Assert.Equal(CT.Current.Start, frm.BtnProses.Text);
            Assert.True(Pump(() => !frm.Waiting.Visible, 5));
            var saved = Saved();
            Assert.Empty(saved.Targets);
            Assert.Equal(4, saved.Logs.Count); // a target's detail line and its outcome line, for each
            Assert.True(Pump(() => Text(frm, "//h1") == "second", 10)); // back on the last URL
            Close(frm);
        }

        [Fact]
        public void StopEndsTheRunAndKeepsTheRemainingTarget()
        {
            var frm = OpenWith("first", "second");
            frm.BtnProses.PerformClick();
            Assert.True(Pump(() => frm.Session.Targets.Count == 1, 60));
            frm.BtnProses.PerformClick();
            Assert.False(frm.Session.IsProcessing);
            // The condition is never true, so this always waits the full 3 seconds.
            Pump(() => false, 3); // time enough for the run to reach the second target
            Assert.Equal("second", frm.Session.Targets.Single().Name);
            Assert.Equal("second", Saved().Targets.Single().Name);
            frm.BtnProses.PerformClick(); // the progress kept from the stopped run must not end the next
            Assert.True(Pump(() => !frm.Session.IsProcessing, 60));
            Assert.Empty(Saved().Targets);
            Close(frm);
        }

        [Fact]
        public void ContinueFinishesTheSavedSessionsTargets()
        {
            var first = OpenWith("left");
            first.SaveSession(false);
            Close(first);
            var frm = Open();
            Assert.True(frm.BtnContinue.Visible);
            frm.BtnContinue.PerformClick();
            Assert.False(frm.BtnContinue.Visible);
            Assert.True(Pump(() => !frm.Session.IsProcessing, 60));
            Assert.Empty(Saved().Targets);
            Close(frm);
        }

        [Fact]
        public void FilterRefusesMatchingRequestsAndLoadsTheRest()
        {
            // A 3-pixel width tells a loaded image apart from a refused one, whose natural width
            // is 0.
            foreach (var name in new[] { "kept.png", "refused.png" })
                using (var image = new Bitmap(3, 2)) image.Save(Path.Combine(Pages, name), ImageFormat.Png);
            // The session is written before opening, so the window starts with this filter
            // setting.
            File.WriteAllText(SessionFile, JsonConvert.SerializeObject(new AppSession("DotpropertyComMy", "test", new AppSettings { FilterUrls = "*refused*" })));
            var frm = Open();
            var url = Page("images", "<img id='kept' src='kept.png'><img id='refused' src='refused.png'>");
            // ContinueWith gives Wait a typed task that completes whether navigation succeeds,
            // fails or times out.
            Wait(frm.Browser.NavigateAndWaitAsync(url, 30000).ContinueWith(t => 0));
            // "loading" keeps an unfinished image from passing as refused.
            var width = "e => e.complete ? String(e.naturalWidth) : 'loading'";
            Assert.Equal("3", Wait(Wait(frm.Driver.FindElementSafe("#kept", false)).EvaluateFunctionAsync<string>(width)));
            Assert.Equal("0", Wait(Wait(frm.Driver.FindElementSafe("#refused", false)).EvaluateFunctionAsync<string>(width)));
            Close(frm);
        }
    }
}
