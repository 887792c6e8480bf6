/*
 * Wraps one TCP connection in the socket Begin/End asynchronous pattern. StartConnect begins the
 * connect; Connected stores the socket in _client, posts the first receive and reports through
 * ConnectStatus. Each receive decodes the shared buffer as UTF-8 and hands the text to
 * OnInCommingData asynchronously, and only after that handler finishes does ReceiveNext post the
 * next receive into the same buffer. Once started, a timer sends a single zero byte every minute
 * and reports through ServerStatus when that send fails.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Timers;

namespace TormeVia.SDK
{
    public class MyClient
    {
        //Define size buffer
        private const int Size = 10240;
        //Define Socket
        private Socket _client;

        //Define Timer
        private readonly System.Timers.Timer _timer = new System.Timers.Timer(60000);

        //Define event
        public OnInCommingDataDelegate OnInCommingData;
        /// <summary>
        /// Called with true once the first receive is posted, or false when EndConnect throws a
        /// SocketException.
        /// </summary>
        public MyEventHandler ConnectStatus;
        public event MyEventHandler ServerStatus;

        //Define buffer
        private readonly byte[] _data = new byte[Size];

        //Define Host
        public String IpAddress { get; set; }
        public int Port { get; set; }

        public MyClient()
            : this("127.0.0.1", 1000)
        {

        }

        public MyClient(string pIpAddress, int pPort)
        {
            IpAddress = pIpAddress;
            Port = pPort;
            _timer.Elapsed += _timer_Elapsed;
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stopping first keeps another tick from firing while this send runs; the timer
                // restarts only if the send succeeds.
                _timer.Stop();
                _client.Send(new byte[] { 0 });
                _timer.Start();
            }
            catch (Exception ex)
            {
                // After a failed keep-alive the timer stays off until StartClientTimer is called
                // again.
                _timer.Enabled = false;
                ServerStatus(true);
            }
        }

        //Api Connect
        private void Connected(IAsyncResult iar)
        {
            _client = (Socket)iar.AsyncState;
            try
            {
                _client.EndConnect(iar);
                // Each read takes at most 10240 bytes, so longer data reaches the handler across
                // several calls.
                _client.BeginReceive(_data, 0, Size, SocketFlags.None,
                             new AsyncCallback(ReceiveData), _client);
                ConnectStatus(true);
            }
            catch (SocketException ex)
            {
                ConnectStatus(false);
            }
        }

        private void ReceiveData(IAsyncResult iar)
        {
            //Get Socket from AsyncState
            try
            {
                _client = (Socket)iar.AsyncState;
                int recv = _client.EndReceive(iar);
                string receivedData = Encoding.UTF8.GetString(_data, 0, recv);
                // A read of 0 bytes means the peer closed the connection; the handler then gets an
                // empty string and no callback is chained, so receiving stops.
                OnInCommingData.BeginInvoke(receivedData, recv > 0 ? new AsyncCallback(ReceiveNext) : null, _client);
            }
            catch (Exception ex)
            {
            }
        }

        //Wait for the next data once the incoming data has been handled
        private void ReceiveNext(IAsyncResult iar)
        {
            try
            {
                Socket remote = (Socket)iar.AsyncState;
                remote.BeginReceive(_data, 0, Size, SocketFlags.None,
                                    new AsyncCallback(ReceiveData), remote);
            }
            catch (Exception ex)
            {
            }
        }

        //Api SendData
        private void SendData(IAsyncResult iar)
        {
            try
            {
                //Get Socket from AsyncState
                Socket remote = (Socket)iar.AsyncState;
                remote.EndSend(iar);
            }
            catch (Exception ex)
            {

            }

        }

        public void StartConnect()
        {
            Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // IPAddress.Parse throws on text that is not an IP address, and InterNetwork limits
            // the socket to IPv4; neither case is caught here.
            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Parse(IpAddress), Port);
            //Connect to remote server
            clientSocket.SendTimeout = 30000;
            clientSocket.BeginConnect(remoteEndPoint, new AsyncCallback(Connected), clientSocket);
        }

        public void Disconnect()
        {
            try
            {
                _client.Disconnect(false);
                _client.Close();
                _client.Dispose();
            }
            catch (Exception ex)
            {

            }

        }

        private void SendData(byte[] bytesToSend)
        {

            // Waits on the send's handle for at most SendTimeout, 30000 ms as set in StartConnect,
            // then returns even if the send has not finished.
            _client.BeginSend(bytesToSend, 0, bytesToSend.Length, SocketFlags.None,
                            new AsyncCallback(SendData), _client).AsyncWaitHandle.WaitOne(_client.SendTimeout);
        }

        public void SendData(string dataToSend)
        {
            byte[] data = Encoding.UTF8.GetBytes(dataToSend);
            SendData(data);
        }

        public void SendData(byte byteToSend)
        {
            SendData(new byte[] { byteToSend });
        }

        public void SendData(char charToSend)
        {
            // The cast keeps the low 8 bits, so 'é' (U+00E9) goes out as the single byte 0xE9
            // rather than its two UTF-8 bytes.
            SendData(new byte[] { (byte)charToSend });
        }

        public void StartClientTimer()
        {
            _timer.Enabled = true;
            _timer.Start();
        }
    }
}
