/*
 * Sends HL7 text to a PACS over one TCP connection, wrapped by MLLPHelper in an MLLP frame, and
 * reads the reply until the end-block byte arrives. Connect must run first, since Send uses the
 * TcpClient it creates and IsConnect reports on that client. Connect and Send catch every
 * exception, log it, keep its message for GetLastError and return false, so callers check the
 * returned bool instead of catching.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace TormeVia.SDK
{
    public class HL7Client
    {
        //Define timeout (ms) to wait for the PACS
        private const int Timeout = 30000;
        //Define size buffer
        private const int Size = 10240;
        //Define Socket
        private TcpClient _client;
        private string _lastError = "";

        public HostReceive HostReceive { get; set; }

        public bool IsConnect
        {
            get { return _client != null && _client.Connected; }
        }

        public HL7Client(HostReceive hostReceive)
        {
            HostReceive = hostReceive;
        }

        public bool Connect(string host, int port)
        {
            try
            {
                _client = new TcpClient();
                _client.ReceiveTimeout = Timeout;
                _client.SendTimeout = Timeout;
                _client.Connect(host, port);
                return true;
            }
            catch (Exception ex)
            {
                _lastError = ex.Message;
                Logging.LogError(ex);
                return false;
            }
        }

        //Send the MLLP-framed message, then wait for the PACS's answer up to the MLLP end block
        public bool Send(string message)
        {
            try
            {
                NetworkStream stream = _client.GetStream();
                byte[] data = Encoding.UTF8.GetBytes(MLLPHelper.CreateMLLPMessage(message));
                stream.Write(data, 0, data.Length);

                byte[] buffer = new byte[Size];
                var answer = new MemoryStream();
                int recv;
                do
                {
                    recv = stream.Read(buffer, 0, Size);
                    answer.Write(buffer, 0, recv);
                }
                while (recv > 0 && Array.IndexOf(buffer, (byte)MLLPHelper.EndBlock, 0, recv) < 0);

                string receivedData = Encoding.UTF8.GetString(answer.ToArray());
                Logging.Trace(string.Format("Message from PACS '{0}': {1}", HostReceive, receivedData));
                // For example, a reply with MSA|AA passes, while one with MSA|AR contains ACK but
                // is refused by IsRefused, and its full text goes to _lastError.
                if (receivedData.ToUpper().Contains("ACK") && !IsRefused(receivedData))
                {
                    return true;
                }
                _lastError = "No ACK accepting the message from PACS '" + HostReceive + "': " + receivedData;
                return false;
            }
            catch (Exception ex)
            {
                _lastError = ex.Message;
                Logging.LogError(ex);
                return false;
            }
        }

        //An ACK whose MSA-1 is AE, AR, CE or CR refuses the message
        internal static bool IsRefused(string answer)
        {
            return Regex.IsMatch(answer, @"MSA\|[AC][ER]");
        }

        public string GetLastError()
        {
            return _lastError;
        }
    }
}
