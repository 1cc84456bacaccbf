/*
 * Models one output point of a device by holding its configuration in the EEPROMData and
 * EEPROMDataToWrite dictionaries it inherits from IOPoint, both keyed by
 * IOExtendedControlParameters. Output's own indexer is the single way in: it ignores keys that are
 * not in the dictionary, and it sets the write flag for each key according to whether the new
 * value is null. The typed properties (Units, DefaultValue, HoldLastState, PulseWidth, Threshold
 * and others) read and write through that indexer, then raise OnPropertyChanged for themselves and
 * for any property that shares the same slot or depends on it. DefaultValue converts between
 * engineering units and the raw 0–65535 range through EEPROMToUnits and UnitsToEEPROM, and it
 * reserves 0xFFFF in the DEFAULT_OUTPUT_VALUE slot for HoldLastState. The constructor removes
 * parameters that outputs do not support, so later reads of those keys return null and later
 * writes are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DX80
{
    /// <summary>
    /// Members without explicit values are numbered from 0, so Raw is 0, FourTo20ma is 5, None is
    /// 12 and V100 is 16; the Units getter casts the stored byte back to this enum using these
    /// numbers.
    /// </summary>
    public enum OutputUnits
    {
        Raw,
        Discrete,
        ZeroTo10V,
        ZeroTo10VSignedAnalog,
        ZeroTo10VUnsignedAnalog,
        FourTo20ma,
        FourTo20maSignedAnalogA,
        FourTo20maSignedAnalogB,
        FourTo20maUnsignedAnalog,
        ZeroTo20ma,
        ZeroTo20maSignedAnalog,
        ZeroTo20maUnsignedAnalog,
        None,
        ma420drive,
        ma4conserve,
        ma0conserve,
        V100,
        /// <summary>
        /// These aliases reuse existing values, so for example ma420 and FourTo20ma are the same
        /// value and take the same conversion branch.
        /// </summary>
        ma20 = ZeroTo20ma,
        ma420 = FourTo20ma,
        V10 = ZeroTo10V,
    }
    /// <summary>
    /// Conditions combine by bitwise OR; for example, PowerUp together with HostLinkFail gives
    /// 0x0009.
    /// </summary>
    [Flags]
    public enum DefaultOutputConditions : ushort
    {
        None = 0,
        PowerUp = 0x0001,
        OutOfSync = 0x0002,
        NodeLinkFail = 0x0004,
        HostLinkFail = 0x0008,
        GatewayLinkFail = 0x0010,
    }
    /// <summary>
    /// For numbered IO points, each read code equals its write code plus 0x20; for example,
    /// WriteIO01 0x81 pairs with ReadIO01 0xA1.
    /// </summary>
    public enum ExtendedControlCodes : byte
    {
        SiteSurvey = 0x20,
        WriteIO01 = 0x81,
        WriteIO02 = 0x82,
        WriteIO03 = 0x83,
        WriteIO04 = 0x84,
        WriteIO05 = 0x85,
        WriteIO06 = 0x86,
        /// <summary>
        /// The IO numbers skip 07 and 08 because codes 0x87/0x88 and 0xA7/0xA8 belong to the serial
        /// device members further down.
        /// </summary>
        WriteIO09 = 0x89,
        WriteIO10 = 0x8A,
        WriteIO11 = 0x8B,
        WriteIO12 = 0x8C,
        WriteIO13 = 0x8D,
        WriteIO14 = 0x8E,
        ReadIO01 = 0xA1,
        ReadIO02 = 0xA2,
        ReadIO03 = 0xA3,
        ReadIO04 = 0xA4,
        ReadIO05 = 0xA5,
        ReadIO06 = 0xA6,
        ReadIO09 = 0xA9,
        ReadIO10 = 0xAA,
        ReadIO11 = 0xAB,
        ReadIO12 = 0xAC,
        ReadIO13 = 0xAD,
        ReadIO14 = 0xAE,
        SerialWriteDevice1 = 0x87,
        SerialWriteDevice2 = 0x88,
        SerialReadDevice1 = 0xA7,
        SerialReadDevice2 = 0xA8,
        WriteCounterLowByte = 0x8F,
        WriteCounterHighByte = 0x90,
        WriteDevice = 0x91,
        WriteNodeSystemParameter = 0x92,
        WriteGatewaySystemParameter=0x93,
        WriteGatewayLCDParameter = 0x94,
        ReadReserved1 = 0xAF,
        ReadManufacturingInformation = 0xB0,
        ReadDevice = 0xB1,
        ReadNodeSystemParameter = 0xB2,
        ReadGatewaySystemParameter= 0xB3,
        ReadGatewayLCDParameter = 0xB4,
        ResetDevice = 0x10,
        ResetDeviceSystemParameters = 0x20,
        ResetDeviceIOToDefault = 0x30,
        ClearDeviceIOMapping = 0x70,
    }

    /// <summary>
    /// Contains the parameters that determine the behavior of the IO output.
    /// </summary>
    public enum IOExtendedControlParameters : byte
    {
        FAST_SAMPLE = 0,
        ENABLE_FLAG = 1,
        IO_TYPE = 2,
        SAMPLE_INTERVAL = 3,
        REPORT_INTERVAL = 4,
        WARMUP_TIME = 5,
        DEMOD_RISING = 6,
        DEMOD_FALLING = 7,
        THRESHOLD = 8,
        HYSTERESIS = 9,
        PULSE_WIDTH = 10,
        SWITCH_POWER_VOLTAGE = 11,
        UNITS = 12,
        POWER_SUPPLY_NUMBER = 13,
        REPORT_TYPE = 14,
        DELTA = 15,
        INVERT_FLAG = 16,
        DEFAULT_OUTPUT_VALUE = 17,
        FILTER_SCALE = 18, //reserved
        BACKGROUND_THRESHOLD = 20,
        BACKGROUND_SCALE = 21,
        SERIAL_CONFIG = 22,
        MISCELLANEOUS = 23,
        COUNTER_ENABLE = 24,
        DATA_CODE = 25,
        INTERNAL_OUTPUT_MAP = 26,
        RESERVED = 27,
        IO_CONFIG = 28,
        ANALOG_CONFIG = 29,
    }

    /// <summary>
    /// Contains the bit settings to set the digital output power supply.
    /// </summary>
    public enum BoostPowerSetting : byte
    {
        /// <summary>
        /// The Description attribute holds the voltage label, and the byte codes fall as the
        /// voltage rises, from 0xFF for 0V down to 0x03 for 24V.
        /// </summary>
        [System.ComponentModel.Description("0V")]
        off = 0xFF,
        [System.ComponentModel.Description("5V")]
        five = 0xCC,
        [System.ComponentModel.Description("7V")]
        seven = 0x7D,
        [System.ComponentModel.Description("10V")]
        ten = 0x45,
        [System.ComponentModel.Description("12V")]
        twelve = 0x37,
        [System.ComponentModel.Description("15V")]
        fifteen = 0x20,
        [System.ComponentModel.Description("20V")]
        twenty = 0x0C,
        [System.ComponentModel.Description("24V")]
        twentyfour = 0x03,
    }

    /// <summary>
    /// All configuration lives in the inherited EEPROM dictionaries, so Output keeps no fields of
    /// its own.
    /// </summary>
    public class Output : IOPoint
    {
        /// <summary>
        /// Wraps the IOTypeAsByte ensuring that no undefined values are used.
        /// </summary>
        public byte IOTypeAsByteFiltered
        {
            get
            {
                // When the base value is null, the fixed fallback 96 is returned, so callers
                // always receive a byte.
                if (IOTypeAsByte == null) return 96;
                else return (byte)IOTypeAsByte;
            }
            set
            {
                IOTypeAsByte = value;
                OnPropertyChanged("IOTypeAsByteFiltered");
            }
        }

        /// <summary>
        /// Abstraction for the Output Unit setting.
        /// </summary>
        public virtual OutputUnits Units
        {
            get
            {
                // A missing or null UNITS slot reads as 0, which is Raw, and the stored ushort is
                // cut to its low byte before the cast; for example, a stored 5 reads as
                // FourTo20ma.
                return (OutputUnits)(byte)(this[IOExtendedControlParameters.UNITS] ?? 0);
            }
            set
            {
                // The linear scan rejects undefined values such as (OutputUnits)99; nothing is
                // stored in that case, but the notifications below are still raised.
                bool isvalid = (from x in Enum.GetValues(typeof(OutputUnits)).Cast<OutputUnits>() where x == value select x).ToList().Count != 0;
                if (isvalid)
                {
                    this[IOExtendedControlParameters.UNITS] = (ushort)(byte)value;
                    // None is first stored as 12 and then replaced with null, which the indexer
                    // records as not to be written; after that, the getter above reads the null
                    // slot back as Raw.
                    if (value == OutputUnits.None)
                    {
                        this[IOExtendedControlParameters.UNITS] = null;
                    }
                }
                OnPropertyChanged("Units");
                // DefaultValue is converted using Units, so changing the units changes its
                // displayed value even though the stored raw value stays the same.
                OnPropertyChanged("DefaultValue");
                OnPropertyChanged("StartScale");
                OnPropertyChanged("FullScale");

            }
        }

        /// <summary>
        /// Abstraction for the default output conditions/value.
        /// </summary>
        public decimal DefaultValue
        {
            get
            {
                decimal tmpout = 0;
                // While HoldLastState is true, the slot holds the 0xFFFF marker rather than a real
                // value, so 0 is reported instead of converting it.
                if (HoldLastState == false)
                {
                    // For example, with FourTo20ma units a stored 32768 gives 16 * (32768 / 65535)
                    // + 4, about 12.0002.
                    tmpout = EEPROMToUnits(this[IOExtendedControlParameters.DEFAULT_OUTPUT_VALUE], Units);
                }
                return tmpout;
            }
            set
            {
                // UnitsToEEPROM returns null only when the units are None, and that case is stored
                // as 0; for example, 12 under FourTo20ma gives (8 / 16) * 65535 = 32767.5, which
                // Convert.ToUInt16 rounds to the even value 32768.
                ushort val = UnitsToEEPROM(value, Units) ?? 0;
                // A full-scale value, such as 10 under ZeroTo10V, converts to 65535, so it is
                // stored as 65534 to keep it from being read back as HoldLastState.
                if (val == ushort.MaxValue) val--; //Because 0xFFFF is needed as a placeholder, remap value
                // Writing any default value here replaces the 0xFFFF marker, which turns
                // HoldLastState off.
                this[IOExtendedControlParameters.DEFAULT_OUTPUT_VALUE] = val;
                OnPropertyChanged("DefaultValue");
                OnPropertyChanged("HoldLastState");
            }
        }

        /// <summary>
        /// Holds the bool interpretation of the default value.
        /// </summary>
        public bool HoldLastState
        {
            get
            {
                // A null or missing slot compares unequal, so it reads as false.
                return this[IOExtendedControlParameters.DEFAULT_OUTPUT_VALUE] == (ushort)0xFFFF; //placeholder value set for boolean HoldLastState.
            }
            set
            {
                if (value == true)
                {
                    this[IOExtendedControlParameters.DEFAULT_OUTPUT_VALUE] = (ushort)0xFFFF;
                }
                else
                {
                    // Clearing the flag stores 0, which discards whatever default value was set
                    // before the flag was turned on.
                    this[IOExtendedControlParameters.DEFAULT_OUTPUT_VALUE] = (ushort)0;
                }
                OnPropertyChanged("HoldLastState");
                OnPropertyChanged("DefaultValue");

            }
        }


        /// <summary>
        /// Abstraction for setting the digital output pulse width.
        /// </summary>
        public ushort PulseWidth
        {
            get
            {
                return this[IOExtendedControlParameters.PULSE_WIDTH] ?? 0;
            }

            set
            {

                    byte pw = 0xFF;
                    // Values above 255 are stored as 0xFF; for example, 300 becomes 255, so the
                    // slot always holds a value that fits in one byte.
                    if (value <= 255)
                    {
                        pw = Convert.ToByte(value);
                    }

                    this[IOExtendedControlParameters.PULSE_WIDTH] = (ushort)pw;
                    OnPropertyChanged("PulseWidth");
                    
            }

        }

        /// <summary>
        /// Abstraction for setting the digital output pulse width, using TimeSpans.
        /// </summary>
        public TimeSpan PulseWidthTimeSpan
        {
            get
            {
                // Each PulseWidth step is 62.5 ms; for example, 4 gives 250 ms, and the maximum of
                // 255 gives 15937.5 ms.
                return new TimeSpan((long)((62.5 * PulseWidth) * TimeSpan.TicksPerMillisecond));
            }

            set
            {
                // Requests longer than 255 steps are capped at 15937.5 ms, which is 159375000
                // ticks.
                if (value.TotalMilliseconds > 15937.5) value = new TimeSpan(159375000L);
                // The conversion is handed to the inherited UshortToTimeSpanWithDirection together
                // with the current width; a null result becomes 0, and Convert.ToByte throws
                // OverflowException for any result above 255.
                PulseWidth = Convert.ToByte(UshortToTimeSpanWithDirection(PulseWidth, value) ?? 0);
                OnPropertyChanged("PulseWidthTimeSpan");
            }
        }
        /// <summary>
        /// Zero and Threshold share the THRESHOLD slot, so each setter notifies both; the getters
        /// return 0 in place of null, while setting null clears the slot's write flag.
        /// </summary>
        public ushort? Zero { get { return this[IOExtendedControlParameters.THRESHOLD] ?? 0; } set { this[IOExtendedControlParameters.THRESHOLD] = value; OnPropertyChanged("Zero"); OnPropertyChanged("Threshold"); } }
        public ushort? Threshold { get { return this[IOExtendedControlParameters.THRESHOLD] ?? 0; } set { this[IOExtendedControlParameters.THRESHOLD] = value; OnPropertyChanged("Threshold"); OnPropertyChanged("Zero"); } }
        /// <summary>
        /// Hysteresis and Span both read and write the HYSTERESIS slot.
        /// </summary>
        public ushort? Hysteresis { get { return this[IOExtendedControlParameters.HYSTERESIS] ?? 0; } set { this[IOExtendedControlParameters.HYSTERESIS] = value; OnPropertyChanged("Hysteresis"); OnPropertyChanged("Span"); } }
        public ushort? Span { get { return this[IOExtendedControlParameters.HYSTERESIS] ?? 0; } set { this[IOExtendedControlParameters.HYSTERESIS] = value; OnPropertyChanged("Span"); OnPropertyChanged("Hysteresis"); } }

        /// <summary>
        /// FlashPattern is stored in the REPORT_INTERVAL slot.
        /// </summary>
        public ushort FlashPattern { get { return this[IOExtendedControlParameters.REPORT_INTERVAL] ?? 0; } set { this[IOExtendedControlParameters.REPORT_INTERVAL] = value; OnPropertyChanged("FlashPattern"); } }

        /// <summary>
        /// An abstraction to generalize the selection of an EEPROMLocation.
        /// </summary>
        /// <param name="index">The EEPROMLocation to be selected</param>
        /// <returns>The value in the selected EEPROMLocation</returns>
        public new ushort? this[IOExtendedControlParameters index]
        {
            // This indexer hides the base indexer; reading a key that is absent returns null
            // instead of throwing.
            get
            {
                ushort? val = null;
                if (this.EEPROMData.ContainsKey(index))
                {
                    val = EEPROMData[index];
                }
                return val;
            }
            set
            {
                // Writes are ignored for keys removed by ConstructorActions, and FAST_SAMPLE is
                // excluded here as well.
                if (this.EEPROMData.ContainsKey(index) && index != IOExtendedControlParameters.FAST_SAMPLE)
                {
                    if (index != IOExtendedControlParameters.UNITS)
                    {
                        EEPROMData[index] = value;
                        // A non-null value is marked for writing, while null stores null and
                        // clears the flag.
                        EEPROMDataToWrite[index] = (value != null);
                    }
                    else
                    {
                        if (index == IOExtendedControlParameters.UNITS)
                        {
                            if (value != null)
                            {
                                // The value is cut to its low byte and must then name a defined
                                // OutputUnits member; for example, 5 is accepted, while 300
                                // becomes 44, which is undefined, so 0 is stored and not marked
                                // for writing.
                                if (Array.IndexOf(Enum.GetValues(typeof(OutputUnits)), (OutputUnits)(byte)value) != -1)
                                {
                                    EEPROMData[index] = value;
                                    EEPROMDataToWrite[index] = true;
                                }
                                else
                                {
                                    EEPROMData[index] = 0;
                                    EEPROMDataToWrite[index] = false;

                                }
                            }
                            else
                            {
                                EEPROMData[index] = null;
                                EEPROMDataToWrite[index] = false;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the parameter is supported by the output.
        /// </summary>
        /// <param name="param">The parameter whose support will be checked</param>
        /// <returns>and boolean</returns>
        public bool ContainsKey(IOExtendedControlParameters param)
        {
            // The answer reflects the constructor's removals, so FAST_SAMPLE, RESERVED and
            // INTERNAL_OUTPUT_MAP always report false.
            return this.EEPROMData.ContainsKey(param);
        }


        /// <summary>
        /// An internal function for converting EEPROM values into the configured units.
        /// </summary>
        /// <param name="val">The EEPROM value</param>
        /// <param name="outunits">The units to be converted to</param>
        /// <returns></returns>
        private static decimal EEPROMToUnits(ushort? val, OutputUnits outunits)
        {
            decimal retval = 0;
            // 0 is returned when the units are None or the value is null.
            if (outunits != OutputUnits.None && val != null)
            {
                double tmpval = Convert.ToDouble(val);
                switch (outunits)
                {
                    case OutputUnits.Discrete:
                        // Any nonzero raw value reads as 1.
                        if (val > 0 && val != 1)
                        {
                            val = 1;
                        }
                        tmpval = Convert.ToDouble(val);
                        break;
                    case OutputUnits.ZeroTo10V:
                    case OutputUnits.ZeroTo10VSignedAnalog:
                    case OutputUnits.ZeroTo10VUnsignedAnalog:
                        // The full 16-bit range maps linearly onto 0–10 V; for example, 65535
                        // gives 10 and 32768 gives about 5.0001.
                        tmpval = 10 * (tmpval / 65535);
                        break;
                    case OutputUnits.FourTo20ma:
                    case OutputUnits.FourTo20maSignedAnalogA:
                    case OutputUnits.FourTo20maSignedAnalogB:
                    case OutputUnits.FourTo20maUnsignedAnalog:
                        // 0 maps to 4 mA and 65535 maps to 20 mA.
                        tmpval = 16 * (tmpval / 65535);
                        tmpval += 4;
                        break;
                    case OutputUnits.ZeroTo20ma:
                    case OutputUnits.ZeroTo20maSignedAnalog:
                    case OutputUnits.ZeroTo20maUnsignedAnalog:
                        tmpval = 20 * (tmpval / 65535);
                        break;
                    // Raw and the units without a case here, such as ma420drive and V100, return
                    // the number unchanged.
                    case OutputUnits.Raw:
                    default:
                        break;
                }
                retval = Convert.ToDecimal(tmpval);
            }
            return retval;
        }
        /// <summary>
        /// An internal function for converting unit values into EEPROM values.
        /// </summary>
        /// <param name="val">The unit value</param>
        /// <param name="outunits">The units being converted from</param>
        /// <returns></returns>
        private static ushort? UnitsToEEPROM(decimal val, OutputUnits outunits)
        {
            ushort? retval = null;
            // For None, null is returned and the caller decides what to store.
            if (outunits != OutputUnits.None)
            {
                ushort tmpval = 0;
                switch (outunits)
                {
                    case OutputUnits.Discrete:
                        // Positive values store 1 and negative values store 0.
                        if (val > 0 && val != 1)
                        {
                            val = 1;
                        }
                        else if (val < 0)
                        {
                            val = 0;
                        }
                        tmpval = Convert.ToUInt16(val);
                        break;
                    case OutputUnits.ZeroTo10V:
                    case OutputUnits.ZeroTo10VSignedAnalog:
                    case OutputUnits.ZeroTo10VUnsignedAnalog:
                        if (val > 10)
                        {
                            val = 10;
                        }
                        else if (val < 0)
                        {
                            val = 0;
                        }
                        // The value is clamped to 0–10 first; for example, 2.5 V gives 16383.75,
                        // which rounds to 16384.
                        tmpval = Convert.ToUInt16((val / 10) * 65535);
                        break;
                    case OutputUnits.FourTo20ma:
                    case OutputUnits.FourTo20maSignedAnalogA:
                    case OutputUnits.FourTo20maSignedAnalogB:
                    case OutputUnits.FourTo20maUnsignedAnalog:
                        if (val > 20)
                        {
                            val = 20;
                        }
                        else if (val < 4)
                        {
                            val = 4;
                        }
                        // Values below 4 mA are raised to 4 before scaling, so 4 mA stores 0 and
                        // 20 mA stores 65535.
                        tmpval = Convert.ToUInt16(((val - 4) / 16) * 65535);
                        break;
                    case OutputUnits.ZeroTo20ma:
                    case OutputUnits.ZeroTo20maSignedAnalog:
                    case OutputUnits.ZeroTo20maUnsignedAnalog:
                        if (val > 20)
                        {
                            val = 20;
                        }
                        else if (val < 0)
                        {
                            val = 0;
                        }
                        // For example, 10 mA gives 32767.5, which rounds to the even value 32768.
                        tmpval = Convert.ToUInt16((val / 20) * 65535);
                        break;
                    case OutputUnits.Raw:
                    default:
                        if (val > 65535)
                        {
                            val = 65535;
                        }
                        else if (val < 0)
                        {
                            val = 0;
                        }
                        // Clamping to 0–65535 keeps Convert.ToUInt16 in range, and halves round to
                        // even; for example, 1.5 becomes 2 and 2.5 becomes 2.
                        tmpval = Convert.ToUInt16(val);
                        break;
                }
                retval = tmpval;
            }
            return retval;
        }


        /// <summary>
        /// Generalization function for updating the property contents assocaited with EEPROM settings.
        /// </summary>
        public override void NotifyAll()
        {
            // The base notifications are raised first, then the properties that only Output
            // defines.
            base.NotifyAll();

            OnPropertyChanged("Span");
            OnPropertyChanged("FlashPattern");
            OnPropertyChanged("Hysteresis");
            OnPropertyChanged("Threshold");
            OnPropertyChanged("Zero");
            OnPropertyChanged("PulseWidthTimeSpan");
            OnPropertyChanged("PulseWidth");
            OnPropertyChanged("HoldLastState");
            OnPropertyChanged("DefaultValue");
            OnPropertyChanged("Units");
            OnPropertyChanged("IOTypeAsByteFiltered");

        }

        /// <summary>
        /// Copies from the given output into this output.
        /// </summary>
        /// <param name="copyFrom">The output that will be copied into this output.</param>
        public void ShallowCopy(Output copyFrom)
        {
            // The loop walks this output's SupportedFields; fields the source lacks are set to
            // null, which clears their write flags, and keys missing from EEPROMData are skipped
            // by the indexer.
            foreach (IOExtendedControlParameters ecp in SupportedFields)
            {
                if (copyFrom.SupportedFields.Contains(ecp))
                {
                    this[ecp] = copyFrom[ecp];
                }
                else
                {
                    this[ecp] = null;
                }
            }
            // Every binding is refreshed once after the whole copy, not once per field.
            NotifyAll();
        }


        /// <summary>
        /// Creates Output object with appropriate IO Mapping.
        /// </summary>
        /// <param name="id">The model id containing IO IO Mapping information</param>
        public Output(int id, int radioID) : base(id, radioID)
        {
            //Configure as a placeholder (for the sake of displaying it as such) if id is 15 or 16
            ConstructorActions(id);
        }

        private void ConstructorActions(int id)
        {
            // Only ids 15 and 16 set IsPlaceholder; every other id clears it.
            if (id == 15 || id == 16)
            {
                IsPlaceholder = true;
            }
            else
            {
                IsPlaceholder = false;
            }
            // Removing Unsupported Parameters:

            //Removing the speed parameter, it is not supported by outputs.
            this.EEPROMData.Remove(IOExtendedControlParameters.FAST_SAMPLE);

            //Removing the reserved and internal output map parameters.
            this.EEPROMData.Remove(IOExtendedControlParameters.RESERVED);
            // After removal the indexer reads these keys as null and ignores writes to them, so
            // outputs never report or send them.
            this.EEPROMData.Remove(IOExtendedControlParameters.INTERNAL_OUTPUT_MAP);
            // The write-flag dictionary has the same keys removed, so it stays aligned with
            // EEPROMData.
            this.EEPROMDataToWrite.Remove(IOExtendedControlParameters.FAST_SAMPLE);
            this.EEPROMDataToWrite.Remove(IOExtendedControlParameters.RESERVED);
            this.EEPROMDataToWrite.Remove(IOExtendedControlParameters.INTERNAL_OUTPUT_MAP);

        }
    }


}
