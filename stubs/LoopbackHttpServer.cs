// Stand-in plumbing: a small HTTP server on a loopback port, shared by the stand-ins of the
// servers that the program talks to. Not part of the program itself.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace ThirdRailsStubs
{
    /// <summary>
    /// Serves each request on a loopback port through Handle, with the request body read as text.
    /// </summary>
    public abstract class LoopbackHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        protected LoopbackHttpServer(int port)
        {
            BaseAddress = "http://localhost:" + port + "/";
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            Task.Run(ListenAsync);
        }

        public string BaseAddress { get; }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }

                Handle(context, body);
            }
        }

        /// <summary>
        /// Answers the request, or leaves it unanswered.
        /// </summary>
        protected abstract void Handle(HttpListenerContext context, string body);

        protected static void Answer(HttpListenerContext context, int statusCode, string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
