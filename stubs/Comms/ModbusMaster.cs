// Small working replacement of the outside comms library that the program names: a Modbus master
// over TCP or serial RTU, holding registers only (function 3 to read, 16 to write).
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Comms
{
    /// <summary>The slave answered with a Modbus exception or a frame that does not fit the request.</summary>
    public class ModbusException : Exception
    {
        public ModbusException(string message) : base(message) { }
    }

    /// <summary>
    /// One open connection. Register numbers are 1-based: register N goes on the wire as address
    /// N - 1. A request that gets no answer within the timeout is sent again up to Retries times,
    /// then fails with a TimeoutException; an exception answer fails at once with a ModbusException.
    /// </summary>
    public sealed class ModbusMaster : IDisposable
    {
        private readonly object _lock = new object();
        private readonly TcpClient _tcp;
        private readonly SerialPort _serial;
        private readonly Stream _stream;
        private ushort _transaction;
        private DateTime _lastTraffic = DateTime.MinValue;

        private ModbusMaster(TcpClient tcp, SerialPort serial, int timeoutMs, int retries, int lineSilenceMs)
        {
            _tcp = tcp;
            _serial = serial;
            _stream = tcp != null ? (Stream)tcp.GetStream() : serial.BaseStream;
            TimeoutMs = timeoutMs;
            Retries = retries;
            LineSilenceMs = lineSilenceMs;
        }

        public int TimeoutMs { get; }
        public int Retries { get; }
        public int LineSilenceMs { get; }

        /// <summary>Raised with one text line for every frame sent ("TX ...") and received ("RX ...").</summary>
        public event Action<string> Traffic;

        /// <summary>Opens Modbus TCP to host:port, failing after timeoutMs or on cancellation.</summary>
        public static async Task<ModbusMaster> OpenTcpAsync(string host, int port, int timeoutMs, int retries, CancellationToken token = default(CancellationToken))
        {
            var client = new TcpClient();
            try
            {
                var connect = client.ConnectAsync(host, port);
                if (await Task.WhenAny(connect, Task.Delay(timeoutMs, token)).ConfigureAwait(false) != connect)
                {
                    token.ThrowIfCancellationRequested();
                    throw new TimeoutException($"No connection to {host}:{port} within {timeoutMs} ms");
                }
                await connect.ConfigureAwait(false);
                return new ModbusMaster(client, null, timeoutMs, retries, 0);
            }
            catch
            {
                client.Dispose();
                throw;
            }
        }

        /// <summary>Opens Modbus RTU on a serial port; lineSilenceMs of quiet line comes before each frame.</summary>
        public static ModbusMaster OpenSerial(string portName, int baudRate, Parity parity, int lineSilenceMs, int timeoutMs, int retries)
        {
            var port = new SerialPort(portName, baudRate, parity, 8, StopBits.One);
            port.Open();
            return new ModbusMaster(null, port, timeoutMs, retries, lineSilenceMs);
        }

        public Task<ushort[]> ReadHoldingRegistersAsync(byte slave, ushort register, ushort count, CancellationToken token = default(CancellationToken), int timeoutMs = 0)
        {
            return Run(() =>
            {
                var pdu = Exchange(slave, new byte[] { 3, Hi(register - 1), Lo(register - 1), Hi(count), Lo(count) }, timeoutMs, token);
                if (pdu.Length != 2 + count * 2 || pdu[1] != count * 2)
                    throw new ModbusException($"Slave {slave} sent {pdu.Length} bytes for {count} registers");
                return Enumerable.Range(0, count).Select(i => (ushort)(pdu[2 + i * 2] << 8 | pdu[3 + i * 2])).ToArray();
            }, token);
        }

        public Task WriteMultipleRegistersAsync(byte slave, ushort register, ushort[] values, CancellationToken token = default(CancellationToken), int timeoutMs = 0)
        {
            return Run(() =>
            {
                var pdu = new byte[6 + values.Length * 2];
                pdu[0] = 16;
                pdu[1] = Hi(register - 1);
                pdu[2] = Lo(register - 1);
                pdu[3] = Hi(values.Length);
                pdu[4] = Lo(values.Length);
                pdu[5] = (byte)(values.Length * 2);
                for (int i = 0; i < values.Length; i++)
                {
                    pdu[6 + i * 2] = Hi(values[i]);
                    pdu[7 + i * 2] = Lo(values[i]);
                }
                return Exchange(slave, pdu, timeoutMs, token);
            }, token);
        }

        /// <summary>
        /// Sends one text line and returns all text that comes back before the line goes quiet for
        /// the timeout ("" when nothing does).
        /// </summary>
        public string SendText(string line)
        {
            lock (_lock)
            {
                _stream.ReadTimeout = TimeoutMs;
                Send(Encoding.ASCII.GetBytes(line + "\r\n"), "TX " + line);
                var received = new MemoryStream();
                var buffer = new byte[256];
                try
                {
                    int n;
                    while ((n = _stream.Read(buffer, 0, buffer.Length)) > 0)
                        received.Write(buffer, 0, n);
                }
                catch (Exception e) when (e is TimeoutException || e is IOException)
                {
                }
                var answer = Encoding.ASCII.GetString(received.ToArray());
                Report("RX " + answer.TrimEnd());
                return answer;
            }
        }

        public void Close()
        {
            _stream.Dispose();
            _tcp?.Dispose();
            _serial?.Dispose();
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>Runs a blocking exchange on a thread of its own, so waiting for a slave never holds up the thread pool.</summary>
        private static Task<T> Run<T>(Func<T> exchange, CancellationToken token)
        {
            return Task.Factory.StartNew(exchange, token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        private byte[] Exchange(byte slave, byte[] pdu, int timeoutMs, CancellationToken token)
        {
            lock (_lock)
            {
                _stream.ReadTimeout = timeoutMs > 0 ? timeoutMs : TimeoutMs;
                Exception last = null;
                for (int attempt = 0; attempt <= Retries; attempt++)
                {
                    token.ThrowIfCancellationRequested();
                    try
                    {
                        var answer = _tcp != null ? ExchangeTcp(slave, pdu) : ExchangeRtu(slave, pdu);
                        if (answer[0] == (pdu[0] | 0x80))
                            throw new ModbusException($"Slave {slave} answered function {pdu[0]} with exception code {answer[1]}");
                        if (answer[0] != pdu[0])
                            throw new ModbusException($"Slave {slave} answered function {pdu[0]} with function {answer[0]}");
                        return answer;
                    }
                    catch (Exception e) when (e is TimeoutException || e is IOException)
                    {
                        last = e;
                        _serial?.DiscardInBuffer();
                    }
                }
                throw new TimeoutException($"No answer from slave {slave} after {Retries + 1} tries: {last.Message}", last);
            }
        }

        private byte[] ExchangeTcp(byte slave, byte[] pdu)
        {
            ushort id = ++_transaction;
            var frame = new byte[7 + pdu.Length];
            frame[0] = Hi(id);
            frame[1] = Lo(id);
            frame[4] = Hi(pdu.Length + 1);
            frame[5] = Lo(pdu.Length + 1);
            frame[6] = slave;
            pdu.CopyTo(frame, 7);
            Send(frame, null);

            // An answer to an earlier, timed-out request carries another transaction id: skip it.
            while (true)
            {
                var header = ReadExactly(7);
                var body = ReadExactly((header[4] << 8 | header[5]) - 1);
                Report("RX " + Hex(header.Concat(body)));
                if ((header[0] << 8 | header[1]) == id)
                    return body;
            }
        }

        private byte[] ExchangeRtu(byte slave, byte[] pdu)
        {
            var frame = new byte[pdu.Length + 3];
            frame[0] = slave;
            pdu.CopyTo(frame, 1);
            ushort crc = Crc16(frame, frame.Length - 2);
            frame[frame.Length - 2] = Lo(crc);
            frame[frame.Length - 1] = Hi(crc);

            var quiet = LineSilenceMs - (DateTime.UtcNow - _lastTraffic).TotalMilliseconds;
            if (quiet > 0)
                Thread.Sleep(TimeSpan.FromMilliseconds(quiet));
            Send(frame, null);

            var head = ReadExactly(3);
            int rest = (head[1] & 0x80) != 0 ? 2 : head[1] == 3 ? head[2] + 2 : 5;
            var answer = head.Concat(ReadExactly(rest)).ToArray();
            _lastTraffic = DateTime.UtcNow;
            Report("RX " + Hex(answer));
            if (answer[0] != slave || Crc16(answer, answer.Length - 2) != (answer[answer.Length - 1] << 8 | answer[answer.Length - 2]))
                throw new IOException("Bad RTU answer (address or CRC)");
            return answer.Skip(1).Take(answer.Length - 3).ToArray();
        }

        private void Send(byte[] frame, string line)
        {
            if (_serial != null)
                _serial.DiscardInBuffer();
            Report(line ?? "TX " + Hex(frame));
            _stream.Write(frame, 0, frame.Length);
            _stream.Flush();
            _lastTraffic = DateTime.UtcNow;
        }

        private byte[] ReadExactly(int count)
        {
            var data = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = _stream.Read(data, read, count - read);
                if (n == 0)
                    throw new IOException("The connection was closed");
                read += n;
            }
            return data;
        }

        private void Report(string line)
        {
            Traffic?.Invoke(DateTime.Now.ToString("HH:mm:ss.fff ") + line);
        }

        private static string Hex(System.Collections.Generic.IEnumerable<byte> bytes)
        {
            return string.Join(" ", bytes.Select(b => b.ToString("X2")));
        }

        private static byte Hi(int value) => (byte)(value >> 8);
        private static byte Lo(int value) => (byte)value;

        /// <summary>Modbus RTU CRC-16 (polynomial 0xA001, start 0xFFFF), sent low byte first.</summary>
        private static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }
}
