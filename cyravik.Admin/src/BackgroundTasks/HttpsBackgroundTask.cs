using log4net;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace cyravik.Admin.BackgroundTasks
{
    /// <summary>
    /// The HTTPS front-end of the admin service: accepts TLS connections on HttpsPort with the
    /// certificate (CrtFile) and private key (KeyFile, PEM) from the "cert" folder beside the program
    /// and passes them on to the HTTP listener on HttpPort. Online tells whether it listens.
    /// </summary>
    public class HttpsBackgroundTask : IServerBackgroundTask
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin");
        private TcpListener _listener;

        /// <summary>
        /// Both flags are static and shared by every instance.
        /// </summary>
        public static bool Online { get; private set; }
        public static bool TerminateRequested { get; private set; }

        public int HttpPort { get; set; }
        public int HttpInfoPort { get; set; }
        public int HttpsPort { get; set; }
        public string HttpsCertFile { get; set; }
        public string HttpsKeyFile { get; set; }
        public bool SupportDeprecatedTLS { get; set; }

        public bool RunInSeparateThread
        {
            get { return true; }
        }

        public string BackgroundTaskName
        {
            get { return "HttpsBackgroundTask"; }
        }

        public void Initialize()
        {
            // Cleared here so a task initialized after an earlier Cleanup can listen again.
            TerminateRequested = false;
        }

        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.None;
        }

        public void RunTaskInNewThread()
        {
            X509Certificate2 certificate;
            try
            {
                var certDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "cert");
                // Missing file names fall back to default.crt and default.key. Any load failure
                // returns here and leaves HTTPS off.
                certificate = LoadCertificate(Path.Combine(certDir, HttpsCertFile ?? "default.crt"), Path.Combine(certDir, HttpsKeyFile ?? "default.key"));
            }
            catch (Exception ex)
            {
                _log.Error("HTTPS is not available: could not load certificate and key. Details:", ex);
                return;
            }

            var protocols = SslProtocols.Tls12;
            if (SupportDeprecatedTLS)
                protocols |= SslProtocols.Tls | SslProtocols.Tls11;

            try
            {
                _listener = new TcpListener(IPAddress.Any, HttpsPort);
                _listener.Start();
                Online = true;
                _log.InfoFormat("HTTPS listening on port {0}, forwarding to port {1}", HttpsPort, HttpPort);
                // TerminateRequested is checked only after an accept returns. Cleanup stops the
                // listener, so the blocked accept throws and the loop ends.
                while (!TerminateRequested)
                {
                    var client = _listener.AcceptTcpClient();
                    // Each connection runs on its own task, and the loop goes straight back to
                    // accepting.
                    Task.Factory.StartNew(() => Forward(client, certificate, protocols));
                }
            }
            catch (Exception ex)
            {
                // The exception that Cleanup causes is not logged.
                if (!TerminateRequested)
                    _log.Error("HTTPS listener stopped. Details:", ex);
            }
            finally
            {
                Online = false;
            }
        }

        private void Forward(TcpClient client, X509Certificate2 certificate, SslProtocols protocols)
        {
            try
            {
                using (client)
                using (var ssl = new SslStream(client.GetStream(), false))
                using (var backend = new TcpClient("localhost", HttpPort))
                using (var backendStream = backend.GetStream())
                {
                    // No client certificate is required and no revocation check is made.
                    ssl.AuthenticateAsServer(certificate, false, protocols, false);
                    var up = ssl.CopyToAsync(backendStream);
                    var down = backendStream.CopyToAsync(ssl);
                    // When either direction ends, disposal closes both connections, which ends the
                    // other copy.
                    Task.WaitAny(up, down);
                }
            }
            catch (Exception ex)
            {
                // Per-connection failures are logged at Debug only.
                _log.Debug("HTTPS connection closed with error.", ex);
            }
        }

        public void Cleanup()
        {
            TerminateRequested = true;
            _listener?.Stop();
            Online = false;
        }

        #region PEM certificate and key

        private static X509Certificate2 LoadCertificate(string crtFile, string keyFile)
        {
            var certificate = new X509Certificate2(File.ReadAllBytes(crtFile));
            // A .crt that already carries its key needs no key file.
            if (certificate.HasPrivateKey)
                return certificate;

            var pem = File.ReadAllText(keyFile);
            // Header and footer lines and line breaks are removed before Base64 decoding.
            var der = Convert.FromBase64String(string.Concat(pem.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("-----"))));
            var reader = new DerReader(der);
            // Every key starts with a SEQUENCE and a version INTEGER. PKCS#1 then lists the RSA
            // numbers, and PKCS#8 wraps them.
            reader.ReadSequence();
            reader.ReadInteger();
            // Only this header is read as PKCS#8; any other key is parsed as PKCS#1.
            if (pem.Contains("BEGIN PRIVATE KEY"))
            {
                // PKCS#8: version, algorithm, OCTET STRING holding the PKCS#1 key
                reader.Skip();
                reader = new DerReader(reader.ReadOctetString());
                reader.ReadSequence();
                reader.ReadInteger();
            }
            // PKCS#1 order: modulus, public exponent, private exponent, the two primes, the two
            // CRT exponents, then the coefficient.
            var rsaParameters = new RSAParameters
            {
                Modulus = reader.ReadInteger(),
                Exponent = reader.ReadInteger(),
                D = reader.ReadInteger(),
                P = reader.ReadInteger(),
                Q = reader.ReadInteger(),
                DP = reader.ReadInteger(),
                DQ = reader.ReadInteger(),
                InverseQ = reader.ReadInteger()
            };
            // ImportParameters wants D as long as the modulus and the other private values half as
            // long, but ReadInteger drops leading zeros. Example: for a 2048-bit key the modulus
            // is 256 bytes and the halves are 128; a D that decodes to 255 bytes is padded to 256.
            int size = rsaParameters.Modulus.Length;
            rsaParameters.D = Pad(rsaParameters.D, size);
            rsaParameters.P = Pad(rsaParameters.P, (size + 1) / 2);
            rsaParameters.Q = Pad(rsaParameters.Q, (size + 1) / 2);
            rsaParameters.DP = Pad(rsaParameters.DP, (size + 1) / 2);
            rsaParameters.DQ = Pad(rsaParameters.DQ, (size + 1) / 2);
            rsaParameters.InverseQ = Pad(rsaParameters.InverseQ, (size + 1) / 2);
            var rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(rsaParameters);
            certificate.PrivateKey = rsa;
            return certificate;
        }

        private static byte[] Pad(byte[] value, int length)
        {
            if (value.Length >= length) return value;
            var result = new byte[length];
            // Zeros go in front, which keeps the big-endian value.
            Buffer.BlockCopy(value, 0, result, length - value.Length, value.Length);
            return result;
        }

        private class DerReader
        {
            private readonly byte[] _data;
            private int _pos;

            public DerReader(byte[] data)
            {
                _data = data;
            }

            private int ReadLength()
            {
                // Below 0x80 the byte is the length; otherwise its low 7 bits count the length
                // bytes that follow. Example: 82 01 0A gives 266.
                int length = _data[_pos++];
                if ((length & 0x80) != 0)
                {
                    int count = length & 0x7f;
                    length = 0;
                    for (int i = 0; i < count; i++)
                        length = (length << 8) | _data[_pos++];
                }
                return length;
            }

            public void ReadSequence()
            {
                // Steps over the tag and length only, so the next read is the first element
                // inside.
                _pos++;
                ReadLength();
            }

            public void Skip()
            {
                _pos++;
                // Steps past the whole element, contents included.
                _pos += ReadLength();
            }

            public byte[] ReadOctetString()
            {
                _pos++;
                int length = ReadLength();
                var result = new byte[length];
                Buffer.BlockCopy(_data, _pos, result, 0, length);
                _pos += length;
                return result;
            }

            public byte[] ReadInteger()
            {
                _pos++;
                int length = ReadLength();
                int start = _pos;
                // The position moves past the full value before the trimming below.
                _pos += length;
                // Leading zero bytes, such as the sign byte DER puts before a high first byte, are
                // dropped. At least one byte is kept, so zero stays {0}.
                while (length > 1 && _data[start] == 0)
                {
                    start++;
                    length--;
                }
                var result = new byte[length];
                Buffer.BlockCopy(_data, start, result, 0, length);
                return result;
            }
        }

        #endregion
    }
}
