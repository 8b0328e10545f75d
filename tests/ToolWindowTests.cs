using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obsalin.Tests
{
    public class ToolWindowTests
    {
        // Opens the tool window from FrmMenu, as the program does, and waits for its browser.
        internal static FrmDotpropertyComMy Open()
        {
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var menu = new FrmMenu();
            menu.Show();
            menu.BtnDotpropertyComMy.PerformClick();
            var frm = Application.OpenForms.OfType<FrmDotpropertyComMy>().Last();
            Pump(() => frm.Driver != null, 30);
            return frm;
        }

        // Runs the message loop until the condition holds; false after the timeout.
        internal static bool Pump(Func<bool> done, int seconds)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > until) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        internal static void Close(FrmDotpropertyComMy frm)
        {
            frm.Close();
            frm.FrmMenu.Close();
        }

        [Fact]
        public void OpensFromMenuWithItsBrowserReady()
        {
            var frm = Open();
            try
            {
                Assert.NotNull(frm.Driver);
                Assert.NotNull(frm.Browser.WebView.CoreWebView2);
                Assert.Same(Application.OpenForms.OfType<FrmMenu>().Last(), frm.FrmMenu);
            }
            finally
            {
                Close(frm);
            }
        }
    }
}
