using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
        private ModbusMaster _master;
        private CancellationTokenSource _cancel;
        private Radio _selectedRadio;
        private string _statusText = "Not connected";

        public MainVM()
        {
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
            AsyncReadWriteCommand.CancellationAction = () => _cancel?.Cancel();
            AsyncReadWriteCommand.CleanupCancellationAction = () =>
            {
                _cancel?.Dispose();
                _cancel = null;
            };

            foreach (var link in Manager.AllRadios.SelectMany(Links))
            {
                link.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(IOLink.DestinationDevice) || e.PropertyName == nameof(IOLink.DestinationIOPoint))
                        JoinLinks();
                };
            }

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

        /// <summary>Clears every radio back to its defaults.</summary>
        public void Reset()
        {
            Manager.Clear();
            StatusText = "All radios reset";
        }

        private static List<IOLink> Links(Radio radio)
        {
            return ((IDisplayRadio)radio).LinkCollection;
        }

        /// <summary>
        /// Runs one transfer on the radio with that id; a failure or a cancel is shown in the status
        /// text and ends nothing else.
        /// </summary>
        private async Task Transfer(int radioID, Func<RadioTransfers, Radio, CancellationToken, Task> transfer)
        {
            var radio = Manager.IndexedRadios[radioID];
            var name = ((IDisplayRadio)radio).LinkingDescription;
            try
            {
                var master = _master ?? throw new InvalidOperationException("Not connected");
                var transfers = new RadioTransfers((register, count, token) => master.ReadHoldingRegistersAsync(GatewayID, register, count, token),
                                                   (register, values, token) => master.WriteMultipleRegistersAsync(GatewayID, register, values, token),
                                                   master.Retries);
                StatusText = $"{name}: working";
                await transfer(transfers, radio, _cancel?.Token ?? CancellationToken.None);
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
            JoinLinks();
        }

        /// <summary>
        /// Points each input's link at the output it feeds, and each output back at the input that
        /// feeds it (null where none does).
        /// </summary>
        private void JoinLinks()
        {
            var feeds = new Dictionary<LinkedOutput, LinkedInput>();
            foreach (var input in Manager.AllRadios.SelectMany(x => x.InputPoints).Cast<LinkedInput>())
            {
                LinkedOutput output = null;
                if (input.LinkedTo.DestinationIOPoint >= 9 && Manager.LinkRadioCollection.TryGetValue(input.LinkedTo.DestinationDevice, out var target))
                {
                    output = (LinkedOutput)target.IOPointByNumber(input.LinkedTo.DestinationIOPoint);
                    feeds[output] = input;
                }
                if (input.LinkedTo.OutputPoint != output)
                    input.LinkedTo.OutputPoint = output;
            }

            foreach (var output in Manager.AllRadios.SelectMany(x => x.OutputPoints).Cast<LinkedOutput>())
            {
                feeds.TryGetValue(output, out var input);
                if (output.LinkedTo != input)
                    output.LinkedTo = input;
            }
        }
    }
}
