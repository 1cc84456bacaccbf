/*
 * Wires the DX80Manager to eight delegates, each passing a radio id to Transfer. Transfer builds a
 * RadioTransfers over the open ModbusMaster, addressed to GatewayID, and runs one library call.
 * Static hooks on AsyncReadWriteCommand create, cancel and dispose a single shared token source,
 * and CommandToken hands it to transfers and register reads and writes. ConnectAsync always
 * disconnects first and stores the new master only after every step succeeds. JoinLinks re-pairs
 * inputs and outputs after every transfer and every destination change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Comms;
using DX80;
using DX80.ProtocolMessageBuilders;

namespace UCT.ViewModels
{
    /// <summary>
    /// The main window's view model: the gateway and its 47 nodes, and the radio commands, which run
    /// the library's transfers on the radio with that id through the open connection.
    /// </summary>
    public class MainVM : BaseVM
    {
        /// <summary>
        /// Null while disconnected; OpenMaster throws in that state.
        /// </summary>
        private ModbusMaster _master;
        private CancellationTokenSource _cancel;
        private Radio _selectedRadio;
        private string _statusText = "Not connected";
        private bool _connected;

        public MainVM()
        {
            // The point argument is used only by the two I/O point delegates; the others ignore
            // it.
            Manager = new DX80Manager(
                (id, point) => Transfer(id, (transfers, radio, token) => transfers.ReadIOPointAsync(radio, point, token)),
                (id, point) => Transfer(id, (transfers, radio, token) => transfers.WriteIOPointAsync(radio, point, token)),
                (id, point) => Transfer(id, (transfers, radio, token) => transfers.ReadParametersAsync(radio, token)),
                (id, point) => Transfer(id, (transfers, radio, token) => transfers.WriteParametersAsync(radio, token)),
                (id, point) => Transfer(id, (transfers, radio, token) => transfers.ReadLinksAsync(radio.ID, Links(radio), token)),
                (id, point) => Transfer(id, (transfers, radio, token) => transfers.WriteLinksAsync(radio.ID, Links(radio), token)),
                (id, point) => Transfer(id, (transfers, radio, token) => transfers.ReadAllAsync(radio, Links(radio), token)),
                (id, point) => Transfer(id, (transfers, radio, token) => transfers.WriteAllAsync(radio, Links(radio), token)));

            // A token source per run of a cancellable command; running the command again cancels it.
            AsyncReadWriteCommand.SetupCancellationAction = () => _cancel = new CancellationTokenSource();
            // Cancels only the source now stored; with no command running this does nothing.
            AsyncReadWriteCommand.CancellationAction = () => _cancel?.Cancel();
            AsyncReadWriteCommand.CleanupCancellationAction = () =>
            {
                _cancel?.Dispose();
                _cancel = null;
            };

            // Subscribed once, to the link objects that exist at construction, so a destination
            // edit rejoins links at once.
            foreach (var link in Manager.AllRadios.SelectMany(Links))
            {
                link.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(IOLink.DestinationDevice) || e.PropertyName == nameof(IOLink.DestinationIOPoint))
                        JoinLinks();
                };
            }

            // GetValues repeats a value for each alias name, and Distinct keeps one entry per
            // value; ToString then gives one name for that value.
            InputUnitChoices = Enum.GetValues(typeof(InputUnits)).Cast<InputUnits>().Distinct()
                .Select(x => new FormattedInputUnit { InputUnit = x, ShortDesc = FormattedInputUnit.GetShortDescription(x), LongDesc = x.ToString() }).ToList();
            OutputUnitChoices = Enum.GetValues(typeof(OutputUnits)).Cast<OutputUnits>().Distinct()
                .Select(x => new FormattedOutputUnit { OutputUnit = x, LongDesc = x.ToString() }).ToList();

            SelectedRadio = Manager.MainGateway;
        }

        public DX80Manager Manager { get; }

        public List<FormattedInputUnit> InputUnitChoices { get; }

        public List<FormattedOutputUnit> OutputUnitChoices { get; }

        public Radio SelectedRadio
        {
            get { return _selectedRadio; }
            set { Set(ref _selectedRadio, value); }
        }

        public string StatusText
        {
            get { return _statusText; }
            set { Set(ref _statusText, value); }
        }

        /// <summary>Modbus slave ID of the gateway, which every transfer addresses.</summary>
        public byte GatewayID { get; set; } = Properties.Settings.Default.LastGatewayModbusID;

        public bool Connected
        {
            get { return _connected; }
            private set
            {
                // Also pushed to the static flag the commands read. InvalidateRequerySuggested
                // makes WPF re-query CanExecute at once.
                Set(ref _connected, value);
                AsyncReadWriteCommand.Connected = value;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>Every frame sent and received on the connection, one line each.</summary>
        public ObservableCollection<string> TrafficLog { get; } = new ObservableCollection<string>();

        /// <summary>The token source of the command now running (null when none runs).</summary>
        public CancellationTokenSource CommandTokenSource => _cancel;

        /// <summary>
        /// With no command running, calls get a token that never cancels.
        /// </summary>
        private CancellationToken CommandToken => _cancel?.Token ?? CancellationToken.None;

        /// <summary>
        /// Callers catch this exception and show its message.
        /// </summary>
        private ModbusMaster OpenMaster => _master ?? throw new InvalidOperationException("Not connected");

        /// <summary>
        /// Opens the communications dialog with the last saved settings. Connect opens the chosen
        /// connection and probes it by reading the gateway's status registers; Force only opens it.
        /// </summary>
        public void ConfigureComms(Window owner)
        {
            var settings = Properties.Settings.Default;
            var window = new ConfigureCommsWindow { Owner = owner };
            // An unreadable saved type falls back to Serial. The port is set below only if it is
            // still listed.
            window.ConnectType = Enum.TryParse(settings.LastConnectionType, out ConnectionType type) ? type : ConnectionType.Serial;
            if (window.SerialPorts.Contains(settings.LastCommPort))
                window.CurrentSerialPort = settings.LastCommPort;
            window.BaudRate = (uint)settings.LastBaudRate;
            if (Enum.TryParse(settings.LastParity, out Parity parity))
                window.Parity = parity;
            // Quotes around the saved address are stripped before parsing; an unparsable address
            // leaves the window's default.
            if (IPAddress.TryParse(settings.LastIPAddress.Trim('"'), out var address))
                window.DeviceIPAddress = address;
            window.TCPPort = settings.LastIPPort;
            window.Retries = settings.LastRetryCount;
            window.LineSilence = settings.LastLineSilenceInmS;
            // Stored in milliseconds and shown in seconds: 2500 becomes 2.5.
            window.TimeoutSec = settings.LastTimeoutInmS / 1000.0;
            window.ModbusID = settings.LastGatewayModbusID;

            // The window closes only after a successful connect; a failure leaves it open showing
            // the reason.
            window.ConnectionFunc = async token =>
            {
                if (await ConnectAsync(window, true, token))
                    window.Close();
            };
            // Runs without waiting and without a cancel token; its result is discarded and the
            // window stays open.
            window.ForceConnectFunc = () => _ = ConnectAsync(window, false, CancellationToken.None);
            window.ShowDialog();
        }

        /// <summary>Opens the traffic watcher on the connection's frame log.</summary>
        public void OpenTrafficWatcher(Window owner)
        {
            var watcher = new TrafficWatcher { Owner = owner };
            watcher.lbTrafficWatcher.ItemsSource = TrafficLog;
            watcher.ClearLogAction = TrafficLog.Clear;
            watcher.SendSerialTraffic = text =>
            {
                // A failure is written to the traffic log, and an empty reply is returned.
                try
                {
                    return OpenMaster.SendText(text);
                }
                catch (Exception e)
                {
                    TrafficLog.Add($"{text}: {e.Message}");
                    return "";
                }
            };
            watcher.Show();
        }

        /// <summary>Register view read: 1-based registers, timeout in seconds; null when it fails.</summary>
        public async Task<List<ushort?>> ReadRegistersAsync(int slave, ushort start, ushort count, int timeout)
        {
            try
            {
                var master = OpenMaster;
                // The timeout is given in seconds and passed on in milliseconds: 3 becomes 3000.
                var values = await master.ReadHoldingRegistersAsync((byte)slave, start, count, CommandToken, timeout * 1000);
                return values.Select(x => (ushort?)x).ToList();
            }
            catch (Exception e)
            {
                StatusText = $"Read of {count} registers from {start}: {e.Message}";
                return null;
            }
        }

        /// <summary>
        /// Register view write: each run of filled cells is written at its own register, so empty
        /// cells are skipped and keep the device's value.
        /// </summary>
        public async Task<bool> WriteRegistersAsync(int slave, ushort start, List<ushort?> values, int timeout)
        {
            try
            {
                var master = OpenMaster;
                // Trace with start 100 and values [1, 2, null, 4]: i=0 writes [1,2] at 100, then i
                // becomes 2 and the loop step makes it 3. i=3 writes [4] at 103. A null cell gives
                // an empty run and is stepped over.
                for (int i = 0; i < values.Count; i++)
                {
                    var run = values.Skip(i).TakeWhile(x => x != null).Select(x => x.Value).ToArray();
                    if (run.Length > 0)
                        await master.WriteMultipleRegistersAsync((byte)slave, (ushort)(start + i), run, CommandToken, timeout * 1000);
                    i += run.Length;
                }
                StatusText = $"Wrote registers from {start}";
                return true;
            }
            catch (Exception e)
            {
                StatusText = $"Write of registers from {start}: {e.Message}";
                return false;
            }
        }

        /// <summary>
        /// Opens the connection the window describes: serial and DXM serial over Modbus RTU, the
        /// others over Modbus TCP. With probe, the gateway's BitPackedStatus registers are read
        /// (bit n of 6601-6603 is radio n) and set each radio's InSystem. A successful connect saves
        /// the settings; a failed one says why and leaves the program disconnected.
        /// </summary>
        private async Task<bool> ConnectAsync(ConfigureCommsWindow window, bool probe, CancellationToken token)
        {
            // Drops any open connection first, so a failed attempt leaves the program
            // disconnected.
            Disconnect();
            var type = window.ConnectType;
            var timeout = (int)(window.TimeoutSec * 1000);
            ModbusMaster master = null;
            try
            {
                if (type == ConnectionType.Serial || type == ConnectionType.DXMHTTPS)
                {
                    // The window's values are copied here, so the lambda run by Task.Run reads
                    // only locals.
                    string port = window.CurrentSerialPort;
                    uint baud = window.BaudRate;
                    Parity parity = window.Parity;
                    int silence = window.LineSilence, retries = window.Retries;
                    // The token only stops Task.Run from starting; it does not stop an OpenSerial
                    // call already running.
                    master = await Task.Run(() => ModbusMaster.OpenSerial(port, (int)baud, parity, silence, timeout, retries), token);
                }
                else
                {
                    master = await ModbusMaster.OpenTcpAsync(window.DeviceIPAddress.ToString(), window.TCPPort, timeout, window.Retries, token);
                }
                // Traffic lines are posted to the UI dispatcher, since TrafficLog is a collection
                // bound to the UI.
                master.Traffic += line => Application.Current.Dispatcher.BeginInvoke(new Action(() => TrafficLog.Add(line)));
                // Set before the probe so the probe addresses the new ID. It stays set even if a
                // later step fails.
                GatewayID = (byte)window.ModbusID;

                if (probe)
                {
                    // Three registers give 48 bits, one for each radio from 0 to 47.
                    var status = await master.ReadHoldingRegistersAsync(GatewayID, (ushort)GatewaySpecialRegisters.BitPackedStatusBegin, 3, token);
                    foreach (var radio in Manager.AllRadios)
                        ((IDisplayRadio)radio).InSystem = (status[radio.ID / 16] >> (radio.ID % 16) & 1) == 1;
                }

                // Stored only after the probe succeeds. On any failure the new master is disposed
                // below instead.
                _master = master;
                Connected = true;
                AsyncDXMCommand.IsConnectedOnDXM = type == ConnectionType.DXMHTTP || type == ConnectionType.DXMHTTPS || type == ConnectionType.DXMVPN;
                StatusText = window.StatusText = $"Connected ({type}){(probe ? "" : " without a probe")}";
                SaveSettings(window);
                return true;
            }
            catch (OperationCanceledException)
            {
                // A cancel updates only the dialog's status, not the main status text.
                window.StatusText = "Connect cancelled";
            }
            catch (Exception e)
            {
                StatusText = window.StatusText = $"Connect failed: {e.Message}";
            }
            // Reached only on the failure paths; success returns above.
            master?.Dispose();
            return false;
        }

        private void Disconnect()
        {
            _master?.Dispose();
            _master = null;
            Connected = false;
            AsyncDXMCommand.IsConnectedOnDXM = false;
        }

        /// <summary>
        /// TimeoutSec goes back to milliseconds, so 2.5 is saved as 2500.
        /// </summary>
        private static void SaveSettings(ConfigureCommsWindow window)
        {
            var settings = Properties.Settings.Default;
            settings.LastConnectionType = window.ConnectType.ToString();
            settings.LastCommPort = window.CurrentSerialPort;
            settings.LastBaudRate = (int)window.BaudRate;
            settings.LastParity = window.Parity.ToString();
            settings.LastIPAddress = window.DeviceIPAddress.ToString();
            settings.LastIPPort = (ushort)window.TCPPort;
            settings.LastRetryCount = window.Retries;
            settings.LastLineSilenceInmS = window.LineSilence;
            settings.LastTimeoutInmS = (int)(window.TimeoutSec * 1000);
            settings.LastGatewayModbusID = (byte)window.ModbusID;
            settings.Save();
        }

        /// <summary>Clears every radio back to its defaults.</summary>
        public void Reset()
        {
            Manager.Clear();
            StatusText = "All radios reset";
        }

        private static List<IOLink> Links(Radio radio)
        {
            // Every radio must implement IDisplayRadio, or this cast throws.
            return ((IDisplayRadio)radio).LinkCollection;
        }

        /// <summary>
        /// Runs one transfer on the radio with that id; a failure or a cancel is shown in the status
        /// text and ends nothing else.
        /// </summary>
        private async Task Transfer(int radioID, Func<RadioTransfers, Radio, CancellationToken, Task> transfer)
        {
            // Every transfer addresses the gateway's Modbus ID; the radio id travels inside the
            // control messages.
            var radio = Manager.IndexedRadios[radioID];
            var name = ((IDisplayRadio)radio).LinkingDescription;
            try
            {
                // Read inside the try, so a missing connection shows as "name: Not connected"
                // instead of throwing.
                var master = OpenMaster;
                // A new RadioTransfers for each run, with its retry count taken from the master.
                var transfers = new RadioTransfers((register, count, token) => master.ReadHoldingRegistersAsync(GatewayID, register, count, token),
                                                   (register, values, token) => master.WriteMultipleRegistersAsync(GatewayID, register, values, token),
                                                   master.Retries);
                StatusText = $"{name}: working";
                // CommandToken is read once here, from the source created for this command run.
                await transfer(transfers, radio, CommandToken);
                StatusText = $"{name}: done";
            }
            catch (OperationCanceledException)
            {
                StatusText = $"{name}: cancelled";
            }
            catch (Exception e)
            {
                StatusText = $"{name}: {e.Message}";
            }
            // Runs after failures and cancels too, since a part-done read may already have changed
            // links.
            JoinLinks();
        }

        /// <summary>
        /// Points each input's link at the output it feeds, and each output back at the input that
        /// feeds it (null where none does).
        /// </summary>
        private void JoinLinks()
        {
            // Maps each output to the input feeding it. When two inputs target one output, the
            // later input in radio order wins.
            var feeds = new Dictionary<LinkedOutput, LinkedInput>();
            foreach (var input in Manager.AllRadios.SelectMany(x => x.InputPoints).Cast<LinkedInput>())
            {
                LinkedOutput output = null;
                // Only destination points 9 and above whose radio is in LinkRadioCollection count.
                // The point found is cast to LinkedOutput.
                if (input.LinkedTo.DestinationIOPoint >= 9 && Manager.LinkRadioCollection.TryGetValue(input.LinkedTo.DestinationDevice, out var target))
                {
                    output = (LinkedOutput)target.IOPointByNumber(input.LinkedTo.DestinationIOPoint);
                    feeds[output] = input;
                }
                // Assigned only on change, so unchanged links raise no PropertyChanged.
                if (input.LinkedTo.OutputPoint != output)
                    input.LinkedTo.OutputPoint = output;
            }

            foreach (var output in Manager.AllRadios.SelectMany(x => x.OutputPoints).Cast<LinkedOutput>())
            {
                // An output with no feeding input gets null.
                feeds.TryGetValue(output, out var input);
                if (output.LinkedTo != input)
                    output.LinkedTo = input;
            }
        }
    }
}
