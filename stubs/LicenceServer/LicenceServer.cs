// Stand-in for the lock-data web service (SOAP operation GetLockData with LastId, NumSerie, Modelo,
// Status) that the app's lock sync calls. It holds no licences: every call is refused with a SOAP
// fault (HTTP 500). Listens on 127.0.0.1 only and answers only 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace LicenceServer
{
    public class LockDataServer
    {
        public const int DEFAULT_PORT = 8731;

        readonly HttpListener listener = new HttpListener();
        Thread thread;
        int requests;

        public LockDataServer(int _port = DEFAULT_PORT)
        {
            Port = _port;
            listener.Prefixes.Add(Url);
        }

        public int Port { get; }

        /// <summary>The service address to give the app (LANDABEX_LICENCE_URL); any path is answered.</summary>
        public string Url { get { return string.Format("http://127.0.0.1:{0}/", Port); } }

        /// <summary>Calls answered so far.</summary>
        public int Requests { get { return Volatile.Read(ref requests); } }

        public Action<string> Log { get; set; }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            try { listener.Stop(); listener.Close(); } catch { }
            thread?.Join(2000);
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch { break; }
                try { Answer(ctx); } catch { }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            if (!IPAddress.IsLoopback(ctx.Request.RemoteEndPoint.Address))
            {
                ctx.Response.Abort();
                return;
            }
            string body;
            using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
            Interlocked.Increment(ref requests);

            // The operation comes from the SOAPAction header (SOAP 1.1) or the first element of the body.
            Match bodyOp = Regex.Match(body, @"<(?:\w+:)?Body[^>]*>\s*<(?:\w+:)?(\w+)");
            string action = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
            string operation = bodyOp.Success ? bodyOp.Groups[1].Value
                : action.Length > 0 ? action.Substring(action.LastIndexOf('/') + 1) : "request";
            Match sn = Regex.Match(body, @"<(?:\w+:)?NumSerie[^>]*>([^<]*)<");
            string reason = SecurityElement.Escape(string.Format("{0} refused: no lock data is held for serial '{1}'",
                operation, sn.Success ? sn.Groups[1].Value : ""));

            bool soap12 = (ctx.Request.ContentType ?? "").Contains("application/soap+xml");
            string fault = soap12
                ? "<?xml version=\"1.0\" encoding=\"utf-8\"?><env:Envelope xmlns:env=\"http://www.w3.org/2003/05/soap-envelope\"><env:Body><env:Fault>" +
                  "<env:Code><env:Value>env:Sender</env:Value></env:Code><env:Reason><env:Text xml:lang=\"en\">" + reason +
                  "</env:Text></env:Reason></env:Fault></env:Body></env:Envelope>"
                : "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>" +
                  "<faultcode>soap:Client</faultcode><faultstring>" + reason + "</faultstring></soap:Fault></soap:Body></soap:Envelope>";
            byte[] bytes = Encoding.UTF8.GetBytes(fault);
            ctx.Response.StatusCode = 500;
            ctx.Response.ContentType = (soap12 ? "application/soap+xml" : "text/xml") + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.OutputStream.Close();
            Log?.Invoke(string.Format("{0} {1} -> 500 {2}", ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, reason));
        }
    }
}
