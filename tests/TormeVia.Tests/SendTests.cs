/*
 * Drives the order-sending calls against a stub PACS that each test instance starts and disposal
 * stops, then checks the HL7 messages it received by their ORC-1, ORC-5 and ORC-2 fields. Orders
 * come from CreateRequestTests.Order with only idChiDinh or the patient id changed. Separate tests
 * cover argument and connection failures, rejection by the PACS, and MyClient's chunk delivery and
 * keep-alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Stubs;
using TormeVia.SDK;
using Xunit;
using static TormeVia.Tests.CreateRequestTests;

namespace TormeVia.Tests
{
    public class SendTests : IDisposable
    {
        private const string Host = "127.0.0.1";
        /// <summary>
        /// Built with port 0; every test takes the port to use from pacs.Port.
        /// </summary>
        private readonly PacsServer pacs = new PacsServer(0);

        public SendTests()
        {
            pacs.Start();
        }

        public void Dispose()
        {
            pacs.Stop();
        }

        /// <summary>ORC-1, ORC-5 and ORC-2 of the messages the PACS received, once it has received count of them.</summary>
        private List<string> Received(int count)
        {
            // Polls for up to 50 × 100 ms = 5 s until count messages arrive, then waits another
            // 200 ms so a surplus message shows up in the exact-list asserts instead of being
            // missed.
            for (int wait = 0; wait < 50 && pacs.Received.Count < count; wait++)
                Thread.Sleep(100);
            Thread.Sleep(200);
            // The projection is taken under a lock on the list and copied by ToList, so later
            // arrivals don't change the result.
            lock (pacs.Received)
                return pacs.Received.Select(m => Field(m, "ORC", 1) + " " + Field(m, "ORC", 5) + " " + Field(m, "ORC", 2)).ToList();
        }

        private HL7Client Connected()
        {
            // The connection must succeed here, so later failures in a test come from the send and
            // not from connecting.
            var client = new HL7Client(new HostReceive() { Host = Host, Port = pacs.Port });
            Assert.True(client.Connect(Host, pacs.Port));
            return client;
        }

        private static HL7PACS Order(decimal idChiDinh)
        {
            HL7PACS order = CreateRequestTests.Order();
            // idChiDinh is what the tests expect back in ORC-2, e.g. Order(3) gives "NW SC 3".
            order.idChiDinh = idChiDinh;
            return order;
        }

        private static HL7PACS WithoutPatientId()
        {
            HL7PACS order = Order(8);
            // An empty idBenhNhan is expected to make the send fail with nothing reaching the
            // PACS.
            order.idBenhNhan = "";
            return order;
        }

        [Fact]
        public void SendOrderToSancy_ByHostAndPort_SendsEachOrderOnceThenItsConfirm()
        {
            var sendSANCY = new SendSANCY();

            Output first = sendSANCY.SendOrderToSancy(Order(1), Host, pacs.Port);
            Output second = sendSANCY.SendOrderToSancy(Order(2), Host, pacs.Port, SendSANCY.VersionV2.V231);

            Assert.True(first.Success, first.Error?.ToString());
            Assert.True(second.Success, second.Error?.ToString());
            // Each order is expected as NW with status SC followed by its SC confirm with status
            // CM, both with the same ORC-2; the V231 version leaves these fields unchanged.
            Assert.Equal(new[] { "NW SC 1", "SC CM 1", "NW SC 2", "SC CM 2" }, Received(4));
        }

        [Fact]
        public void SendOrderToSancy_ByHostAndPort_RefusesBadArguments_AndFailsWhenPacsIsDown()
        {
            var sendSANCY = new SendSANCY();
            // Bad arguments are expected to come back as an Error with these exact messages.
            Assert.Equal("host is null", sendSANCY.SendOrderToSancy(Order(1), "", pacs.Port).Error.Message);
            Assert.Equal("port=0", sendSANCY.SendOrderToSancy(Order(1), Host, 0).Error.Message);
            Assert.Equal("hl7PACS is null", sendSANCY.SendOrderToSancy(null, Host, pacs.Port).Error.Message);

            // The port is kept before Stop so the later calls aim at a port nothing listens on.
            int port = pacs.Port;
            pacs.Stop();
            Output down = sendSANCY.SendOrderToSancy(Order(1), Host, port);
            Assert.False(down.Success);
            Assert.NotNull(down.Error);
            Assert.False(SendSANCY.SendCancelOrderToSancy(Order(1), Host, port).Success);
            Assert.False(SendSANCY.SendDiscontinuedOrderToSancy(Order(1), Host, port).Success);
        }

        [Fact]
        public void SendOrderToSancy_OverClient_SendsOrderThenConfirm()
        {
            Output output = SendSANCY.SendOrderToSancy(Order(3), Connected());

            Assert.True(output.Success, output.Error?.ToString());
            Assert.Equal(new[] { "NW SC 3", "SC CM 3" }, Received(2));
        }

        [Fact]
        public void Send_DeliversAMessage_AndNeedsTheAck()
        {
            HL7Client client = Connected();
            string message = "MSH|^~\\&|HIS||PACS||20240105||ADT^A08|42|P|2.4\rPID|||BN001\r";

            Assert.True(SendSANCY.Send(client, message).Success);
            Received(1);
            // The PACS must receive the message unchanged, carriage returns included.
            Assert.Equal(message, pacs.Received.Single());

            // This listener accepts and at once closes the connection without answering, so no
            // acknowledgement can arrive and Send must fail.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            int port = ((IPEndPoint)silent.LocalEndpoint).Port;
            var unanswered = new HL7Client(new HostReceive() { Host = Host, Port = port });
            Assert.True(unanswered.Connect(Host, port));
            silent.AcceptTcpClient().Close();
            silent.Stop();
            Assert.False(SendSANCY.Send(unanswered, message).Success);
        }

        [Fact]
        public void ClientCalls_FailOnNullOrUnconnectedClient()
        {
            var unconnected = new HL7Client(new HostReceive() { Host = Host, Port = pacs.Port });
            // Both a null client and one never connected must fail without sending anything, as
            // the empty list afterwards checks.
            foreach (HL7Client client in new[] { null, unconnected })
            {
                Assert.False(SendSANCY.SendOrderToSancy(Order(4), client).Success);
                Assert.False(SendSANCY.Send(client, "MSH|^~\\&|HIS\r").Success);
                Assert.False(SendSANCY.SendCancelOrderToSancy(Order(4), client).Success);
            }
            Assert.Empty(pacs.Received);
        }

        [Fact]
        public void SendCancelOrderToSancy_SendsCA_ByHostAndPortAndOverClient()
        {
            Assert.True(SendSANCY.SendCancelOrderToSancy(Order(5), Host, pacs.Port).Success);
            Assert.True(SendSANCY.SendCancelOrderToSancy(Order(6), Connected()).Success);
            // The failed order is absent from the expected list, so it must not be sent at all.
            Assert.False(SendSANCY.SendCancelOrderToSancy(WithoutPatientId(), Connected()).Success);
            Assert.Equal(new[] { "CA SC 5", "CA SC 6" }, Received(2));
        }

        [Fact]
        public void SendDiscontinuedOrderToSancy_SendsScWithStatusDC()
        {
            Assert.True(SendSANCY.SendDiscontinuedOrderToSancy(Order(7), Host, pacs.Port).Success);
            Assert.False(SendSANCY.SendDiscontinuedOrderToSancy(WithoutPatientId(), Host, pacs.Port).Success);
            Assert.Equal(new[] { "SC DC 7" }, Received(1));
        }

        [Fact]
        public void OrdersRejectedByThePacs_FailAndAreNotConfirmed()
        {
            // From here the stub answers with AR, so orders are still sent but must fail and get
            // no confirm.
            pacs.AckCode = "AR";

            Assert.False(new SendSANCY().SendOrderToSancy(Order(9), Host, pacs.Port).Success);
            Assert.False(SendSANCY.SendOrderToSancy(Order(10), Connected()).Success);
            Assert.False(SendSANCY.Send(Connected(), "MSH|^~\\&|HIS||PACS||20240105||ADT^A08|42|P|2.4\r").Success);
            // The ADT message has no ORC segment, so its entry is expected as only the two
            // separating spaces.
            Assert.Equal(new[] { "NW SC 9", "NW SC 10", "  " }, Received(3));
        }

        [Fact]
        public void MyClient_HandsOnEveryChunkTheServerSends()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = new List<string>();
            var client = new MyClient(Host, ((IPEndPoint)listener.LocalEndpoint).Port);
            client.ConnectStatus = success => { };
            // The handler may run on another thread, so the list is locked while adding.
            client.OnInCommingData = data => { lock (received) received.Add(data); };
            client.StartConnect();
            using (Socket server = listener.AcceptSocket())
            {
                // Each chunk is awaited before the next is sent so the two aren't read as one;
                // SpinUntil's result is unchecked, and the final Assert catches a timeout.
                server.Send(Encoding.UTF8.GetBytes("first"));
                SpinWait.SpinUntil(() => received.Count == 1, 5000);
                server.Send(Encoding.UTF8.GetBytes("second"));
                SpinWait.SpinUntil(() => received.Count == 2, 5000);
                Assert.Equal(new[] { "first", "second" }, received);
            }
            client.Disconnect();
            listener.Stop();
        }

        [Fact]
        public void StartClientTimer_RaisesServerStatusWhenTheLinkIsGone()
        {
            var connected = new ManualResetEventSlim();
            var serverStatus = new ManualResetEventSlim();
            var client = new MyClient(Host, pacs.Port);
            client.ConnectStatus = success => connected.Set();
            client.ServerStatus += success => serverStatus.Set();
            client.StartConnect();
            Assert.True(connected.Wait(5000));
            client.StartClientTimer();

            // After Stop, 130 s covers two 60 s keep-alive rounds plus 10 s of slack before
            // ServerStatus must have fired.
            pacs.Stop();
            // The keep-alive runs every 60 s, fixed in MyClient.
            Assert.True(serverStatus.Wait(TimeSpan.FromSeconds(130)));
        }
    }
}
