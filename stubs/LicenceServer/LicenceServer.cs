// Stand-in for the licence server that the program asks at /api/verifyActivation (it can't be had):
// it refuses every activation code, answering as the program's parser (Licensing.ParseActivationResponse)
// expects an invalid code to be answered. It listens on the loopback address, on a free port; point the
// program at it with the environment variable LICENCE_SERVER = Address.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace LicenceServerStandIn
{
    public sealed class RefusingLicenceServer : IDisposable
    {
        public const string Refusal = "{\"result\":\"invalidActivationCode\",\"licenceInfo\":null}";

        private readonly HttpListener listener = new HttpListener();

        /// <summary>The server's address, without a trailing slash, e.g. http://127.0.0.1:40123.</summary>
        public string Address { get; }

        public RefusingLicenceServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "http://" + IPAddress.Loopback + ":" + port;
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                byte[] body = Encoding.UTF8.GetBytes(Refusal);
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
