// Plain stand-in for the device (a gateway with its nodes), not a model of it: a Modbus TCP server
// on 127.0.0.1 that keeps every register and control-message value it is given and answers
// control messages the way the protocol in the design notes says.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DeviceStandIn
{
    public sealed class StandInServer : IDisposable
    {
        private const int RequestRegister = 6501;
        private const int AnswerRegister = 6511;
        private const int BitPackedStatusRegister = 6601;

        private readonly object _lock = new object();
        private readonly ushort[] _registers = new ushort[65536];
        private readonly Dictionary<(int Code, int Radio, int Parameter), ushort> _values = new();
        private readonly TcpListener _listener;

        /// <summary>Serves on 127.0.0.1:port (0 picks a free port); the gateway and the given nodes are in the system.</summary>
        public StandInServer(int port, IEnumerable<int> nodes, Action<string> log)
        {
            Log = log;
            foreach (var radio in nodes.Prepend(0))
                _registers[BitPackedStatusRegister + radio / 16] |= (ushort)(1 << (radio % 16));

            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptAsync();
        }

        public int Port { get; }

        private Action<string> Log { get; }

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                _ = ServeAsync(client);
            }
        }

        /// <summary>
        /// Takes Modbus TCP frames (protocol id 0) off the stream; anything else is a text line,
        /// which is logged and not answered.
        /// </summary>
        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var pending = new List<byte>();
                var buffer = new byte[1024];
                try
                {
                    int n;
                    while ((n = await stream.ReadAsync(buffer)) > 0)
                    {
                        pending.AddRange(buffer.Take(n));
                        while (pending.Count > 0)
                        {
                            if (pending.Count >= 4 && pending[2] == 0 && pending[3] == 0)
                            {
                                if (pending.Count < 6 || pending.Count < 6 + (pending[4] << 8 | pending[5]))
                                    break;
                                var frame = pending.Take(6 + (pending[4] << 8 | pending[5])).ToArray();
                                pending.RemoveRange(0, frame.Length);
                                await stream.WriteAsync(Answer(frame));
                            }
                            else if (pending.Count >= 4 || pending.Contains((byte)'\n'))
                            {
                                Log("text: " + Encoding.ASCII.GetString(pending.ToArray()).TrimEnd());
                                pending.Clear();
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private byte[] Answer(byte[] frame)
        {
            byte[] pdu;
            lock (_lock)
            {
                pdu = Handle(frame.Skip(7).ToArray());
            }
            var answer = new byte[7 + pdu.Length];
            Array.Copy(frame, answer, 4);
            answer[4] = (byte)((pdu.Length + 1) >> 8);
            answer[5] = (byte)(pdu.Length + 1);
            answer[6] = frame[6];
            pdu.CopyTo(answer, 7);
            return answer;
        }

        private byte[] Handle(byte[] pdu)
        {
            if (pdu.Length < 5 || (pdu[0] != 3 && pdu[0] != 16))
                return Fail(pdu, 1);

            int register = (pdu[1] << 8 | pdu[2]) + 1;
            int count = pdu[3] << 8 | pdu[4];
            if (count < 1 || count > 123 || register + count > _registers.Length)
                return Fail(pdu, 2);

            if (pdu[0] == 3)
            {
                Log($"read {register} x{count}");
                var answer = new byte[2 + count * 2];
                answer[0] = 3;
                answer[1] = (byte)(count * 2);
                for (int i = 0; i < count; i++)
                {
                    answer[2 + i * 2] = (byte)(_registers[register + i] >> 8);
                    answer[3 + i * 2] = (byte)_registers[register + i];
                }
                return answer;
            }

            if (pdu.Length < 6 + count * 2)
                return Fail(pdu, 3);
            for (int i = 0; i < count; i++)
                _registers[register + i] = (ushort)(pdu[6 + i * 2] << 8 | pdu[7 + i * 2]);
            Log($"write {register} x{count}");

            if (register == RequestRegister && count == 4)
                Control();
            return pdu.Take(5).ToArray();
        }

        /// <summary>
        /// Runs the control message in the request registers: a write code (0x80-0x9F) keeps the
        /// value, the read code 0x20 above it gives it back (0 when never written); other codes are
        /// echoed. The answer registers get [code][radio][parameter][value].
        /// </summary>
        private void Control()
        {
            int code = _registers[RequestRegister], radio = _registers[RequestRegister + 1], parameter = _registers[RequestRegister + 2];
            ushort value = _registers[RequestRegister + 3];
            if (code >= 0xA0 && code <= 0xBF)
                value = _values.GetValueOrDefault((code - 0x20, radio, parameter));
            else if (code >= 0x80 && code <= 0x9F)
                _values[(code, radio, parameter)] = value;

            _registers[AnswerRegister] = (ushort)code;
            _registers[AnswerRegister + 1] = (ushort)radio;
            _registers[AnswerRegister + 2] = (ushort)parameter;
            _registers[AnswerRegister + 3] = value;
            Log($"control 0x{code:X2} radio {radio} parameter 0x{parameter:X2} value {value}");
        }

        private static byte[] Fail(byte[] pdu, byte exception)
        {
            return new byte[] { (byte)(pdu.FirstOrDefault() | 0x80), exception };
        }
    }
}
