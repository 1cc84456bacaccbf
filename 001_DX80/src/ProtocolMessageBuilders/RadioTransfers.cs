/*
 * Copies a radio's name, system parameters, I/O point fields and input links between the in-memory
 * model and the device, one value per control message. Every message goes through ExchangeAsync,
 * which writes the four-word request and reads the four-word answer until one matches. Reads
 * overwrite model values from the device. Writes send only the values whose to-write flag is set,
 * and clear each flag only after that value's exchange succeeds. Calls run strictly one after
 * another, so a cancel or timeout part-way leaves earlier values stored or sent and later ones
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DX80.ProtocolMessageBuilders
{
    /// <summary>
    /// Moves a radio's settings to and from the device, one control message per value, over two
    /// register delegates: read (first register, count) and write (first register, values), with
    /// 1-based register numbers. A write sends only what the model flags to write and clears those
    /// flags once sent; a read stores every value and leaves nothing flagged.
    /// </summary>
    public class RadioTransfers
    {
        /// <summary>Input links are device parameters 0x10 + input number.</summary>
        public const int LinkParameter = 0x10;

        /// <summary>The name is device parameters 0-8, two ASCII characters a word, high byte first.</summary>
        public const int NameWords = 9;

        /// <summary>
        /// Takes the first 1-based register and a count, and returns the register values read.
        /// </summary>
        private readonly Func<ushort, ushort, CancellationToken, Task<ushort[]>> _readRegisters;
        /// <summary>
        /// Takes the first 1-based register and the values to write there.
        /// </summary>
        private readonly Func<ushort, ushort[], CancellationToken, Task> _writeRegisters;
        /// <summary>
        /// Extra tries after the first: with 2 retries a message is sent at most three times.
        /// </summary>
        private readonly int _retries;

        public RadioTransfers(Func<ushort, ushort, CancellationToken, Task<ushort[]>> readRegisters,
                              Func<ushort, ushort[], CancellationToken, Task> writeRegisters,
                              int retries)
        {
            _readRegisters = readRegisters;
            _writeRegisters = writeRegisters;
            _retries = retries;
        }

        /// <summary>
        /// Sends one control message and returns the value of its answer. An answer that does not
        /// repeat the request's code, radio and parameter is no answer: the request is sent again up
        /// to the retry count, then this fails with a TimeoutException.
        /// </summary>
        public async Task<ushort> ExchangeAsync(ExtendedControlCodes code, int radioID, int parameter, ushort value, CancellationToken token)
        {
            var request = ControlMessage.Request(code, radioID, parameter, value);
            // Attempts run from 0 to _retries inclusive. With _retries 2 that is three sends; a
            // negative count sends nothing and goes straight to the TimeoutException.
            for (int attempt = 0; attempt <= _retries; attempt++)
            {
                // Checked before every send, so a cancel between retries stops without another
                // request.
                token.ThrowIfCancellationRequested();
                await _writeRegisters(ControlMessage.RequestRegister, request, token);
                // An answer still holding an earlier message's code, radio or parameter fails the
                // check below and leads to a resend.
                var answer = await _readRegisters(ControlMessage.AnswerRegister, ControlMessage.Length, token);
                // The value word is not compared, so a write answer counts even when its value
                // differs from the one sent.
                if (ControlMessage.IsAnswerTo(request, answer))
                    return answer[3];
            }
            // The count in the message is the total number of sends, _retries + 1.
            throw new TimeoutException($"Radio {radioID} gave no answer to {code} for parameter {parameter} after {_retries + 1} tries");
        }

        /// <summary>
        /// Order is name, parameters, every I/O point (point 0), then links. An exception stops the
        /// later steps, and the values already read stay stored.
        /// </summary>
        public async Task ReadAllAsync(Radio radio, IEnumerable<IOLink> links, CancellationToken token)
        {
            await ReadNameAsync(radio, token);
            await ReadParametersAsync(radio, token);
            await ReadIOPointAsync(radio, 0, token);
            await ReadLinksAsync(radio.ID, links, token);
        }

        /// <summary>
        /// Same order as ReadAllAsync. The name step returns at once unless the radio flags its
        /// name for writing.
        /// </summary>
        public async Task WriteAllAsync(Radio radio, IEnumerable<IOLink> links, CancellationToken token)
        {
            await WriteNameAsync(radio, token);
            await WriteParametersAsync(radio, token);
            await WriteIOPointAsync(radio, 0, token);
            await WriteLinksAsync(radio.ID, links, token);
        }

        /// <summary>A node's system parameters, or the gateway's system and LCD parameters.</summary>
        public async Task ReadParametersAsync(Radio radio, CancellationToken token)
        {
            // Any radio that is not a Gateway is cast to Node, so another Radio subtype would
            // throw InvalidCastException here.
            if (radio is Gateway gateway)
            {
                // Only the keys already in each map are read. The gateway's DeviceParameters go
                // with the system parameter code, and its SystemParameters with the LCD code.
                await ReadMapAsync(gateway.DeviceParameters, gateway.DeviceParametersToWrite, ExtendedControlCodes.ReadGatewaySystemParameter, gateway.ID, token);
                await ReadMapAsync(gateway.SystemParameters, gateway.SystemParametersToWrite, ExtendedControlCodes.ReadGatewayLCDParameter, gateway.ID, token);
            }
            else
            {
                var node = (Node)radio;
                await ReadMapAsync(node.DeviceParameters, node.DeviceParametersToWrite, ExtendedControlCodes.ReadNodeSystemParameter, node.ID, token);
            }
            // Raised once, after all maps are read. The write path does not raise it.
            radio.NotifyAll();
        }

        public async Task WriteParametersAsync(Radio radio, CancellationToken token)
        {
            if (radio is Gateway gateway)
            {
                // Sends only the keys flagged in each to-write map.
                await WriteMapAsync(gateway.DeviceParameters, gateway.DeviceParametersToWrite, ExtendedControlCodes.WriteGatewaySystemParameter, gateway.ID, token);
                await WriteMapAsync(gateway.SystemParameters, gateway.SystemParametersToWrite, ExtendedControlCodes.WriteGatewayLCDParameter, gateway.ID, token);
            }
            else
            {
                var node = (Node)radio;
                await WriteMapAsync(node.DeviceParameters, node.DeviceParametersToWrite, ExtendedControlCodes.WriteNodeSystemParameter, node.ID, token);
            }
        }

        /// <summary>I/O point 1-6 or 9-14, or every one of them for point 0; placeholders are skipped.</summary>
        public async Task ReadIOPointAsync(Radio radio, int point, CancellationToken token)
        {
            // Point 0 covers every input and then every output. Placeholder points never reach the
            // device.
            foreach (var io in Points(radio, point))
            {
                foreach (var param in io.SupportedFields)
                {
                    // The read code is ReadIO01 shifted by ID - 1. Point 1 uses ReadIO01 itself,
                    // and point 9 uses the value eight above it.
                    var value = await ExchangeAsync((ExtendedControlCodes)((int)ExtendedControlCodes.ReadIO01 - 1 + io.ID), radio.ID, (int)param, 0, token);
                    // Inputs and outputs are written through their own indexers; any point that is
                    // not an Input is cast to Output.
                    if (io is Input input)
                        input[param] = value;
                    else
                        ((Output)io)[param] = value;
                    // Cleared field by field, so a cancel leaves the fields not yet read with
                    // their flags as they were.
                    io.EEPROMDataToWrite[param] = false;
                }
                // Raised once per point, after all its fields are read.
                io.NotifyAll();
            }
        }

        public async Task WriteIOPointAsync(Radio radio, int point, CancellationToken token)
        {
            foreach (var io in Points(radio, point))
            {
                foreach (var param in io.SupportedFields.Where(x => io.EEPROMDataToWrite[x]))
                {
                    var value = io is Input input ? input[param] : ((Output)io)[param];
                    // A field with no value is sent as 0. The code is WriteIO01 shifted by ID - 1,
                    // as on the read side.
                    await ExchangeAsync((ExtendedControlCodes)((int)ExtendedControlCodes.WriteIO01 - 1 + io.ID), radio.ID, (int)param, value ?? 0, token);
                    // Cleared only after the exchange returns, so a failed write keeps the flag
                    // for a later try.
                    io.EEPROMDataToWrite[param] = false;
                }
            }
        }

        /// <summary>
        /// Each link is the value DestinationDeviceInt &lt;&lt; 8 | DestinationIOPointInt of device
        /// parameter 0x10 + its input; 0 is no link.
        /// </summary>
        public async Task ReadLinksAsync(int radioID, IEnumerable<IOLink> links, CancellationToken token)
        {
            foreach (var link in links)
            {
                // The parameter is 0x10 plus the source input; input 3 reads parameter 0x13.
                var value = await ExchangeAsync(ExtendedControlCodes.ReadDevice, radioID, LinkParameter + link.SourceIOPoint, 0, token);
                // Zero only sets the destination to None; the point field keeps its old value.
                if (value == 0)
                {
                    link.DestinationDevice = LinkedRadio.None;
                }
                else
                {
                    // Example: 0x0509 gives DestinationIOPoint 9, and the next line gives
                    // DestinationDeviceInt 5.
                    link.DestinationIOPoint = value & 0xFF;
                    link.DestinationDeviceInt = value >> 8;
                }
                // Cleared on every link read, including links that came back empty.
                link.WriteIOLink = false;
            }
        }

        public async Task WriteLinksAsync(int radioID, IEnumerable<IOLink> links, CancellationToken token)
        {
            foreach (var link in links.Where(x => x.WriteIOLink))
            {
                // Inverse of the read packing: device 5 and point 9 give 0x0509.
                var value = (ushort)(link.DestinationDeviceInt << 8 | link.DestinationIOPointInt);
                await ExchangeAsync(ExtendedControlCodes.WriteDevice, radioID, LinkParameter + link.SourceIOPoint, value, token);
                link.WriteIOLink = false;
            }
        }

        public async Task ReadNameAsync(Radio radio, CancellationToken token)
        {
            var name = new StringBuilder();
            // Nine words hold 18 characters, at device parameters 0 to 8.
            for (int word = 0; word < NameWords; word++)
            {
                var value = await ExchangeAsync(ExtendedControlCodes.ReadDevice, radio.ID, word, 0, token);
                // The high byte is the first character of the pair and the low byte the second.
                name.Append((char)(value >> 8)).Append((char)(value & 0xFF));
            }
            // Trailing spaces and NULs are removed, so the padding written by WriteNameAsync does
            // not come back; leading and inner ones stay.
            radio.Name = name.ToString().TrimEnd(' ', '\0');
            radio.WriteName = false;
        }

        public async Task WriteNameAsync(Radio radio, CancellationToken token)
        {
            if (!radio.WriteName)
                return;

            // Padded with spaces to 18 characters. The loop reads only the first 18, so a longer
            // name is cut to that length.
            var name = radio.Name.PadRight(NameWords * 2);
            for (int word = 0; word < NameWords; word++)
            {
                // Each word packs character word*2 in the high byte and the next character in the
                // low byte.
                await ExchangeAsync(ExtendedControlCodes.WriteDevice, radio.ID, word, (ushort)(name[word * 2] << 8 | name[word * 2 + 1]), token);
            }
            radio.WriteName = false;
        }

        /// <summary>
        /// Returns a list, so callers enumerate a fixed set of points.
        /// </summary>
        private static IEnumerable<IOPoint> Points(Radio radio, int point)
        {
            var points = point == 0
                ? radio.InputPoints.Cast<IOPoint>().Concat(radio.OutputPoints)
                : new[] { radio.IOPointByNumber(point) };
            return points.Where(x => !x.IsPlaceholder).ToList();
        }

        /// <summary>
        /// Loops over a copy of the keys while it assigns into the same dictionary. Convert.ToInt32
        /// turns each key, such as an enum member, into its numeric parameter number.
        /// </summary>
        private async Task ReadMapAsync<TKey>(Dictionary<TKey, ushort?> values, Dictionary<TKey, bool> toWrite, ExtendedControlCodes code, int radioID, CancellationToken token)
        {
            foreach (var key in values.Keys.ToList())
            {
                // Every key is assigned a value, and its to-write flag is cleared.
                values[key] = await ExchangeAsync(code, radioID, Convert.ToInt32(key), 0, token);
                toWrite[key] = false;
            }
        }

        /// <summary>
        /// The flagged keys are collected before the loop, which clears flags in that same
        /// dictionary.
        /// </summary>
        private async Task WriteMapAsync<TKey>(Dictionary<TKey, ushort?> values, Dictionary<TKey, bool> toWrite, ExtendedControlCodes code, int radioID, CancellationToken token)
        {
            foreach (var key in toWrite.Where(x => x.Value).Select(x => x.Key).ToList())
            {
                // A null value is sent as 0. Each flagged key must also be in values, or the
                // indexer throws.
                await ExchangeAsync(code, radioID, Convert.ToInt32(key), values[key] ?? 0, token);
                toWrite[key] = false;
            }
        }
    }
}
