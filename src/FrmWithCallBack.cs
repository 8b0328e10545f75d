using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using Sunny.UI;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public class ScrapeResult
    {
        public List<Lead> Datas { get; set; } = new List<Lead>();

        public void AddData(Lead lead) => Datas.Add(lead);
    }

    /// <summary>
    /// Base of the tool windows: the session, its results and log, the embedded browser, and the
    /// window that opened the tool.
    /// </summary>
    public class FrmWithCallBack : UIForm
    {
        protected TextBox LogBox;

        public FrmWithCallBack(Form frmMenu, string account, string toolName)
        {
            FrmMenu = frmMenu;
            Account = account;
            ToolName = toolName;
            Session = File.Exists(SessionFile)
                ? JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionFile))
                : new AppSession(toolName, account, new AppSettings());
            Result.Datas = Session.Results;
            Logs = Session.Logs;
        }

        public Form FrmMenu { get; }
        public string Account { get; }
        public string ToolName { get; }
        public AppSession Session { get; protected set; }
        public ScrapeResult Result { get; } = new ScrapeResult();
        public List<Log> Logs { get; protected set; }
        public Browser Browser { get; protected set; }
        public WebView2DevToolsContext Driver { get; protected set; }

        /// <summary>
        /// The session file, beside the program.
        /// </summary>
        public string SessionFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ToolName + ".json");

        /// <summary>
        /// Adds the entry to the log and, where show is set, to the log box; from any thread.
        /// </summary>
        public void AddLog(string message, string type, bool show)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AddLog(message, type, show)));
                return;
            }
            var log = new Log { Time = DateTime.Now, Type = type, Message = message };
            Logs.Add(log);
            if (show) LogBox.AppendText($"{log.Time:HH:mm:ss} [{log.Type}] {log.Message}{Environment.NewLine}");
        }

        /// <summary>
        /// Writes the session, with the results and the log, to the session file. Every caller
        /// passes false, the plain save, which is the only one written.
        /// </summary>
        public void SaveSession(bool notify)
        {
            Session.SetData(Result.Datas, Logs);
            File.WriteAllText(SessionFile, JsonConvert.SerializeObject(Session, Formatting.Indented));
        }
    }
}
