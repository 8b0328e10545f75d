using System;
using System.Windows.Forms;

namespace Obsalin
{
    /// <summary>
    /// The main window: opens the tool window for this account and shows its count of leads.
    /// </summary>
    public class FrmMenu : Form
    {
        internal readonly Button BtnDotpropertyComMy = new Button { Text = "Dotproperty.com.my", Dock = DockStyle.Top, Height = 40 };
        internal readonly Label AccountCount = new Label { Dock = DockStyle.Top };

        public FrmMenu()
        {
            Text = "Obsalin";
            // Each click opens a new tool window whose account is the Windows user name.
            BtnDotpropertyComMy.Click += (s, e) => new FrmDotpropertyComMy(this, Environment.UserName).Show();
            Controls.Add(AccountCount);
            Controls.Add(BtnDotpropertyComMy);
        }

        /// <summary>
        /// For account "a" and count 3, the label shows "a: 3".
        /// </summary>
        public void SetAccountCount(string account, string count) => AccountCount.Text = account + ": " + count;
    }

    internal static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment for its COM-based parts, such as the
        /// clipboard and drag and drop.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FrmMenu());
        }
    }
}
