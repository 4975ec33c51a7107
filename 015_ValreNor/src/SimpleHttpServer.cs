/*
 * Serves HTTP GET requests through HttpListener: Start opens the listener on Prefix, and a
 * background thread accepts connections and hands each one to the thread pool. A request for "/"
 * gets the Root HTML. Any other path goes first to OnTextData and then to OnImageData, with a 404
 * if both yield null. Successful responses carry no-cache headers, errors are sent as a small HTML
 * page, and Dispose closes the listener and waits briefly for the accept thread.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Drawing.Imaging;
using System.Drawing;

namespace ValreNor
{
    public class SimpleHttpServer : IDisposable
    {
        /// <summary>
        /// Used unless Prefix is changed before Start; the asterisk matches any host name on port
        /// 8181.
        /// </summary>
        private const string DefaultPrefix = "http://*:8181/";

        private HttpListener _listener;
        private Thread _thread;

        /// <summary>
        /// Each handler receives the request path and returns its result through an out parameter;
        /// a null result means the path is not handled.
        /// </summary>
        public DelegateOnTextData OnTextData;
        public DelegateOnImageData OnImageData;

        public SimpleHttpServer ()
        {
            Root = @"<!DOCTYPE html>
                    <head><meta charset='utf-8'><title>Undefined page</title></head>
                    <body>Server not init!!!</body>";
            Prefix = DefaultPrefix;
        }

        /// <summary>
        /// Prefix is read only here, so changing it later has no effect on a running server.
        /// </summary>
        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(Prefix);
            _listener.Start();

            // As a background thread it does not keep the process alive.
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
            // GetContext blocks until a request arrives. Once Dispose closes the listener it
            // throws, the exception is logged, and the loop condition then ends the thread.
            while (!IsDisposed && _listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = _listener.GetContext();
                    ThreadPool.QueueUserWorkItem(ProcessRequest, context);
                }
                catch (Exception exception)
                {
                    MessageLib.OutputException(exception);
                }
            }
        }
        private void ProcessRequest(object state)
        {
            // Requests still queued after Dispose skip processing.
            if (!(state is HttpListenerContext context) || IsDisposed) return;

            try
            {
                switch (context.Request.HttpMethod)
                {
                    case "GET":
                        ProcessGetRequest(context);
                        break;

                        default:
                        ServeError(context, HttpStatusCode.MethodNotAllowed);
                        break;
                }
            }
            catch (Exception exception)
            {
                // ServeError catches its own failures, as output may already be partly written
                // when the handler threw.
                MessageLib.OutputException(exception);
                ServeError(context, HttpStatusCode.InternalServerError);
            }
            finally
            {
                try
                {
                    // Closing the response sends it to the client, on every path, errors included.
                    context.Response.Close();
                }
                catch (Exception exception)
                {
                    MessageLib.OutputException(exception);
                }
            }
        }

        private void ProcessGetRequest(HttpListenerContext context)
        {
            // The query string is dropped, so "/a?x=1" is looked up as "/a".
            string path = context.Request.RawUrl.Split('?')[0];

            if (path == "/")
            {
                ServeRoot(context);
                return;
            }

            // Text takes precedence: the image handler is asked only when the text handler yields
            // nothing.
            bool served = ServeContent(path, context);
            if (!served) served = ServeImage(path, context);


            if (!served)
                ServeError(context, HttpStatusCode.NotFound);
        }

        private void ServeRoot(HttpListenerContext context)
        {
            SetStatusCode(context, HttpStatusCode.OK);
            context.Response.ContentType = "text/html";
            context.Response.ContentEncoding = Encoding.UTF8;

            // Disposing the writer flushes the text and closes the response output stream.
            using (StreamWriter writer = new StreamWriter(context.Response.OutputStream, Encoding.UTF8))
                writer.Write(Root);
        }

        private bool ServeContent(string prefix, HttpListenerContext context)
        {
            if (OnTextData == null) return false;

            OnTextData(prefix, out string text);
            if (text == null) return false;

            SetStatusCode(context, HttpStatusCode.OK);
            context.Response.ContentType = "text/html";
            context.Response.ContentEncoding = Encoding.UTF8;

            // These headers ask browsers and proxies not to cache, so each request reaches the
            // handler again.
            context.Response.Headers.Set(HttpResponseHeader.Pragma, "no-cache");
            context.Response.Headers.Set(HttpResponseHeader.CacheControl, "no-cache");
            context.Response.Headers.Set("Pragma-directive", "no-cache");
            context.Response.Headers.Set("Cache-directive", "no-cache");
            context.Response.Headers.Set(HttpResponseHeader.Expires, "0");

            using (StreamWriter writer = new StreamWriter(context.Response.OutputStream, Encoding.UTF8))
                writer.Write(text);
            return true;
        }

        private bool ServeImage(string prefix, HttpListenerContext context)
        {
            if (OnImageData == null) return false;

            OnImageData(prefix, out Image image);
            if (image == null) return false;

            SetStatusCode(context, HttpStatusCode.OK);
            context.Response.ContentType = "image/png";

            context.Response.Headers.Set(HttpResponseHeader.Pragma, "no-cache");
            context.Response.Headers.Set(HttpResponseHeader.CacheControl, "no-cache");
            context.Response.Headers.Set("Pragma-directive", "no-cache");
            context.Response.Headers.Set("Cache-directive", "no-cache");
            context.Response.Headers.Set(HttpResponseHeader.Expires, "0");

            // The PNG is encoded into a seekable MemoryStream and then copied, rather than saved
            // straight to the response stream, which cannot seek.
            using (MemoryStream buffer = new MemoryStream())
            {
                image.Save(buffer, ImageFormat.Png);
                buffer.WriteTo(context.Response.OutputStream);
            }
            return true;
        }


        private static void SetStatusCode(HttpListenerContext context, HttpStatusCode code)
        {
            context.Response.StatusCode = (int)code;
            // The description is the enum name: NotFound gives 404 with "NotFound", not "Not
            // Found".
            context.Response.StatusDescription = code.ToString();
        }

        private static void ServeError(HttpListenerContext context, HttpStatusCode code)
        {
            try
            {
                SetStatusCode(context, code);

                context.Response.ContentType = "text/html";
                context.Response.ContentEncoding = Encoding.UTF8;

                // For 405, the body is "<h1>405 MethodNotAllowed</h1>".
                using (StreamWriter writer = new StreamWriter(context.Response.OutputStream, Encoding.UTF8))
                    writer.WriteLine("<h1>" + (int)code + " " + code + "</h1>");
            }
            catch (Exception exception)
            {
                MessageLib.OutputException(exception);
            }
        }



        #region IDisposable Support
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            // Setting the flag first stops the accept loop and queued requests; a second call
            // returns at once.
            if (IsDisposed) return;
            IsDisposed = true;

            try
            {
                _listener.Close();
            }
            catch (Exception exception)
            {
                MessageLib.OutputException(exception);
            }

            try
            {
                // Waits at most three seconds for the accept thread. If Start was never called,
                // the null fields throw inside these try blocks, and the exceptions are only
                // logged.
                _thread.Join(3000);
            }
            catch (Exception exception)
            {
                MessageLib.OutputException(exception);
            }
        }
        #endregion
    }
}
