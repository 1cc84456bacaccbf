/*
 * Wraps one input point's configuration, held as a table of raw 16-bit register values keyed by
 * parameter, and shows it as typed properties. Each register write goes through the indexer, which
 * ignores parameters absent from the table and records which values must be written to the device.
 * The unit-aware properties use EEPROMToUnits and UnitsToEEPRPOM with the current Units value, so
 * Units should be set before Threshold, Delta or Hysteresis. Changing Units later does not rescale
 * the raw values already stored. NotifyAll and ShallowCopy refresh every bound property after bulk
 * changes.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using DX80.ProtocolMessageBuilders;
namespace DX80
{
    public class Input : IOPoint
    {
        /// <summary>
        /// Raw register access for one parameter. A parameter missing from EEPROMData reads as
        /// null, and writes to it are dropped, because the setter checks the key first.
        /// </summary>
        public ushort? this[IOExtendedControlParameters index]
        {
            get
            {
                ushort? result = null;
                if (this.EEPROMData.ContainsKey(index))
                {
                    result = EEPROMData[index];
                }
                return result;

            }
            set
            {
                // Writes mark the parameter for writing only when a real value is stored. Storing
                // null clears the pending-write flag.
                if (EEPROMData.ContainsKey(index))
                {
                    // A UNITS value is kept only if its low byte is a defined InputUnits member.
                    // Any other non-null value is replaced by 0 and still marked for writing, so
                    // the device gets a known unit code.
                    if (index == IOExtendedControlParameters.UNITS)
                    {
                        if(value != null)
                        {
                            // The list of valid units is rebuilt from the enum on every UNITS
                            // write.
                            List<InputUnits> list = (Enum.GetValues(typeof(InputUnits)) as InputUnits[]).ToList<InputUnits>();
                            if (list.IndexOf((InputUnits)(byte)value) != -1)
                            {
                                EEPROMData[index] = value;
                                EEPROMDataToWrite[index] = true;
                            }
                            else
                            {
                                EEPROMData[index] = 0;
                                EEPROMDataToWrite[index] = true;
                            }
                        }
                        else
                        {
                            EEPROMData[index] = value;
                            EEPROMDataToWrite[index] = false;
                        }
                       
                    }
                    else
                    {
                        EEPROMData[index] = value;
                        EEPROMDataToWrite[index] = (value != null);
                    }  
                }
            }
        }


        /// <summary>
        /// Reports whether this point supports a parameter. It is false for IO_CONFIG and
        /// ANALOG_CONFIG, which ConstructorActions removes.
        /// </summary>
        public bool ContainsKey(IOExtendedControlParameters param)
        {
            return EEPROMData.ContainsKey(param);
        }

        /// <summary>
        /// Reads as 1 when the base IOTypeAsByte has no value, so a binding always sees a concrete
        /// byte.
        /// </summary>
        public byte IOTypeAsByteFiltered
        {
            get { return IOTypeAsByte ?? 1; }
            set
            {
                IOTypeAsByte = value;
                OnPropertyChanged("IOTypeAsByteFiltered");
            }
        }



        /// <summary>
        /// Backed by the BACKGROUND_THRESHOLD register. It reads as 0 when that register is unset,
        /// and only its low byte is exposed.
        /// </summary>
        public byte IOConfigParameter
        {
            get
            {
                return (byte)(this[IOExtendedControlParameters.BACKGROUND_THRESHOLD] ?? 0);

            }
            set
            {
                this[IOExtendedControlParameters.BACKGROUND_THRESHOLD] = value;
                OnPropertyChanged("IOConfigParameter");
            }
        }

        /// <summary>
        /// Backed by the BACKGROUND_SCALE register. It reads as 0 when that register is unset.
        /// </summary>
        public byte AnalogConfigParameter
        {
            get
            {
                return (byte)(this[IOExtendedControlParameters.BACKGROUND_SCALE] ?? 0);
            }
            set
            {
                this[IOExtendedControlParameters.BACKGROUND_SCALE] = value;
                OnPropertyChanged("AnalogConfigParameter");
            }
        }


        /// <summary>
        /// Bit 7 of FILTER_SCALE. For example, FILTER_SCALE 0x85 gives MedianFilter true and
        /// TauFilter 5.
        /// </summary>
        public bool MedianFilter
        {
            get
            {
                return ((this[IOExtendedControlParameters.FILTER_SCALE] ?? 0) & 0b10000000) == 0b10000000;

            }
            set
            {
                if (value)
                {
                    // Sets or clears only bit 7 and leaves the tau bits as they are. An unset
                    // register is treated as 0 first.
                    this[IOExtendedControlParameters.FILTER_SCALE] = (ushort)((this[IOExtendedControlParameters.FILTER_SCALE] ?? 0) | 0b10000000);
                }
                else
                {
                    this[IOExtendedControlParameters.FILTER_SCALE] = (ushort)((this[IOExtendedControlParameters.FILTER_SCALE] ?? 0) & ~0b10000000);
                }
                OnPropertyChanged("MedianFilter");
            }
        }

        /// <summary>
        /// The low four bits of FILTER_SCALE, giving a range of 0 to 15.
        /// </summary>
        public byte TauFilter
        {
            get
            {
                return (byte)(((this[IOExtendedControlParameters.FILTER_SCALE] ?? 0) & 0b00001111));

            }
            set
            {
                // Values above 15 are clamped to 15 so they cannot spill into the upper bits.
                if (value > 0b00001111)
                {
                    value = 0b00001111;
                }
                byte currentVal = 0;
                // Clears the low nibble of the current register and keeps bits 4 to 7, including
                // the median bit. Because the result is a byte, anything above bit 7 is dropped.
                // For example, 0x8A with a new tau of 3 becomes 0x80 | 3 = 0x83.
                currentVal = (byte)((this[IOExtendedControlParameters.FILTER_SCALE] ?? 0) & ~0b00001111);
                currentVal |= value;
                this[IOExtendedControlParameters.FILTER_SCALE] = (ushort)currentVal;
                OnPropertyChanged("TauFilter");
            }
        }

        /// <summary>
        /// Passes IsThreshold false, so for 4–20 mA the value is a span from 0 to 16 mA with no 4
        /// mA offset.
        /// </summary>
        public Decimal Delta
        {
            get
            {
                return EEPROMToUnits(this[IOExtendedControlParameters.DELTA], (InputUnits)Units, false);
            }
            set
            {
                this[IOExtendedControlParameters.DELTA] = UnitsToEEPRPOM(value, (InputUnits)Units, false);
                OnPropertyChanged("Delta");
            }
        }

        /// <summary>
        /// An absolute level, so for 4–20 mA it includes the 4 mA offset. A raw 0 reads as 4 mA.
        /// </summary>
        public Decimal Threshold
        {
            get
            {
                return EEPROMToUnits(this[IOExtendedControlParameters.THRESHOLD], (InputUnits)Units);
            }
            set
            {
                this[IOExtendedControlParameters.THRESHOLD] = UnitsToEEPRPOM(value, (InputUnits)Units);
                OnPropertyChanged("Threshold");
            }
        }

        /// <summary>
        /// Like Delta, a span rather than a level, converted without the 4 mA offset.
        /// </summary>
        public Decimal Hysteresis
        {
            get
            {
                return EEPROMToUnits(this[IOExtendedControlParameters.HYSTERESIS], (InputUnits)Units, false);
            }
            set
            {
                this[IOExtendedControlParameters.HYSTERESIS] = UnitsToEEPRPOM(value, (InputUnits)Units, false);
                OnPropertyChanged("Hysteresis");
            }
        }

        /// <summary>
        /// Raw SAMPLE_INTERVAL count. Writes are stored only while the point is Enabled, but the
        /// change notification is raised either way.
        /// </summary>
        public ushort? SampleRate
        {
            get
            {
                return this[IOExtendedControlParameters.SAMPLE_INTERVAL];
            }
            set
            {
                if (Enabled)
                {
                    this[IOExtendedControlParameters.SAMPLE_INTERVAL] = value;
                }
                OnPropertyChanged("SampleRate");
            }
        }

        public TimeSpan SampleRateTimeSpan
        {
            get
            {
                // Each interval count is 62.5 ms. For example, a count of 16 gives 16 × 62.5 =
                // 1000 ms, which is one second. An unset interval gives TimeSpan.Zero.
                return (new TimeSpan((Int64)((SampleRate ?? 0) * (62.5 * TimeSpan.TicksPerMillisecond))));
            }
            set
            {
                // Goes through SampleRate, so the Enabled check also applies here.
                SampleRate = UshortToTimeSpanWithDirection(SampleRate, value);
                OnPropertyChanged("SampleRateTimeSpan");
            }
        }

        public TimeSpan ReportRateTimeSpan
        {
            get
            {
                // Uses the same 62.5 ms per count scale as SampleRateTimeSpan.
                return (new TimeSpan((Int64)((ReportRate ?? 0) * (62.5 * TimeSpan.TicksPerMillisecond))));
            }
            set
            {
                ReportRate = UshortToTimeSpanWithDirection(ReportRate, value);
                OnPropertyChanged("ReportRateTimeSpan");
            }
        }

        /// <summary>
        /// Raw REPORT_INTERVAL count, with the same Enabled gate as SampleRate.
        /// </summary>
        public ushort? ReportRate
        {
            get
            {
                return this[IOExtendedControlParameters.REPORT_INTERVAL];
            }
            set
            {
                if (Enabled)
                {
                    this[IOExtendedControlParameters.REPORT_INTERVAL] = value;
                }
                OnPropertyChanged("ReportRate");
            }
        }








        /// <summary>
        /// An unset UNITS register reads as the enum value 0.
        /// </summary>
        public InputUnits Units
        {
            get
            {
                return (InputUnits)((byte)(this[IOExtendedControlParameters.UNITS] ?? 0));
            }
            set
            {
                // A value that is not a defined InputUnits member is ignored, but the notification
                // still fires. That lets a bound control snap back to the stored unit.
                if (Enum.GetValues(typeof(InputUnits)).Cast<InputUnits>().Where(x => (x == value)).ToList().Count != 0)
                {
                    this[IOExtendedControlParameters.UNITS] = (ushort)value;
                    //Special Case for None
                    if(value == InputUnits.None)
                    {
                        this[IOExtendedControlParameters.IO_CONFIG] = null;
                    }
                }

                OnPropertyChanged("Units");
            }
        }

        /// <summary>
        /// Raw REPORT_TYPE cast to ReportType. An unset register reads as value 0.
        /// </summary>
        public ReportType Report
        {
            get
            {
                return (ReportType)(this[IOExtendedControlParameters.REPORT_TYPE] ?? 0);
            }
            set
            {
                this[IOExtendedControlParameters.REPORT_TYPE] = (ushort)value;
                OnPropertyChanged("Report");
            }
        }

        /// <summary>
        /// Backed by DEMOD_RISING, exposed as a byte. It reads as 0 when unset.
        /// </summary>
        public byte SampleHigh
        {
            get
            {
                return (byte)(this[IOExtendedControlParameters.DEMOD_RISING] ?? 0);
            }
            set
            {
                this[IOExtendedControlParameters.DEMOD_RISING] = value;
                OnPropertyChanged("SampleHigh");
            }
        }

        /// <summary>
        /// Backed by DEMOD_FALLING, exposed as a byte. It reads as 0 when unset.
        /// </summary>
        public byte SampleLow
        {
            get
            {
                return (byte)(this[IOExtendedControlParameters.DEMOD_FALLING] ?? 0);
            }
            set
            {
                this[IOExtendedControlParameters.DEMOD_FALLING] = value;
                OnPropertyChanged("SampleLow");
            }
        }

        /// <summary>
        /// Backed by the PULSE_WIDTH register, using the full 16 bits. It reads as 0 when unset.
        /// </summary>
        public ushort MultipleInReport
        {
            get
            {
                return (ushort)(this[IOExtendedControlParameters.PULSE_WIDTH] ?? 0);
            }
            set
            {
                this[IOExtendedControlParameters.PULSE_WIDTH] = value;
                OnPropertyChanged("MultipleInReport");
            }
        }


        /// <summary>
        /// Every defined InternalMapValues member, filled once by the static constructor.
        /// InternalMap uses it to check stored codes without listing the enum again on each read.
        /// </summary>
        private static readonly List<InternalMapValues> internalMapList = new List<InternalMapValues>();
        
        static Input()
        {
            internalMapList.AddRange((Array.AsReadOnly(Enum.GetValues(typeof(InternalMapValues)) as InternalMapValues[])));
        }

        public InternalMapValues InternalMap
        {
            get
            {

                InternalMapValues vals = InternalMapValues.None;
                // Only the low byte of INTERNAL_OUTPUT_MAP is used.
                byte intValue = (byte)(this[IOExtendedControlParameters.INTERNAL_OUTPUT_MAP] ?? 0);
                // A stored code that is not a defined member reads as None rather than an
                // undefined enum value.
                if (internalMapList.Contains((InternalMapValues)intValue))
                {
                    vals = (InternalMapValues)intValue;
           
                }

                return vals;



            }
            set
            {
                // The value is cut to a byte before storing, which matches the byte-wide read in
                // the getter.
                this[IOExtendedControlParameters.INTERNAL_OUTPUT_MAP] = (ushort)(byte)value;

                OnPropertyChanged("InternalMap");
            }
        }

        public Input(int id, int radioID) : base(id,radioID)
        {
            // Runs after the base constructor, which has to have filled EEPROMData and
            // EEPROMDataToWrite already, since the keys are removed from them here.
            ConstructorActions(id);   
        }

        private void ConstructorActions(int id)
        {
            //Points 7 and 8 are placeholders.
            if (id == 7 || id == 8)
            {
                IsPlaceholder = true;
            }
            else
            {
                IsPlaceholder = false;
            }
            //Remove not supported items from list
            EEPROMData.Remove(IOExtendedControlParameters.IO_CONFIG);
            EEPROMData.Remove(IOExtendedControlParameters.ANALOG_CONFIG);
            EEPROMDataToWrite.Remove(IOExtendedControlParameters.IO_CONFIG);
            EEPROMDataToWrite.Remove(IOExtendedControlParameters.ANALOG_CONFIG);
        }

        /// <summary>
        /// Converts a raw register value to engineering units. IsThreshold matters only for 4–20
        /// mA, where it adds the 4 mA floor to absolute levels.
        /// </summary>
        public static Decimal EEPROMToUnits(ushort? val, InputUnits inunits, bool IsThreshold = true)
        {
            decimal result = 0;
            // No units, or an unset register, gives 0 rather than an error.
            if (inunits != InputUnits.None && val != null)
            {
                double mult = 0;
                double dval = Convert.ToDouble(val ?? 0);
                switch (inunits)
                {
                    case InputUnits.Discrete:
                        // Discrete inputs treat any nonzero raw value as 1.
                        if (val > 0 && val != 1)
                        {
                            val = 1;
                        }
                        mult = Convert.ToDouble(val);
                        break;
                    case InputUnits.ZeroTo20ma:
                        // Full scale 65535 maps to 20 mA. For example, 32768 gives about 10.0002
                        // mA.
                        mult = ((20) * (dval / 65535d));
                        break;
                    case InputUnits.FourTo20ma:
                        // The 16 mA span maps across 0 to 65535. Raw 0 is 4 mA for a threshold and
                        // 0 for a span.
                        mult = ((16) * (dval / 65535d));
                        if (IsThreshold)
                        {
                            mult += 4;
                        }
                        break;
                    case InputUnits.ZeroTo10V:
                        mult = ((10) * (dval / 65535d));
                        break;
                    case InputUnits.TempC:
                    case InputUnits.TempF:
                        // Temperatures are signed 16-bit values in 0.05 degree steps. The ushort
                        // is reinterpreted bitwise, so 0xFFEC becomes -20, which gives -1.0
                        // degrees.
                        Int16 Val = BitConverter.ToInt16(BitConverter.GetBytes(val ?? 0), 0);
                        mult = Convert.ToDouble(Val / 20d);

                        break;
                    case InputUnits.LowResTempC:
                    case InputUnits.LowResTempF:
                        // Low-resolution temperatures are signed values in 0.5 degree steps. Raw
                        // 43 gives 21.5 degrees.
                        Int16 val2 = BitConverter.ToInt16(BitConverter.GetBytes(val ?? 0), 0);
                        mult = Convert.ToDouble((val2) / 2d);

                        break;
                    case InputUnits.Humidity:
                        // Humidity is stored in hundredths of a percent, so 5000 gives 50%.
                        mult = dval/100d;
                        break;
                    case InputUnits.Raw:
                    case InputUnits.AsyncCounter16:
                    default:
                        // Raw counts, counters and any unit not listed pass through unscaled.
                        mult = dval;
                        break;
                }

                result = Convert.ToDecimal(mult);       
            }

            return result;
        }


        /// <summary>
        /// The inverse of EEPROMToUnits. It clamps the input to each unit's range, then scales it
        /// to a raw register value. Returning null for InputUnits.None makes the indexer store null
        /// and clear the pending write.
        /// </summary>
        public static ushort? UnitsToEEPRPOM(decimal val, InputUnits unit, bool IsThreshold = true)
        {
            ushort? result = null;
            decimal decval = 0.1m;
            if (unit != InputUnits.None)
            {
                ushort uval = 0;
                switch (unit)
                {
                    case InputUnits.Discrete:
                        // Any positive value other than 1 becomes 1, and negatives become 0. A
                        // fraction between 0 and 1 is rounded by Convert.ToUInt16.
                        if (val > 0 && val != 1)
                        {
                            val = 1;
                        }
                        else if (val < 0)
                        {
                            val = 0;
                        }
                        uval = Convert.ToUInt16(val);
                        break;
                    case InputUnits.ZeroTo20ma:
                        if (val > 20)
                        {
                            val = 20;
                        }
                        else if (val < 0)
                        {
                            val = 0;
                        }
                        // Convert.ToUInt16 rounds half to even. For example, 10 mA gives 0.5 ×
                        // 65535 = 32767.5, which becomes 32768.
                        uval = Convert.ToUInt16((val / Convert.ToDecimal(20)) * 65535);
                        break;
                    case InputUnits.FourTo20ma:
                        if (IsThreshold)
                        {
                            if (val > 20)
                            {
                                val = 20;
                            }
                            else if (val < 4)
                            {
                                val = 4;
                            }
                            // The 4 mA floor is removed before scaling. For example, 12 mA becomes
                            // 8 / 16 × 65535 = 32767.5, which rounds to 32768.
                            val = val - Convert.ToDecimal(4);
                            uval = Convert.ToUInt16((val / Convert.ToDecimal(16)) * 65535);
                        }
                        else
                        {
                            // Spans (Delta, Hysteresis) cover 0 to 16 mA with no offset.
                            if (val > 16)
                            {
                                val = 16;
                            }
                            else if (val < 0)
                            {
                                val = 0;
                            }
                            uval = Convert.ToUInt16((val / Convert.ToDecimal(16)) * 65535);
                        }
                        break;
                    case InputUnits.ZeroTo10V:
                        if (val > 10)
                        {
                            val = 10;
                        }
                        else if (val < 0)
                        {
                            val = 0;
                        }
                        uval = Convert.ToUInt16((val / Convert.ToDecimal(10)) * 65535);
                        break;
                    case InputUnits.TempC:
                    case InputUnits.TempF:
                        if (val > 1638.4m)
                        {
                            val = 1638.4m;
                        }
                        else if (val < -1638.3m)
                        {
                            val = -1638.3m;
                        }
                        // Converts degrees into 0.05 degree steps. The upper clamp of 1638.4 gives
                        // 32768, which the next check lowers to Int16.MaxValue.
                        decval = val / 0.05m;
                        if (decval > Int16.MaxValue)
                        {
                            decval = Int16.MaxValue;
                        }
                        if (decval < Int16.MinValue)
                        {
                            decval = Int16.MinValue;
                        }
                        // The (int) cast truncates toward zero. The signed value is then stored by
                        // its bit pattern, so -1.0 degrees becomes -20, which is 0xFFEC (65516).
                        uval = BitConverter.ToUInt16(BitConverter.GetBytes(Convert.ToInt16((int)decval)), 0); ;
                        break;
                    case InputUnits.LowResTempC:
                    case InputUnits.LowResTempF:
                        if (val > 16384)
                        {
                            val = 16384;
                        }
                        else if (val < -16383)
                        {
                            val = -16383;
                        }
                        // Converts degrees into 0.5 degree steps, so 21.5 gives 43. The upper
                        // clamp of 16384 gives 32768, which is then limited to Int16.MaxValue.
                        decval = val / 0.5m;
                        if (decval > Int16.MaxValue)
                        {
                            decval = Int16.MaxValue;
                        }
                        if (decval < Int16.MinValue)
                        {
                            decval = Int16.MinValue;
                        }
                        uval = BitConverter.ToUInt16(BitConverter.GetBytes(Convert.ToInt16((int)decval)), 0);
                        break;
                    case InputUnits.Humidity:
                        if (val > 100)
                        {
                            val = 100;
                        }
                        else if (val < 0)
                        {
                            val = 0;
                        }
                        // This is the percentage × 100, so 45.67% becomes 4567.
                        uval = Convert.ToUInt16((val / 100m) * 10000);

                        break;
                    case InputUnits.Raw:
                    case InputUnits.AsyncCounter16:
                    default:
                        // Clamped to the ushort range; Convert.ToUInt16 rounds to the nearest even
                        // integer.
                        if (val > 65535)
                        {
                            val = 65535;
                        }
                        else if (val < 0)
                        {
                            val = 0;
                        }
                        uval = Convert.ToUInt16(val);
                        break;
                }
                result = uval;
              
            }
            return result;
        }

        /// <summary>
        /// Raises change events for the base properties and then for every property declared here.
        /// A new bound property needs a line added here to refresh after bulk loads.
        /// </summary>
        public override void NotifyAll()
        {
            base.NotifyAll();
            OnPropertyChanged("MultipleInReport");
            OnPropertyChanged("SampleLow");
            OnPropertyChanged("SampleHigh");
            OnPropertyChanged("Report");
            OnPropertyChanged("Units");
            OnPropertyChanged("IOTypeAsByteFiltered");
            OnPropertyChanged("IOConfigParameter");
            OnPropertyChanged("AnalogConfigParameter");
            OnPropertyChanged("MedianFilter");
            OnPropertyChanged("TauFilter");
            OnPropertyChanged("Delta");
            OnPropertyChanged("Threshold");
            OnPropertyChanged("Hysteresis");
            OnPropertyChanged("SampleRate");
            OnPropertyChanged("SampleRateTimeSpan");
            OnPropertyChanged("ReportRateTimeSpan");
            OnPropertyChanged("ReportRate");     
            OnPropertyChanged("InternalMap");     
        }

        /// <summary>
        /// Copies parameter values from another input through the indexer. The UNITS check and
        /// pending-write flags therefore apply as for a normal write, and each non-null copied
        /// value is marked for writing.
        /// </summary>
        public void ShallowCopy(Input copyFrom)
        {
            foreach(IOExtendedControlParameters i in this.SupportedFields)
            {
                if (copyFrom.SupportedFields.Contains(i))
                {
                    this[i] = copyFrom[i];
                }
                else
                {
                    // A parameter this input supports but the source does not is cleared to null,
                    // which also clears its pending write.
                    this[i] = null;
                }
            }
            // The indexer raises no notifications itself, so every property is refreshed once
            // after the copy.
            NotifyAll();
        }
    }
}
