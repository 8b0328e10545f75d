// Stand-in for Microsoft.Web.WebView2 (WinForms control and Core) and WebView2.DevTools.Dom.
// The Edge WebView2 runtime that those bind is a Windows program this machine lacks, and
// WebView2.DevTools.Dom is not served; only the members the project calls are here. The real
// work (navigation, lookups, scripts, request filtering) is handed to headless Chromium
// (/usr/bin/chromium) through PuppeteerSharp. The control draws nothing.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PuppeteerSharp;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : System.Windows.Forms.Control
    {
        public Core.CoreWebView2 CoreWebView2 { get; private set; }

        public async Task EnsureCoreWebView2Async()
        {
            if (CoreWebView2 != null) return;
            var context = SynchronizationContext.Current;
            var browser = await Puppeteer.LaunchAsync(new LaunchOptions
            {
                ExecutablePath = "/usr/bin/chromium",
                Headless = true,
                Args = new[] { "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync" }
            }).ConfigureAwait(false);
            var page = (await browser.PagesAsync().ConfigureAwait(false)).FirstOrDefault() ?? await browser.NewPageAsync().ConfigureAwait(false);
            var core = new Core.CoreWebView2(browser, page, context);
            await page.SetRequestInterceptionAsync(true).ConfigureAwait(false);
            page.Request += (s, e) => core.OnRequest(e.Request);
            CoreWebView2 = core;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) CoreWebView2?.Browser.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    /// <summary>
    /// Only All exists here, unlike WebView2, which has a value for each kind of resource.
    /// </summary>
    public enum CoreWebView2WebResourceContext { All }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; }
    }

    public class CoreWebView2WebResourceRequest
    {
        public string Uri { get; internal set; }
    }

    public class CoreWebView2WebResourceResponse
    {
        public int StatusCode { get; internal set; }
        public Stream Content { get; internal set; }
    }

    public class CoreWebView2WebResourceRequestedEventArgs : EventArgs
    {
        public CoreWebView2WebResourceRequest Request { get; internal set; }
        public CoreWebView2WebResourceResponse Response { get; set; }
    }

    public class CoreWebView2Environment
    {
        /// <summary>
        /// reasonPhrase and headers are dropped here, whereas WebView2 sends them with the
        /// response.
        /// </summary>
        public CoreWebView2WebResourceResponse CreateWebResourceResponse(Stream content, int statusCode, string reasonPhrase, string headers)
            => new CoreWebView2WebResourceResponse { StatusCode = statusCode, Content = content };
    }

    public class CoreWebView2
    {
        private readonly SynchronizationContext context;
        private readonly System.Collections.Concurrent.ConcurrentBag<Regex> filters = new System.Collections.Concurrent.ConcurrentBag<Regex>();

        internal CoreWebView2(IBrowser browser, IPage page, SynchronizationContext context)
        {
            Browser = browser;
            Page = page;
            this.context = context;
        }

        internal IBrowser Browser { get; }
        internal IPage Page { get; }
        public CoreWebView2Environment Environment { get; } = new CoreWebView2Environment();

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2WebResourceRequestedEventArgs> WebResourceRequested;

        public async void Navigate(string uri)
        {
            var args = new CoreWebView2NavigationCompletedEventArgs();
            try
            {
                var response = await Page.GoToAsync(uri).ConfigureAwait(false);
                args.IsSuccess = response == null || response.Ok;
            }
            catch (Exception)
            {
                args.IsSuccess = false;
            }
            // Raised on the thread that made the control, as WebView2 does.
            if (context == null) NavigationCompleted?.Invoke(this, args);
            else context.Post(_ => NavigationCompleted?.Invoke(this, args), null);
        }

        // The uri may hold * for any run of characters, as in WebView2.
        public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext resourceContext)
            => filters.Add(new Regex("^" + Regex.Escape(uri).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase));

        /// <summary>
        /// The filter's resource context is not kept, so every matching request is filtered
        /// whatever its kind, unlike WebView2.
        /// </summary>
        internal void OnRequest(IRequest request)
        {
            CoreWebView2WebResourceResponse response = null;
            if (filters.Any(f => f.IsMatch(request.Url)))
            {
                var args = new CoreWebView2WebResourceRequestedEventArgs { Request = new CoreWebView2WebResourceRequest { Uri = request.Url } };
                WebResourceRequested?.Invoke(this, args); // on Chromium's thread, so no request waits on the window
                response = args.Response;
            }
            if (response == null)
            {
                _ = request.ContinueAsync();
                return;
            }
            var body = new MemoryStream();
            response.Content?.CopyTo(body);
            _ = request.RespondAsync(new ResponseData { Status = (System.Net.HttpStatusCode)response.StatusCode, BodyData = body.ToArray() });
        }
    }
}

namespace WebView2.DevTools.Dom
{
    public class WaitForSelectorOptions
    {
        public bool Visible { get; set; }
    }

    public class HtmlElement
    {
        internal HtmlElement(IElementHandle handle) => Handle = handle;

        internal IElementHandle Handle { get; }

        internal static HtmlElement Of(IElementHandle handle) => handle == null ? null : new HtmlElement(handle);

        public Task ScrollIntoViewIfNeededAsync() => Handle.ScrollIntoViewAsync();

        // The element itself is the script's first argument, then the given ones.
        public Task<T> EvaluateFunctionAsync<T>(string script, params object[] args)
            => Handle.EvaluateFunctionAsync<T>(script, args.Select(a => a is HtmlElement e ? e.Handle : a).ToArray());
    }

    public class WebView2DevToolsContext
    {
        private readonly IPage page;

        internal WebView2DevToolsContext(IPage page) => this.page = page;

        public async Task<HtmlElement> QuerySelectorAsync(string selector)
            => HtmlElement.Of(await page.QuerySelectorAsync(selector).ConfigureAwait(false));

        public async Task<HtmlElement[]> XPathAsync(string expression)
            => (await page.QuerySelectorAllAsync("xpath/" + expression).ConfigureAwait(false)).Select(HtmlElement.Of).ToArray();

        public async Task<HtmlElement> WaitForXPathAsync(string xpath, WaitForSelectorOptions options)
            => HtmlElement.Of(await page.WaitForSelectorAsync("xpath/" + xpath, new PuppeteerSharp.WaitForSelectorOptions { Visible = options.Visible }).ConfigureAwait(false));
    }

    public static class CoreWebView2Extensions
    {
        public static Task<WebView2DevToolsContext> CreateDevToolsContextAsync(this Microsoft.Web.WebView2.Core.CoreWebView2 coreWebView2)
            => Task.FromResult(new WebView2DevToolsContext(coreWebView2.Page));
    }
}
