/*
 * Unit checks on how the DX80 model objects turn property values into the 16-bit register words
 * they hold, flag those words for writing, and read them back. Each test builds a fresh Node,
 * Gateway, Input, Output or IOLink, sets properties, then asserts on the stored word or on the
 * property read again, so a change to any scaling, rounding or clamp shows here. The last test
 * covers the control-message request layout and the rule for matching an answer to its request.
 */
using DX80;
using DX80.ProtocolMessageBuilders;
using Xunit;

namespace Tests
{
    public class ModelTests
    {
        [Fact]
        public void NodeFailoverFlagsShareOneMaskThatCopyAndClearFollow()
        {
            // A new node starts polled, at the full receive interval and not in use; InUse only
            // turns true once a property is set below.
            var node = new Node(5);
            Assert.Equal(NodeHealth.Polled, node.CurrentNodeHealth);
            Assert.Equal(RXInterval.Full, node.RXTime);
            Assert.False(node.InUse);

            // PowerUp and HostLinkFailure share one register word, so turning PowerUp back off
            // must leave the host-link bit set.
            node.PowerUp = true;
            node.HostLinkFailure = true;
            node.PowerUp = false;

            // After the three assignments the word holds exactly the host-link code, which shows
            // clearing PowerUp did not disturb the other flag, and the word is flagged for
            // writing.
            Assert.Equal((ushort)DefaultOutputConditions.HostLinkFail, node.DeviceParameters[NodeSystemParameters.DefOutputConditionLink]);
            Assert.True(node.DeviceParametersToWrite[NodeSystemParameters.DefOutputConditionLink]);
            Assert.True(node.InUse);

            var copy = new Node(6);
            // ShallowCopy carries the shared word to another node, so the copy reports both flags
            // as the source had them.
            copy.ShallowCopy(node);
            Assert.True(copy.HostLinkFailure);
            Assert.False(copy.PowerUp);

            // Clear resets the flag, drops the pending write and returns the node to not in use.
            node.Clear();
            Assert.False(node.HostLinkFailure);
            Assert.False(node.DeviceParametersToWrite[NodeSystemParameters.DefOutputConditionLink]);
            Assert.False(node.InUse);
        }

        /// <summary>
        /// Each row pairs a heartbeat with the timeout string the gateway reports for it under the
        /// same TDMA setting and three misses; 80 gives 13.500 s and 70 gives 10.250 s.
        /// </summary>
        [Theory]
        [InlineData(80, "00:00:13.500")]
        [InlineData(70, "00:00:10.250")]
        public void GatewayHeartbeatAndMissesStayConsistent(ushort nodeHeartbeat, string timeout)
        {
            var gateway = new Gateway();
            gateway.TDMA = TDMASettings.thritytwoAnd250; // two retries
            gateway.NodeHeartbeat = nodeHeartbeat;
            gateway.NodeHeartbeatMisses = 3;

            Assert.Equal(timeout, gateway.HeartbeatTimeout);
            Assert.True(gateway.DeviceParametersToWrite[GatewaySystemParameters.SYSTEM_GW_HEART_BEAT_GATEWAY_INTERVAL]);

            // NotifyAll derives the misses back from the registers.
            gateway.NotifyAll();
            // Three misses survive the trip through the registers.
            Assert.Equal(3, gateway.NodeHeartbeatMisses);

            // 300 is above one byte, so the derivation must also hold for a miss count that needs
            // more than eight bits.
            gateway.NodeHeartbeatMisses = 300;
            gateway.NotifyAll();
            Assert.Equal(300, gateway.NodeHeartbeatMisses);
        }

        [Fact]
        public void GatewayRelinkAndTimeoutTimesFollowThePollingInterval()
        {
            // Half-second polling with relink count 4 gives 4 × 0.5 s = 2 s, and max bad count 10
            // gives 10 × 0.5 s = 5 s; the half-second choice is stored as polling code 0x04.
            var gateway = new Gateway { PollingInterval = PollingIntervals.half_s, RelinkCount = 4, MaxBadCount = 10 };

            Assert.Equal("00:00:02.000", gateway.RelinkTime);
            Assert.Equal("00:00:05.000", gateway.TimeoutTime);
            Assert.Equal((ushort)0x04, gateway.DeviceParameters[GatewaySystemParameters.SYSTEM_GW_POLLING_CODE]);
        }

        [Fact]
        public void GatewayHostTimeoutRejectsAnUndefinedCode()
        {
            // The sixteen-second choice is stored as code 5 in the LCD Modbus timeout parameter.
            var gateway = new Gateway { HostTimeoutValue = Gateway.HostTimeout.sixteenSecond };
            Assert.Equal((ushort)5, gateway.SystemParameters[GatewayLCDParameters.PARAMETER_LCD_GW_MODBUS_TIMEOUT]);

            // 13 is not a defined HostTimeout, so the value falls back to Disabled, yet the
            // register is still flagged for writing.
            gateway.HostTimeoutValue = (Gateway.HostTimeout)13;
            Assert.Equal(Gateway.HostTimeout.Disabled, gateway.HostTimeoutValue);
            Assert.True(gateway.SystemParametersToWrite[GatewayLCDParameters.PARAMETER_LCD_GW_MODBUS_TIMEOUT]);
        }

        [Fact]
        public void InputFourTo20maThresholdCarriesTheOffsetAndDeltaDoesNot()
        {
            // On 4–20 mA both words are 32768: the threshold drops the 4 mA offset, (12 − 4) = 8
            // mA, half of the 16 mA span, while delta 8 is a difference and is scaled without the
            // offset.
            var input = new Input(1, 5) { Units = InputUnits.FourTo20ma, Threshold = 12m, Delta = 8m };

            Assert.Equal((ushort)32768, input[IOExtendedControlParameters.THRESHOLD]);
            Assert.Equal((ushort)32768, input[IOExtendedControlParameters.DELTA]);
            Assert.Equal(12.0, (double)input.Threshold, 3);
            Assert.Equal(8.0, (double)input.Delta, 3);
        }

        [Fact]
        public void InputTemperatureIsSignedAndHumidityIsInHundredths()
        {
            var input = new Input(2, 5) { Units = InputUnits.TempC, Threshold = -1.0m };
            // TempC is signed: −1.0 is stored as 0xFFEC, which is −20 in two's complement, and it
            // reads back as −1.0.
            Assert.Equal((ushort)0xFFEC, input[IOExtendedControlParameters.THRESHOLD]);
            Assert.Equal(-1.0m, input.Threshold);

            input.Units = InputUnits.Humidity;
            input.Threshold = 45.5m;
            // Humidity is stored in hundredths, so 45.5 becomes 4550.
            Assert.Equal((ushort)4550, input[IOExtendedControlParameters.THRESHOLD]);
            Assert.Equal(45.5m, input.Threshold);

            input.Units = InputUnits.Raw;
            // Raw values are clamped to the ushort range, so 70000 becomes 65535.
            input.Threshold = 70000m;
            Assert.Equal((ushort)65535, input[IOExtendedControlParameters.THRESHOLD]);

            input.Units = InputUnits.Discrete;
            // Discrete clamps −1 to 0, and a register word of 5 reads back as 1.
            input.Threshold = -1m;
            Assert.Equal((ushort)0, input[IOExtendedControlParameters.THRESHOLD]);
            input[IOExtendedControlParameters.THRESHOLD] = 5;
            Assert.Equal(1m, input.Threshold);
        }

        [Fact]
        public void InputUnitsRejectsAnUnknownCode()
        {
            var input = new Input(1, 5);
            // An unknown units code such as 200 reads back as None while the word stays flagged
            // for writing, and writing UNITS adds no IO_CONFIG entry.
            input[IOExtendedControlParameters.UNITS] = 200;

            Assert.Equal(InputUnits.None, input.Units);
            Assert.True(input.EEPROMDataToWrite[IOExtendedControlParameters.UNITS]);
            Assert.False(input.ContainsKey(IOExtendedControlParameters.IO_CONFIG));
        }

        [Fact]
        public void InputTimeSpansRoundUpToStepsAndNeedAnEnabledPoint()
        {
            var input = new Input(3, 5);
            // While the point is disabled a report rate does not take, so ReportRate stays null.
            input.ReportRateTimeSpan = TimeSpan.FromSeconds(1);
            Assert.Null(input.ReportRate);

            input.Enabled = true;
            // Once enabled, one second becomes 16 steps of 62.5 ms; 100 ms rounds up to 2 steps
            // and reads back as 125 ms.
            input.SampleRateTimeSpan = TimeSpan.FromSeconds(1);
            input.ReportRateTimeSpan = TimeSpan.FromMilliseconds(100);

            Assert.Equal((ushort)16, input.SampleRate);
            Assert.Equal((ushort)2, input.ReportRate);
            Assert.Equal(TimeSpan.FromMilliseconds(125), input.ReportRateTimeSpan);

            // 7750 ms is exactly 124 × 62.5 ms, so no rounding applies.
            input.ReportRateTimeSpan = TimeSpan.FromMilliseconds(7750);
            Assert.Equal((ushort)124, input.ReportRate);
        }

        [Fact]
        public void OutputDefaultValueKeepsFullScaleApartFromHoldLastState()
        {
            // At 0–10 V, full scale 10 stores 65534, keeping 0xFFFF apart for hold last state, so
            // HoldLastState stays false.
            var output = new Output(9, 5) { Units = OutputUnits.ZeroTo10V, DefaultValue = 10m };
            Assert.Equal((ushort)65534, output[IOExtendedControlParameters.DEFAULT_OUTPUT_VALUE]);
            Assert.False(output.HoldLastState);

            // HoldLastState writes 0xFFFF and DefaultValue then reads 0.
            output.HoldLastState = true;
            Assert.Equal((ushort)0xFFFF, output[IOExtendedControlParameters.DEFAULT_OUTPUT_VALUE]);
            Assert.Equal(0m, output.DefaultValue);

            output.Units = OutputUnits.Discrete;
            // Discrete clamps −1 to 0 here as well.
            output.DefaultValue = -1m;
            Assert.Equal((ushort)0, output[IOExtendedControlParameters.DEFAULT_OUTPUT_VALUE]);
        }

        [Fact]
        public void OutputPulseWidthIsCappedAtOneByte()
        {
            // Pulse width is capped at one byte, so 300 becomes 255; one second converts to 16
            // steps, the same step the input rates use.
            var output = new Output(10, 5) { PulseWidth = 300 };
            Assert.Equal((ushort)255, output.PulseWidth);

            output.PulseWidthTimeSpan = TimeSpan.FromSeconds(1);
            Assert.Equal((ushort)16, output.PulseWidth);
        }

        [Fact]
        public void SupplyWarmupUsesFineThenCoarseStepsAndKeepsTheSupply()
        {
            var point = new Output(9, 5) { SwitchPower = PowerSupply.sp2 };

            // 3 ms is stored as 0x8C and reads back exactly.
            point.SupplyWarmup = TimeSpan.FromMilliseconds(3);
            Assert.Equal((ushort)0x8C, point[IOExtendedControlParameters.WARMUP_TIME]);
            Assert.Equal(TimeSpan.FromMilliseconds(3), point.SupplyWarmup);

            point.SupplyWarmup = TimeSpan.FromMilliseconds(100);
            // 100 ms has no exact step and rounds up to 125 ms.
            Assert.Equal(TimeSpan.FromMilliseconds(125), point.SupplyWarmup);

            point.SupplyWarmup = TimeSpan.FromMilliseconds(10000);
            // 10000 ms is stored as 80, that is 80 × 125 ms, and the supply number word gains 0x40
            // next to 0x02 while SwitchPower still reads sp2.
            Assert.Equal((ushort)80, point[IOExtendedControlParameters.WARMUP_TIME]);
            Assert.Equal((ushort)(0x40 | 0x02), point[IOExtendedControlParameters.POWER_SUPPLY_NUMBER]);
            Assert.Equal(TimeSpan.FromMilliseconds(10000), point.SupplyWarmup);
            Assert.Equal(PowerSupply.sp2, point.SwitchPower);

            // A switch-power voltage word of 0x50 reads back as BoostPowerSetting.ten.
            point[IOExtendedControlParameters.SWITCH_POWER_VOLTAGE] = 0x50;
            Assert.Equal(BoostPowerSetting.ten, point.BoostVoltage);

            // Switching to the ext supply clears boost, warmup and the supply number word
            // together.
            point.SwitchPower = PowerSupply.ext;
            Assert.Equal(BoostPowerSetting.off, point.BoostVoltage);
            Assert.Equal(TimeSpan.Zero, point.SupplyWarmup);
            Assert.Equal((ushort)0, point[IOExtendedControlParameters.POWER_SUPPLY_NUMBER]);
        }

        [Fact]
        public void IOLinkPacksTheDestinationAndRejectsUnknownDevices()
        {
            // 0x85 reads as Node5 with SourcePacked true, and the raw int comes back unchanged.
            var link = new IOLink { DestinationDeviceInt = 0x85 };
            Assert.Equal(LinkedRadio.Node5, link.DestinationDevice);
            Assert.True(link.SourcePacked);
            Assert.Equal(0x85, link.DestinationDeviceInt);

            // 100 maps to Gateway, yet the raw int is kept as written.
            link.DestinationDeviceInt = 100;
            Assert.Equal(LinkedRadio.Gateway, link.DestinationDevice);
            Assert.Equal(100, link.DestinationDeviceInt);

            // 0x80 | 48 names no known node, so it falls back to Gateway and SourcePacked turns
            // false.
            link.DestinationDeviceInt = 0x80 | 48;
            Assert.Equal(LinkedRadio.Gateway, link.DestinationDevice);
            Assert.False(link.SourcePacked);

            // An IO point of 5 reads back as 9, and choosing None zeroes both the device and point
            // ints.
            link.DestinationIOPoint = 5;
            Assert.Equal(9, link.DestinationIOPoint);
            link.DestinationDevice = LinkedRadio.None;
            Assert.Equal(0, link.DestinationDeviceInt);
            Assert.Equal(0, link.DestinationIOPointInt);
        }

        [Fact]
        public void RadioNameIsUpperCasedCutAndSterilized()
        {
            // The name is upper-cased and cut to 18 characters, and é and # each become a space,
            // giving "PUMP   1 AND A VER"; the change flags the name for writing and marks the
            // node in use.
            var node = new Node(1) { Name = "Pump é#1 and a very long name" };

            Assert.Equal("PUMP   1 AND A VER", node.Name);
            Assert.True(node.WriteName);
            Assert.True(node.InUse);
        }

        [Fact]
        public void ControlAnswerMustRepeatCodeRadioAndParameter()
        {
            // A request is four words: code, radio, parameter and a zero value;
            // ReadNodeSystemParameter yields code 0xB2.
            var request = ControlMessage.Request(ExtendedControlCodes.ReadNodeSystemParameter, 5, 0x20);
            Assert.Equal(new ushort[] { 0xB2, 5, 0x20, 0 }, request);

            // An answer matches only when its first three words repeat the request's, so a
            // different radio or a three-word answer is rejected while the value word may differ.
            Assert.True(ControlMessage.IsAnswerTo(request, new ushort[] { 0xB2, 5, 0x20, 7 }));
            Assert.False(ControlMessage.IsAnswerTo(request, new ushort[] { 0xB2, 6, 0x20, 7 }));
            Assert.False(ControlMessage.IsAnswerTo(request, new ushort[] { 0xB2, 5, 0x20 }));
        }
    }
}
