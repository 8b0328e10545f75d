using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    /// <summary>
    /// The tool window's embedded browser.
    /// </summary>
    public class Browser
    {
        public Browser(Microsoft.Web.WebView2.WinForms.WebView2 webView) => WebView = webView;

        public Microsoft.Web.WebView2.WinForms.WebView2 WebView { get; }

        /// <summary>
        /// Navigates and waits for the navigation to complete, or for the timeout.
        /// </summary>
        public async Task NavigateAndWaitAsync(string url, int timeoutMs)
        {
            var completed = new TaskCompletionSource<bool>();
            EventHandler<CoreWebView2NavigationCompletedEventArgs> handler = (s, e) => completed.TrySetResult(e.IsSuccess);
            WebView.CoreWebView2.NavigationCompleted += handler;
            try
            {
                WebView.CoreWebView2.Navigate(url);
                await Task.WhenAny(completed.Task, Task.Delay(timeoutMs));
            }
            finally
            {
                WebView.CoreWebView2.NavigationCompleted -= handler;
            }
        }

        /// <summary>
        /// Refuses every request whose URL matches one of the patterns (* for any run of characters).
        /// </summary>
        public void InitFilterUrl(string[] patterns, CoreWebView2WebResourceContext context)
        {
            foreach (var pattern in patterns) WebView.CoreWebView2.AddWebResourceRequestedFilter(pattern, context);
            WebView.CoreWebView2.WebResourceRequested += (s, e) =>
                e.Response = WebView.CoreWebView2.Environment.CreateWebResourceResponse(null, 403, "Blocked", "");
        }
    }

    public static class DevToolsContextExtensions
    {
        /// <summary>
        /// The first element that the selector (an XPath where isXPath is set) matches, or null; a
        /// selector that the page cannot use gives null too.
        /// </summary>
        public static async Task<HtmlElement> FindElementSafe(this WebView2DevToolsContext context, string selector, bool isXPath)
        {
            try
            {
                return isXPath ? (await context.XPathAsync(selector)).FirstOrDefault() : await context.QuerySelectorAsync(selector);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
