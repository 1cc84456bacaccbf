using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DX80
{
    /// <summary>
    /// The gateway is radio ID 0. Its registers live in two maps, each paired with a map of flags
    /// saying which entries must be written to the device. A null value means the register holds no
    /// value, and the getters read it as 0.
    /// </summary>
    public class Gateway : Radio
    {
        #region Constructor(s)

        /// <summary>
        /// Constructor
        /// </summary>
        public Gateway() : base(0)
        {
            // Runs after the base constructor, which has already named the radio and built its
            // points.
            ConstructorActions();
        }

        /// <summary>
        /// Constructor actions!
        /// </summary>
        private void ConstructorActions()
        {
            // The default name passes the Name setter unchanged. WriteName is cleared afterwards
            // because that setter always sets it.
            this.Name = DefaultName;
            this.WriteName = false;

            this.DeviceParameters = new Dictionary<GatewaySystemParameters, ushort?>();
            this.DeviceParametersToWrite = new Dictionary<GatewaySystemParameters, bool>();

            this.SystemParameters = new Dictionary<GatewayLCDParameters, ushort?>();
            this.SystemParametersToWrite = new Dictionary<GatewayLCDParameters, bool>();

            // Every enumeration member gets an entry, so the property getters and setters can
            // index the maps without a missing-key error.
            foreach (GatewaySystemParameters enumVal in Enum.GetValues(typeof(GatewaySystemParameters)))
            {
                DeviceParameters.Add(enumVal, null);
                DeviceParametersToWrite.Add(enumVal, false);
            }

            foreach (GatewayLCDParameters enumVal in Enum.GetValues(typeof(GatewayLCDParameters)))
            {
                SystemParameters.Add(enumVal, null);
                SystemParametersToWrite.Add(enumVal, false);
            }

            // These three LCD parameters are kept out of both maps. Reading them through the
            // indexer throws KeyNotFoundException, and ShallowCopy skips them.
            SystemParameters.Remove(GatewayLCDParameters.SetPllFrequency);
            SystemParameters.Remove(GatewayLCDParameters.RFPowerOutput);
            SystemParameters.Remove(GatewayLCDParameters.RFPollingInterval);

            SystemParametersToWrite.Remove(GatewayLCDParameters.SetPllFrequency);
            SystemParametersToWrite.Remove(GatewayLCDParameters.RFPowerOutput);
            SystemParametersToWrite.Remove(GatewayLCDParameters.RFPollingInterval);

            // Null means no miss count has been set or derived; NodeHeartbeatMisses reads it as 0.
            _Misses = null;
        }

        #endregion



        #region Properties

        #region Output Condition Properties

        /// <summary>
        /// Returns or sets the host timeout value for the Gateway.
        /// </summary>
        public HostTimeout HostTimeoutValue
        {
            get
            {
                return (HostTimeout)(SystemParameters[GatewayLCDParameters.PARAMETER_LCD_GW_MODBUS_TIMEOUT] ?? 0);
            }
            set
            {
                // A value that is not a defined HostTimeout member is stored as 0 (Disabled), so
                // (HostTimeout)13 stores 0. Either way the register is flagged for writing.
                if(Array.IndexOf(Enum.GetValues(typeof(HostTimeout)), value) != -1)
                {
                    SystemParameters[GatewayLCDParameters.PARAMETER_LCD_GW_MODBUS_TIMEOUT] = (ushort)value;
                }
                else
                {
                    SystemParameters[GatewayLCDParameters.PARAMETER_LCD_GW_MODBUS_TIMEOUT] = 0;
                }

                SystemParametersToWrite[GatewayLCDParameters.PARAMETER_LCD_GW_MODBUS_TIMEOUT] = true;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set the outputs to trip on host link failure.
        /// </summary>
        public bool HostLinkFailure
        {
            get
            {
                // The register is a set of DefaultOutputConditions flags; a null register has none
                // set.
                return ((DefaultOutputConditions)(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] ?? 0)).HasFlag(DefaultOutputConditions.HostLinkFail);
            }
            set
            {
                SetDefaultOutParams(DefaultOutputConditions.HostLinkFail, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set the outputs to trip on node dropout.
        /// </summary>
        public bool NodeLinkFailure
        {
            get
            {
                return ((DefaultOutputConditions)(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] ?? 0)).HasFlag(DefaultOutputConditions.NodeLinkFail);
            }
            set
            {
                SetDefaultOutParams(DefaultOutputConditions.NodeLinkFail, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set outputs to trip when we can't communicate with the gateway.
        /// </summary>
        public bool GatewayLinkFailure
        {
            get
            {
                return ((DefaultOutputConditions)(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] ?? 0)).HasFlag(DefaultOutputConditions.GatewayLinkFail);
            }
            set
            {
                SetDefaultOutParams(DefaultOutputConditions.GatewayLinkFail, value);
                OnPropertyChanged();
            }
        }

        public bool PowerUp
        {
            get
            {
                return ((DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] ?? 0) & 0x01) == 0x01;
            }
            set
            {
                SetDefaultOutParams(DefaultOutputConditions.PowerUp, value);
                OnPropertyChanged();
            }
        }

        public bool OutOfSync
        {
            get
            {
                return ((DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] ?? 0) & 0x02) == 0x02;
            }
            set
            {
                SetDefaultOutParams(DefaultOutputConditions.OutOfSync, value);
                OnPropertyChanged();
            }
        }
        #endregion

        #region Auto-Recovery Properties

        /// <summary>
        /// Returns or sets the auto-recovery state
        /// </summary>
        public bool AutoRecovery
        {
            get
            {
                return ((SystemParameters[GatewayLCDParameters.PARAMETER_LCD_GW_ERROR_RECOVERY] ?? 0) & 0x01) == 0x01;
            }
            set
            {
                if (value)
                {
                    // Only bit 0 is changed and the other bits of the register are kept. Example:
                    // 0x06 becomes 0x07 when set, and 0x07 becomes 0x06 when cleared.
                    SystemParameters[GatewayLCDParameters.PARAMETER_LCD_GW_ERROR_RECOVERY] = (ushort)((SystemParameters[GatewayLCDParameters.PARAMETER_LCD_GW_ERROR_RECOVERY] ?? 0) | 0x01);
                }
                else
                {
                    SystemParameters[GatewayLCDParameters.PARAMETER_LCD_GW_ERROR_RECOVERY] = (ushort)((SystemParameters[GatewayLCDParameters.PARAMETER_LCD_GW_ERROR_RECOVERY] ?? 0) & ~0x01);
                }

                SystemParametersToWrite[GatewayLCDParameters.PARAMETER_LCD_GW_ERROR_RECOVERY] = true;

                OnPropertyChanged();
            }
        }

        #endregion

        #region Timing Properties

        /// <summary>
        /// This register sets the amount of continuous time between node communications before the gateway 
        /// declares the node as lost. Must be at least 2 seconds and no more than 2000 seconds.
        /// </summary>
        public ushort NodeHeartbeat
        {
            // Registers are in 0.0625s "units".
            get
            {
                // A null register reads as 0.
                return (ushort)(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_HEART_BEAT_NODE_INTERVAL] ?? 0);
            }
            set
            {
                DeviceParameters[GatewaySystemParameters.SYSTEM_GW_HEART_BEAT_NODE_INTERVAL] = value;
                DeviceParametersToWrite[GatewaySystemParameters.SYSTEM_GW_HEART_BEAT_NODE_INTERVAL] = true;

                // Recomputes the gateway heartbeat from this value, the miss count and the TDMA
                // retry count, so the three stay consistent.
                SetHeartBeat();

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This register sets the amount of continuous time between gateway transmissions to the node before the 
        /// gateway declares itself lost. Calculated by summing the TDMA period times two with the gateway and 
        /// node heartbeats and this track time.
        ///
        /// Register is in 0.0625s "units".
        /// </summary>
        private ushort GatewayHeartbeat
        {
            get
            {
                return (ushort)(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_HEART_BEAT_GATEWAY_INTERVAL] ?? 0);
            }
            set
            {
                DeviceParameters[GatewaySystemParameters.SYSTEM_GW_HEART_BEAT_GATEWAY_INTERVAL] = value;
                DeviceParametersToWrite[GatewaySystemParameters.SYSTEM_GW_HEART_BEAT_GATEWAY_INTERVAL] = true;

                // HeartbeatTimeout is derived from this register.
                OnPropertyChanged("HeartbeatTimeout");
            }
        }

        /// <summary>
        /// Returns or sets the node heartbeat time in a nicer format.
        /// </summary>
        public TimeSpan NodeHeartBeatTimeSpan
        {
            get
            {
                // Each unit is 62.5 ms and a millisecond is 10000 ticks. Example: 32 units gives
                // 2000 ms, that is 2 s.
                return new TimeSpan((long)(this.NodeHeartbeat * 62.5 * 10000));
            }
            set
            {
                var ushortVal = IOPoint.UshortToTimeSpanWithDirection(NodeHeartbeat, value);

                // A null result stores 0. The NodeHeartbeat setter flags the register and
                // recomputes the gateway heartbeat.
                NodeHeartbeat = ushortVal ?? 0;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the heartbeat timeout value in a customized format.
        /// </summary>
        public string HeartbeatTimeout
        {
            get
            {
                // Shows twice the gateway heartbeat at 0.0625 s per unit, in ticks of 100 ns.
                // Example: 80 units gives 10 s, shown as "00:00:10.000".
                TimeSpan timeoutSpan = new TimeSpan(Convert.ToInt64(0.0625 * (double)(GatewayHeartbeat * 2) * 10000000));

                return timeoutSpan.ToString(@"hh\:mm\:ss\.fff");
            }
        }

        /// <summary>
        /// Returns or sets the variable that stores the node heartbeat misses.
        /// </summary>
        int? _Misses;
        public int NodeHeartbeatMisses
        {
            get
            {
                return _Misses ?? 0;
            }
            set
            {
                // Clamped to 0-65535 before the gateway heartbeat is recomputed from it.
                if (value < 0) { value = 0; }
                if (value > UInt16.MaxValue) { value = UInt16.MaxValue; }

                _Misses = value;

                SetHeartBeat();

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns or sets RXPRI polling interval as a specific enumeration.
        /// </summary>
        public PollingIntervals PollingInterval
        {
            get
            {
                return (PollingIntervals)(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_POLLING_CODE] ?? 0);
            }
            set
            {
                DeviceParameters[GatewaySystemParameters.SYSTEM_GW_POLLING_CODE] = (ushort)value;
                DeviceParametersToWrite[GatewaySystemParameters.SYSTEM_GW_POLLING_CODE] = true;

                OnPropertyChanged();
                // Both times are scaled by the polling interval, so bound screens must re-read
                // them.
                OnPropertyChanged("RelinkTime");
                OnPropertyChanged("TimeoutTime");
            }
        }

        #endregion

        #region TDMA Behavior Properties

        public TDMASettings TDMA
        {
            get
            {
                return (TDMASettings)(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_RF_TIMING_CTL] ?? 0);
            }
            set
            {
                DeviceParameters[GatewaySystemParameters.SYSTEM_GW_RF_TIMING_CTL] = Convert.ToUInt16(value);
                DeviceParametersToWrite[GatewaySystemParameters.SYSTEM_GW_RF_TIMING_CTL] = true;

                OnPropertyChanged();
                // The low four bits of the TDMA value are the retry exponent used in the gateway
                // heartbeat.
                SetHeartBeat();
            }
        }

        public TDMAType TDMABehavior
        {
            get
            {
                return (TDMAType)(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DYNAMIC_TDMA] ?? 0);
            }
            set
            {
                DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DYNAMIC_TDMA] = Convert.ToUInt16(value);
                DeviceParametersToWrite[GatewaySystemParameters.SYSTEM_GW_DYNAMIC_TDMA] = true;

                OnPropertyChanged();
            }
        }

        #endregion

        #region Link Loss Recovery Properties

        /// <summary>
        /// Good Message Counter (GMC).This register holds the current count of 
        /// GOOD messages received in a row from the node. Register defaults to 2 and 
        /// can be changed by changing the GOOD message count value. When the count 
        /// equals this register value, the node is declared back in and the per node
        /// outputs fall into line.The good message count value can be from 2 
        /// to 255 GOOD messages in a row.
        /// </summary>
        public string RelinkTime
        {
            get 
            { 
                // Good-message count times the polling interval.
                return NiceTimeRepresentation(RelinkCount); 
            }
        }

        /// <summary>
        /// Good Message Counter (GMC).This register holds the current count of 
        /// GOOD messages received in a row from the node. Register defaults to 2 and 
        /// can be changed by changing the GOOD message count value. When the count 
        /// equals this register value, the node is declared back in and the per node
        /// outputs fall into line.The good message count value can be from 2 
        /// to 255 GOOD messages in a row.
        /// </summary>
        public ushort RelinkCount
        {
            get 
            { 
                return (ushort)(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_VALID_MSG_COUNT] ?? 0);
            }
            set
            {
                if (value >= 0 && value <= UInt16.MaxValue)
                {
                    DeviceParameters[GatewaySystemParameters.SYSTEM_GW_VALID_MSG_COUNT] = value;
                    DeviceParametersToWrite[GatewaySystemParameters.SYSTEM_GW_VALID_MSG_COUNT] = true;

                    OnPropertyChanged();
                    OnPropertyChanged("RelinkTime");
                }
            }
        }

        /// <summary>
        /// Bad Message Counter (BMC). This register holds the current count of BAD 
        /// messages received. Register defaults to 128 and can be changed by changing 
        /// the BAD message count register.When the count reaches this value, the 
        /// gateway declares the node lost and applies the per node outputs if any. 
        /// This value can be from 2 to 255 BAD messages.
        /// </summary>
        public string TimeoutTime
        {
            get 
            { 
                // Bad-message count times the polling interval.
                return NiceTimeRepresentation(Convert.ToUInt16(MaxBadCount)); 
            }
        }

        /// <summary>
        /// Maximum bad messages required to trip the outputs
        /// </summary>
        public byte MaxBadCount
        {
            get
            {
                // A stored value above 255 makes Convert.ToByte throw OverflowException.
                return Convert.ToByte(DeviceParameters[GatewaySystemParameters.SYSTEM_GW_MAX_FAIL_COUNT] ?? 0);
            }
            set
            {
                DeviceParameters[GatewaySystemParameters.SYSTEM_GW_MAX_FAIL_COUNT] = Convert.ToUInt16(value);
                DeviceParametersToWrite[GatewaySystemParameters.SYSTEM_GW_MAX_FAIL_COUNT] = true;

                OnPropertyChanged();
                OnPropertyChanged("TimeoutTime");
            }
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Notify all binding properties.
        /// </summary>
        public override void NotifyAll()
        {
            // Derives the miss count from the registers first. It writes the field directly, so
            // SetHeartBeat does not run and nothing is flagged for writing.
            GetHeartBeatMisses();

            OnPropertyChanged(nameof(AutoRecovery));
            OnPropertyChanged(nameof(NodeHeartbeat));
            // Private, but the event is still raised by name.
            OnPropertyChanged(nameof(GatewayHeartbeat));
            OnPropertyChanged(nameof(NodeHeartBeatTimeSpan));
            OnPropertyChanged(nameof(HeartbeatTimeout));
            OnPropertyChanged(nameof(NodeHeartbeatMisses));
            OnPropertyChanged(nameof(PollingInterval));
            OnPropertyChanged(nameof(TDMA));
            OnPropertyChanged(nameof(TDMABehavior));
            OnPropertyChanged(nameof(RelinkTime));
            OnPropertyChanged(nameof(RelinkCount));
            OnPropertyChanged(nameof(TimeoutTime));
            OnPropertyChanged(nameof(MaxBadCount));
            OnPropertyChanged(nameof(HostTimeoutValue));
            OnPropertyChanged(nameof(OutOfSync));
            OnPropertyChanged(nameof(PowerUp));
            OnPropertyChanged(nameof(GatewayLinkFailure));
            OnPropertyChanged(nameof(NodeLinkFailure));
            OnPropertyChanged(nameof(HostLinkFailure));

            // Raises the change for Name.
            base.NotifyAll();
        }

        #endregion


        #region Properties

        /// <summary>
        /// This device's default name
        /// </summary>
        public static string DefaultName { get { return "DX80 GATEWAY"; } }

        /// <summary>
        /// Parameter list that is configured for the gateway for the Gateway's device parameters
        /// (i.e. things that don't have an LCD screen daisychain)
        /// </summary>
        public Dictionary<GatewaySystemParameters, ushort?> DeviceParameters { get; private set; }

        /// <summary>
        /// Flags whether the parameter needs updated to the Gateway
        /// </summary>
        public Dictionary<GatewaySystemParameters, bool> DeviceParametersToWrite { get; private set; }

        /// <summary>
        /// Parameter list that is configured for the gateway for the Gateway's LCD parameters
        /// (i.e. things that do have an LCD screen daisychain)
        /// </summary>
        public Dictionary<GatewayLCDParameters, ushort?> SystemParameters { get; private set; }

        /// <summary>
        /// Flags whether the parameter needs updated to the Gateway
        /// </summary>
        public Dictionary<GatewayLCDParameters, bool> SystemParametersToWrite { get; private set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the default output parameters. Used internally as a set-abstraction.
        /// </summary>
        /// <param name="theCond"></param>
        /// <param name="theVal"></param>
        private void SetDefaultOutParams(DefaultOutputConditions theCond, bool theVal)
        {
            if (theVal)
            {
                // OR sets only this condition's bits, and the AND with the complement below clears
                // only them, leaving the other conditions as they were.
                DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] = (ushort)((DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] ?? 0) | ((UInt16)theCond));
            }
            else
            {
                DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] = (ushort)((DeviceParameters[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] ?? 0) & ~((UInt16)theCond));
            }

            // Flagged even when the value did not change.
            DeviceParametersToWrite[GatewaySystemParameters.SYSTEM_GW_DEFAULTS_ENABLE] = true;
        }

        /// <summary>
        /// Takes the system miss count and returns it as nice time string.
        /// Used internally as a function-collection for the relink time, and all
        /// heartbeat properties.
        /// </summary>
        /// <param name="missCount">The counter to convert to readable</param>
        /// <returns></returns>
        private string NiceTimeRepresentation(ushort missCount)
        {
            // The text returned for the current polling interval must parse as a double and is
            // taken as seconds. double.Parse reads it with the current culture and throws
            // FormatException otherwise. Example: 0.5 with a count of 4 gives "00:00:02.000".
            var fVal = double.Parse(global::Device.Utilities.GetDescriptionFromEnumValue(PollingInterval));

            TimeSpan tsRelinkSpan = new TimeSpan(Convert.ToInt64(fVal * missCount * 10000000));

            return tsRelinkSpan.ToString(@"hh\:mm\:ss\.fff");
        }

        /// <summary>
        /// This attempts to get the node heartbeat-misses value via the supplied
        /// registers
        /// </summary>
        private void GetHeartBeatMisses()
        {
            // Reverses SetHeartBeat: misses = (gateway heartbeat - node heartbeat - window offset)
            // / 2^retries, with the retries taken from the low four bits of TDMA. Example: gateway
            // 108, node 80, offset 16 and retries 2 give (108 - 80 - 16) / 4 = 3.
            byte retryCount = (byte)((byte)TDMA & 0x0f);
            ushort windowOffset = 0;

            // Normal mode windows
            if (NodeHeartbeat >= 80)
            {
                // Offset of 16 units once the node heartbeat reaches 80 units (5 s), as in SetHeartBeat.
                windowOffset = 16;
            }
            else
            {
                windowOffset = 0;
            }

            _Misses = (int)((GatewayHeartbeat - NodeHeartbeat - windowOffset) / Math.Pow(2, retryCount));
        }

        /// <summary>
        /// This attempts to set the three heartbeat properties based off
        /// variable inputs.
        /// </summary>
        private void SetHeartBeat()
        {
            ushort windowOffset = 0;

            // Normal mode windows
            if (NodeHeartbeat >= 80)
            {
                // Offset of 16 units once the node heartbeat reaches 80 units (5 s).
                windowOffset = 16;
            }
            else
            {
                windowOffset = 0;
            }

            int retryCount = (byte)TDMA & 0x0f;

            // Gateway heartbeat = 2^retries × misses + offset + node heartbeat. Example: node 80,
            // offset 16, retries 2 and misses 3 give 4 × 3 + 16 + 80 = 108.
            double doubleVal = (Math.Pow(2, retryCount) * NodeHeartbeatMisses) + windowOffset + NodeHeartbeat;

            // A sum above 65535 makes Convert.ToUInt16 throw OverflowException. The setter flags
            // the register for writing and notifies HeartbeatTimeout.
            GatewayHeartbeat = Convert.ToUInt16(doubleVal);
        }

        #endregion

        #region Other Actions

        /// <summary>
        /// Copies pertinent and visible data from another Gateway
        /// onto this object.
        /// </summary>
        public void ShallowCopy(Gateway copyFrom)
        {
            // The Name setter flags the copied name for writing.
            this.Name = copyFrom.Name;

            foreach (GatewaySystemParameters enumVal in Enum.GetValues(typeof(GatewaySystemParameters)))
            {
                // Keys this object lacks are skipped, and keys the source lacks are cleared and
                // unflagged. Every copied value is flagged for writing, even if it is equal.
                if (this.DeviceParameters.ContainsKey(enumVal))
                {
                    if (copyFrom.DeviceParameters.ContainsKey(enumVal))
                    {
                        this.DeviceParameters[enumVal] = copyFrom.DeviceParameters[enumVal];
                        this.DeviceParametersToWrite[enumVal] = true;
                    }
                    else
                    {
                        this.DeviceParameters[enumVal] = null;
                        this.DeviceParametersToWrite[enumVal] = false;
                    }
                }
            }

            foreach (GatewayLCDParameters enumVal in Enum.GetValues(typeof(GatewayLCDParameters)))
            {
                if (this.SystemParameters.ContainsKey(enumVal))
                {
                    if (copyFrom.SystemParameters.ContainsKey(enumVal))
                    {
                        this.SystemParameters[enumVal] = copyFrom.SystemParameters[enumVal];
                        this.SystemParametersToWrite[enumVal] = true;
                    }
                    else
                    {
                        this.SystemParameters[enumVal] = null;
                        this.SystemParametersToWrite[enumVal] = false;
                    }
                }
            }

            // Only the first six inputs (1-6) and outputs (9-14) are copied; the others keep their
            // current settings.
            for (int i = 0; i < 6; i++)
            {
                InputPoints[i].ShallowCopy(copyFrom.InputPoints[i]);
                OutputPoints[i].ShallowCopy(copyFrom.OutputPoints[i]);
            }

            // Also re-derives the miss count from the copied registers.
            NotifyAll();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns if anything is set "in use" for this gateway
        /// </summary>
        public override bool InUse
        {
            get
            {
                // Here the unused name is DefaultName, not "NONE". The gateway is in use if the
                // name differs, any point is in use, or any register holds a value, even 0.
                bool result = Name != DefaultName;

                if (!result)
                {
                    List<IOPoint> listIOPoints = new List<IOPoint>();
                    listIOPoints.AddRange(InputPoints);
                    listIOPoints.AddRange(OutputPoints);

                    var listInUse = from x in listIOPoints
                                    where x.InUse
                                    select x;

                    List<ushort?> listDevParams = new List<ushort?>();
                    listDevParams.AddRange(DeviceParameters.Values);
                    listDevParams.AddRange(SystemParameters.Values);

                    var listInUse1 = from x in listDevParams
                                     where x != null
                                     select x;

                    result = (listInUse != null && listInUse.ToList().Count != 0) || (listInUse1 != null && listInUse1.ToList().Count != 0);
                }
                return result;
            }
        }

        /// <summary>
        /// Resets this object to default values.
        /// </summary>
        public override void Clear()
        {
            // base.Clear resets the name and points and then calls NotifyAll, which is this
            // override. Screens are therefore notified with the old registers before they are
            // cleared, and again at the end.
            base.Clear();

            foreach (GatewaySystemParameters enumVal in Enum.GetValues(typeof(GatewaySystemParameters)))
            {
                // Indexer assignment adds absent keys, so after Clear both maps hold an entry for
                // every member, including the three LCD parameters removed in the constructor.
                DeviceParameters[enumVal] = null;
                DeviceParametersToWrite[enumVal] = false;
            }

            foreach (GatewayLCDParameters enumVal in Enum.GetValues(typeof(GatewayLCDParameters)))
            {
                SystemParameters[enumVal] = null;
                SystemParametersToWrite[enumVal] = false;
            }

            // With the registers null, this runs SetHeartBeat and stores 0 in the gateway
            // heartbeat register, flagged for writing.
            NodeHeartbeatMisses = 0;

            // Replaces the "NONE" set by base.Clear. WriteName is cleared afterwards because the
            // setter sets it.
            this.Name = DefaultName;
            this.WriteName = false;

            // The setter above stored 0; null reads the same.
            this._Misses = null;

            NotifyAll();
        }
        #endregion

        #region Enumerations

        /// <summary>
        /// These are register codes, not seconds, and each Description is the delay shown as mm:ss.
        /// Example: code 5 is "00:16".
        /// </summary>
        public enum HostTimeout : byte
        {
            [Description("Disabled")]
            Disabled = 00,
            [Description("00:01")]
            oneSecond = 01,
            [Description("00:02")]
            twoSecond = 02,
            [Description("00:04")]
            fourSecond = 03,
            [Description("00:08")]
            eightSecond = 04,
            [Description("00:16")]
            sixteenSecond = 05,
            [Description("00:32")]
            thirtytwoSecond = 06,
            [Description("01:04")]
            sixtyFourSecond = 07,
            [Description("02:08")]
            onetwentyeightSecond = 08,
            [Description("04:16")]
            twofiftysixSecond = 09,
            [Description("05:32")]
            fivetwelveSecond = 10,
            [Description("17:04")]
            tentwentyfourSecond = 11,
            [Description("34:08")]
            twentyfortyeightSecond = 12
        }

        #endregion
    }
}
