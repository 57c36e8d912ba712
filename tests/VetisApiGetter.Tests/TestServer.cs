/*
 * Starts an HTTP listener on a loopback port found free, then serves requests on a background
 * task: each request overwrites the stored SOAPAction header and body and gets the fixed status
 * and UTF-8 body. Dispose closes the listener, which ends that loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace VetisApiGetter.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that answers every request with the given status and body and
    /// keeps the last request's SOAPAction header and body.
    /// </summary>
    sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string Url { get; }
        public string SoapAction { get; private set; }
        public string Body { get; private set; }

        public TestServer(int status, string answer)
        {
            // HttpListener prefixes must end with a slash.
            Url = $"http://127.0.0.1:{FreePort()}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    // GetContext blocks until a request arrives; after Dispose closes the listener
                    // it throws, and returning here ends the background task.
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    SoapAction = context.Request.Headers["SOAPAction"];
                    using (var reader = new StreamReader(context.Request.InputStream)) Body = reader.ReadToEnd();
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    // Closing the response sends it, so the client stops waiting.
                    context.Response.Close();
                }
            });
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick an unused port, read back from LocalEndpoint after Start.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
