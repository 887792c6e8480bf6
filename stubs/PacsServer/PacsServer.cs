// Stand-in for the SANCY PACS/RIS server, a host these machines lack. It listens on 127.0.0.1, reads
// MLLP frames (0x0B ... 0x1C 0x0D) on each connection, prints each HL7 message it receives and answers it
// with an MLLP-framed ACK built from that message: MSH-9 ACK^<its trigger event>, MSH-12 its version,
// MSA|AA|<its MSH-10> (AckCode sets another MSA-1). Run: mono PacsServer.exe [port] (default 2575).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class PacsServer
    {
        private readonly TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        /// <summary>Every message received, in order, without its MLLP frame.</summary>
        public List<string> Received { get; } = new List<string>();

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>MSA-1 of each answer: AA accepts the message; AE or AR answer as a PACS that refuses it.</summary>
        public string AckCode { get; set; } = "AA";

        public PacsServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static void Main(string[] args)
        {
            var server = new PacsServer(args.Length > 0 ? int.Parse(args[0]) : 2575);
            server.Start();
            Console.WriteLine("PACS stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Stops listening and drops every open connection at once, as a PACS that goes down.</summary>
        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
                _clients.ForEach(c => { c.Client.LingerState = new LingerOption(true, 0); c.Close(); });
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    lock (_clients)
                        _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                var frame = new List<byte>();
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    if (b == 0x0B)
                        frame.Clear();
                    else if (b != 0x1C)
                        frame.Add((byte)b);
                    else
                    {
                        string message = Encoding.UTF8.GetString(frame.ToArray());
                        lock (Received)
                            Received.Add(message);
                        Console.WriteLine(message.Replace("\r", Environment.NewLine));
                        byte[] ack = Encoding.UTF8.GetBytes("\u000B" + Ack(message) + "\u001C\r");
                        stream.Write(ack, 0, ack.Length);
                    }
                }
            }
            catch (Exception)
            {
                // connection dropped
            }
            lock (_clients)
                _clients.Remove(client);
            client.Close();
        }

        private string Ack(string message)
        {
            string[] msh = (message.Split('\r', '\n').FirstOrDefault(s => s.StartsWith("MSH|")) ?? "MSH|").Split('|');
            Func<int, string> field = n => n - 1 < msh.Length ? msh[n - 1] : "";
            string[] type = field(9).Split('^');
            return "MSH|^~\\&|" + field(5) + "|" + field(6) + "|" + field(3) + "|" + field(4) + "|" + DateTime.Now.ToString("yyyyMMddHHmmss")
                + "||ACK^" + (type.Length > 1 ? type[1] : "") + "|" + field(10) + "|P|" + field(12) + "\rMSA|" + AckCode + "|" + field(10) + "\r";
        }
    }
}
