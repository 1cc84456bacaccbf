/*
 * Integration checks run RadioTransfers through a Modbus TCP master on loopback against a
 * StandInServer set up with radios 5 and 20 that logs each message it handles. InitializeAsync
 * gives every test a fresh server, master and transfers object, and DisposeAsync closes both ends.
 * Log lines are counted and matched to prove which control messages went out. The cases cover a
 * full write and read-back of a node, sending only flagged values, a gateway round trip,
 * cancellation mid-transfer, and an answer that never matches.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Comms;
using DeviceStandIn;
using DX80;
using DX80.ProtocolMessageBuilders;
using Xunit;

namespace Tests
{
    /// <summary>The library's transfers through the Comms master against the device stand-in on loopback.</summary>
    public sealed class TransferTests : IAsyncLifetime
    {
        /// <summary>
        /// Every server log line lands here, and ControlMessages counts the ones that begin with
        /// "control".
        /// </summary>
        private readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();
        private StandInServer _server;
        private ModbusMaster _master;
        private RadioTransfers _transfers;
        /// <summary>
        /// Each log line is also passed to this hook, so a test can act the moment a message
        /// arrives.
        /// </summary>
        private Action<string> _onLog;

        public async Task InitializeAsync()
        {
            _server = new StandInServer(0, new[] { 5, 20 }, line => { _log.Enqueue(line); _onLog?.Invoke(line); });
            _master = await ModbusMaster.OpenTcpAsync("127.0.0.1", _server.Port, 3000, 2);
            _transfers = Transfers(values => values);
        }

        public Task DisposeAsync()
        {
            _master.Dispose();
            _server.Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds transfers on the master for unit 1 and passes every write through request, so a
        /// test can alter a message before it is sent; the default passes values unchanged.
        /// </summary>
        private RadioTransfers Transfers(Func<ushort[], ushort[]> request)
        {
            return new RadioTransfers((register, count, token) => _master.ReadHoldingRegistersAsync(1, register, count, token),
                                      (register, values, token) => _master.WriteMultipleRegistersAsync(1, register, request(values), token),
                                      _master.Retries);
        }

        private int ControlMessages => _log.Count(x => x.StartsWith("control"));

        [Fact]
        public async Task NodeSentWholeReadsBackIntoAFreshNode()
        {
            var node = new Node(5) { Name = "Pump 5", RXTime = RXInterval.twos, PowerUp = true };
            var input = node.InputPoints[0];
            input.Enabled = true;
            input.Units = InputUnits.FourTo20ma;
            input.Threshold = 12m;
            node.OutputPoints[0].PulseWidth = 16;
            // 0x87 is expected back as Node7 with SourcePacked set, and point 10 is expected
            // unchanged.
            var links = new List<IOLink> { new IOLink { SourceIOPoint = 1, DestinationDeviceInt = 0x87, DestinationIOPoint = 10 } };

            await _transfers.WriteAllAsync(node, links, CancellationToken.None);

            // The fresh node must match what was written and carry no write flags, so reading
            // never marks values as pending.
            var copy = new Node(5);
            // The read-side link names only its source point; destination device and point come
            // from the radio.
            var copyLinks = new List<IOLink> { new IOLink { SourceIOPoint = 1 } };
            await _transfers.ReadAllAsync(copy, copyLinks, CancellationToken.None);

            Assert.Equal("PUMP 5", copy.Name);
            Assert.Equal(RXInterval.twos, copy.RXTime);
            Assert.True(copy.PowerUp);
            Assert.True(copy.InputPoints[0].Enabled);
            Assert.Equal(InputUnits.FourTo20ma, copy.InputPoints[0].Units);
            Assert.Equal(12.0, (double)copy.InputPoints[0].Threshold, 3);
            Assert.Equal((ushort)16, copy.OutputPoints[0].PulseWidth);
            Assert.Equal(LinkedRadio.Node7, copyLinks[0].DestinationDevice);
            Assert.True(copyLinks[0].SourcePacked);
            Assert.Equal(10, copyLinks[0].DestinationIOPoint);

            Assert.False(copy.WriteName);
            Assert.DoesNotContain(true, copy.DeviceParametersToWrite.Values);
            Assert.DoesNotContain(true, copy.InputPoints.Concat<IOPoint>(copy.OutputPoints).SelectMany(x => x.EEPROMDataToWrite.Values));
            Assert.False(copyLinks[0].WriteIOLink);
        }

        [Fact]
        public async Task WriteSendsOnlyFlaggedValuesOnce()
        {
            // Only RXTime and one pulse width are set, so the first write sends two control
            // messages and the second sends none, because sending clears the flags.
            var node = new Node(20) { RXTime = RXInterval.fours };
            node.OutputPoints[1].PulseWidth = 3;

            await _transfers.WriteAllAsync(node, new List<IOLink>(), CancellationToken.None);
            Assert.Equal(2, ControlMessages);
            // RXInterval.fours goes out as value 4 to parameter 0x21 under code 0x92, and pulse
            // width 3 on the second output goes to parameter 0x0A under code 0x8A.
            Assert.Contains(_log, x => x == "control 0x92 radio 20 parameter 0x21 value 4");
            Assert.Contains(_log, x => x == "control 0x8A radio 20 parameter 0x0A value 3");

            await _transfers.WriteAllAsync(node, new List<IOLink>(), CancellationToken.None);
            Assert.Equal(2, ControlMessages);
        }

        [Fact]
        public async Task GatewayParametersRoundTrip()
        {
            var gateway = new Gateway { TDMA = TDMASettings.thritytwoAnd250, NodeHeartbeat = 80, NodeHeartbeatMisses = 3, HostTimeoutValue = Gateway.HostTimeout.sixteenSecond, AutoRecovery = true };
            await _transfers.WriteParametersAsync(gateway, CancellationToken.None);

            var copy = new Gateway();
            await _transfers.ReadParametersAsync(copy, CancellationToken.None);

            Assert.Equal(TDMASettings.thritytwoAnd250, copy.TDMA);
            Assert.Equal((ushort)80, copy.NodeHeartbeat);
            Assert.Equal(3, copy.NodeHeartbeatMisses);
            // The heartbeat timeout is derived from the other values, so equal strings show those
            // values all came back.
            Assert.Equal(gateway.HeartbeatTimeout, copy.HeartbeatTimeout);
            Assert.Equal(Gateway.HostTimeout.sixteenSecond, copy.HostTimeoutValue);
            Assert.True(copy.AutoRecovery);
            Assert.DoesNotContain(true, copy.SystemParametersToWrite.Values);
        }

        [Fact]
        public async Task CancelledTransferStopsAfterTheMessageInFlight()
        {
            using var cancel = new CancellationTokenSource();
            // The first logged control message cancels the token, so the read throws and the log
            // holds exactly one control message.
            _onLog = line => { if (line.StartsWith("control")) cancel.Cancel(); };

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => _transfers.ReadAllAsync(new Node(5), new List<IOLink>(), cancel.Token));
            Assert.Equal(1, ControlMessages);
        }

        [Fact]
        public async Task AnswerThatNeverMatchesFailsAfterTheRetries()
        {
            // Requests go out for the next radio, so no answer names the radio asked for.
            var transfers = Transfers(values => new[] { values[0], (ushort)(values[1] + 1), values[2], values[3] });

            // Every try gets an answer for the wrong radio, so the read gives up with a
            // TimeoutException naming three tries, one control message per try.
            var error = await Assert.ThrowsAsync<TimeoutException>(() => transfers.ReadNameAsync(new Node(5), CancellationToken.None));
            Assert.Contains("after 3 tries", error.Message);
            Assert.Equal(3, ControlMessages);
        }
    }
}
