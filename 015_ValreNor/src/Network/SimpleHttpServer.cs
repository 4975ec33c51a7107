/*
 * Serves HTTP GET requests on a background thread. It answers "/" with the Root HTML and every
 * other path through two callbacks set by the caller: one supplies HTML text and the other an
 * image, which is sent as PNG. Start opens an HttpListener on Prefix and runs Listen, which blocks
 * on each incoming request and hands it to the thread pool. ProcessRequest then routes the
 * request, writes one response and closes it in a finally block. Dispose sets IsDisposed, which
 * both the accept loop and queued requests check, and closes the listener to end the loop.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Image = System.Drawing.Image;

namespace ValreNor.Network
{
    public class SimpleHttpServer : IDisposable
    {
        /// <summary>
        /// The * host wildcard makes the listener accept requests for any host name on port 8181.
        /// </summary>
        private const string DefaultPrefix = "http://*:8181/";
        private HttpListener _listener;
        private Thread _thread;

        /// <summary>
        /// Each callback receives the path without its query string and signals "not handled" by
        /// leaving its out value null; text is tried before images.
        /// </summary>
        public DelegateOnTextData OnTextData;
        public DelegateOnImageData OnImageData;

        private bool _isDisposed;

        public SimpleHttpServer()
        {
            // Page served at "/" until the caller assigns Root.
            Root = @"<!DOCTYPE html>
                    <head><meta charset='utf-8'><title>Undefined page</title></head>
                    <body>Server not init!!!</body>";
            Prefix = DefaultPrefix;
        }

        /// <summary>
        /// Prefix must be set before Start; it is read only here, so changing it later takes effect
        /// only with a new listener.
        /// </summary>
        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(Prefix);
            _listener.Start();

            // Marked as background so a running accept loop does not keep the process alive on
            // exit.
            _thread = new Thread(Listen)
            {
                IsBackground = true
            };
            _thread.Start();
        }

        public string Root { get; set; }
        public string Prefix { get; set; }

        private void Listen()
        {
            // GetContext blocks until a request arrives; when Dispose closes the listener it
            // throws, the catch absorbs it, and the loop condition then fails on IsDisposed or
            // IsListening.
            while (!IsDisposed && _listener.IsListening)
            {
                try
                {
                    var context = _listener.GetContext();
                    // Each request runs on the thread pool so a slow callback does not hold up
                    // accepting the next one.
                    ThreadPool.QueueUserWorkItem(ProcessRequest, context);
                }
                catch (Exception)
                {
                }
            }
        }

        private void ProcessRequest(object state)
        {
            var context = state as HttpListenerContext;
            if (context == null || IsDisposed)
                return;

            try
            {
                if (context.Request.HttpMethod == "GET")
                    ProcessGetRequest(context);
                else
                    ServeError(context, HttpStatusCode.MethodNotAllowed);
            }
            catch (Exception)
            {
                // If the failure came after part of the body was written, ServeError's own catch
                // keeps a second failure from escaping.
                ServeError(context, HttpStatusCode.InternalServerError);
            }
            finally
            {
                try
                {
                    // Closing here ends the response whichever branch ran or failed.
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void ProcessGetRequest(HttpListenerContext context)
        {
            // Drops the query string, e.g. "/chart?id=3" becomes "/chart".
            var url = context.Request.RawUrl.Split('?')[0];

            if (url == "/")
            {
                ServeRoot(context);
                return;
            }

            // Fallback order: text callback, then image callback, then 404 when both leave their
            // out value null.
            var isServed = ServeContent(url, context);

            if (!isServed)
                isServed = ServeImage(url, context);

            if (!isServed)
                ServeError(context, HttpStatusCode.NotFound);
        }

        private void ServeRoot(HttpListenerContext context)
        {
            SetStatusCode(context, HttpStatusCode.OK);
            context.Response.ContentType = "text/html";
            context.Response.ContentEncoding = Encoding.UTF8;
            using (var output = new StreamWriter(context.Response.OutputStream, Encoding.UTF8))
                output.Write(Root);
        }

        private bool ServeContent(string prefix, HttpListenerContext context)
        {
            if (OnTextData == null)
                return false;

            string html;
            OnTextData(prefix, out html);
            if (html == null)
                return false;

            SetStatusCode(context, HttpStatusCode.OK);
            context.Response.ContentType = "text/html";
            context.Response.ContentEncoding = Encoding.UTF8;
            // No-cache headers in several forms make clients fetch again each time, since the
            // callbacks can return different content for the same path.
            context.Response.Headers.Set(HttpResponseHeader.Pragma, "no-cache");
            context.Response.Headers.Set(HttpResponseHeader.CacheControl, "no-cache");
            context.Response.Headers.Set("Pragma-directive", "no-cache");
            context.Response.Headers.Set("Cache-directive", "no-cache");
            context.Response.Headers.Set(HttpResponseHeader.Expires, "0");
            using (var output = new StreamWriter(context.Response.OutputStream, Encoding.UTF8))
                output.Write(html);
            return true;
        }

        private bool ServeImage(string prefix, HttpListenerContext context)
        {
            if (OnImageData == null)
                return false;

            Image image;
            OnImageData(prefix, out image);
            if (image == null)
                return false;

            SetStatusCode(context, HttpStatusCode.OK);
            context.Response.ContentType = "image/png";
            context.Response.Headers.Set(HttpResponseHeader.Pragma, "no-cache");
            context.Response.Headers.Set(HttpResponseHeader.CacheControl, "no-cache");
            context.Response.Headers.Set("Pragma-directive", "no-cache");
            context.Response.Headers.Set("Cache-directive", "no-cache");
            context.Response.Headers.Set(HttpResponseHeader.Expires, "0");
            // The PNG is encoded into memory first, which gives Image.Save a seekable stream, and
            // the finished bytes are then copied to the response.
            using (var buffer = new MemoryStream())
            {
                image.Save(buffer, ImageFormat.Png);
                buffer.WriteTo(context.Response.OutputStream);
            }
            return true;
        }

        private static void SetStatusCode(HttpListenerContext context, HttpStatusCode code)
        {
            context.Response.StatusCode = (int)code;
            // The description is the enum name, e.g. HttpStatusCode.NotFound gives status 404 with
            // "NotFound".
            context.Response.StatusDescription = code.ToString();
        }

        private static void ServeError(HttpListenerContext context, HttpStatusCode code)
        {
            try
            {
                SetStatusCode(context, code);
                context.Response.ContentType = "text/html";
                context.Response.ContentEncoding = Encoding.UTF8;
                // The body is a single heading such as "<h1>405 MethodNotAllowed</h1>"; failures
                // here, for example on a response already written to, are swallowed.
                using (var output = new StreamWriter(context.Response.OutputStream, Encoding.UTF8))
                    output.WriteLine("<h1>" + (int)code + " " + code.ToString() + "</h1>");
            }
            catch (Exception)
            {
            }
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        public void Dispose()
        {
            // Repeated calls return here, so the listener is closed and the thread joined at most
            // once.
            if (IsDisposed)
                return;
            IsDisposed = true;
            try
            {
                _listener.Close();
            }
            catch (Exception)
            {
            }
            try
            {
                // Waits up to 3000 ms for the accept loop to exit after the listener is closed.
                _thread.Join(3000);
            }
            catch (Exception)
            {
            }
        }
    }
}
