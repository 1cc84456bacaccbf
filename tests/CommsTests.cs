using System.Net;
using System.Net.Sockets;
using System.Text;
using Comms;
using DeviceStandIn;
using Xunit;

namespace Tests
{
    public class CommsTests
    {
        [Fact]
        public async Task MasterReadsTheStatusBitsAndReportsEachFrame()
        {
            using var server = new StandInServer(0, new[] { 5, 20 }, _ => { });
            using var master = await ModbusMaster.OpenTcpAsync("127.0.0.1", server.Port, 3000, 0);
            var traffic = new List<string>();
            master.Traffic += traffic.Add;

            var status = await master.ReadHoldingRegistersAsync(1, 6601, 3);

            // Gateway 0 and node 5 set bits 0 and 5 of register 6601 (0x0021), node 20 sets bit 4
            // of 6602 (0x0010), and 6603 stays 0. On the wire, 6601 goes as address 6600 (0x19C8)
            // under transaction id 1.
            Assert.Equal(new ushort[] { 1 | 1 << 5, 1 << 4, 0 }, status);
            Assert.Equal(2, traffic.Count);
            Assert.EndsWith("TX 00 01 00 00 00 06 01 03 19 C8 00 03", traffic[0]);
            Assert.EndsWith("RX 00 01 00 00 00 09 01 03 06 00 21 00 10 00 00", traffic[1]);
        }

        [Fact]
        public async Task ExceptionAnswerFailsAtOnceAndSaysTheCode()
        {
            using var server = new StandInServer(0, Array.Empty<int>(), _ => { });
            using var master = await ModbusMaster.OpenTcpAsync("127.0.0.1", server.Port, 3000, 3);
            var traffic = new List<string>();
            master.Traffic += traffic.Add;

            var error = await Assert.ThrowsAsync<ModbusException>(() => master.ReadHoldingRegistersAsync(1, 65535, 2));
            Assert.Contains("exception code 2", error.Message);
            Assert.Equal(2, traffic.Count);
        }

        [Fact]
        public async Task ConnectToAPortWithNoDeviceFails()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The port was freed just above, so the connect is refused and surfaces as a
            // SocketException rather than a TimeoutException.
            await Assert.ThrowsAsync<SocketException>(() => ModbusMaster.OpenTcpAsync("127.0.0.1", port, 3000, 0));
        }

        [Fact]
        public async Task SilentSlaveTimesOutAfterTheRetries()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                using var master = await ModbusMaster.OpenTcpAsync("127.0.0.1", port, 500, 1);
                using var silent = await listener.AcceptTcpClientAsync();

                // The accepted client never answers, so a 500 ms timeout with one retry gives two
                // attempts.
                var error = await Assert.ThrowsAsync<TimeoutException>(() => master.WriteMultipleRegistersAsync(1, 1, new ushort[] { 7 }));
                Assert.Contains("after 2 tries", error.Message);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public async Task SendTextReturnsTheAnswerLine()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                using var master = await ModbusMaster.OpenTcpAsync("127.0.0.1", port, 1000, 0);
                using var peer = await listener.AcceptTcpClientAsync();
                var reply = Task.Run(() =>
                {
                    var line = new StreamReader(peer.GetStream(), Encoding.ASCII).ReadLine();
                    peer.GetStream().Write(Encoding.ASCII.GetBytes("OK " + line + "\r\n"));
                });

                // The peer answers on its own task because SendText blocks the test thread.
                // SendText keeps reading until 1000 ms pass quietly, so this returns only after
                // that wait.
                Assert.Equal("OK STATUS\r\n", master.SendText("STATUS"));
                await reply;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
