using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AutoProfiler.Tests
{
    /// <summary>
    /// A one-connection line server on loopback for the mail fetchers: it sends the greeting and
    /// answers each command line with what the test's reply function returns.
    /// </summary>
    public sealed class FakeMailServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Thread _thread;

        public FakeMailServer(string greeting, Func<string, string> reply)
        {
            _listener.Start();
            _thread = new Thread(() =>
            {
                try
                {
                    using (TcpClient client = _listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    using (var reader = new StreamReader(stream, Encoding.ASCII))
                    {
                        void Send(string text) { byte[] b = Encoding.ASCII.GetBytes(text); stream.Write(b, 0, b.Length); }
                        Send(greeting);
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string answer = reply(line);
                            Send(answer);
                            // After IMAP's BYE or POP3's QUIT the server closes the connection.
                            if (answer.StartsWith("* BYE") || line.Trim().ToUpperInvariant() == "QUIT") break;
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            _thread.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Dispose()
        {
            _listener.Stop();
            _thread.Join(2000);
        }
    }
}
