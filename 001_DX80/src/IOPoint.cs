using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace DX80
{
    /// <summary>
    /// One I/O point's memory settings. EEPROMData holds one nullable entry per
    /// IOExtendedControlParameters member, where null means unset, and EEPROMDataToWrite records
    /// which entries a setter touched. Some entries are shared bit fields: SupplyScale carries both
    /// the supply selection and the warm-up scale.
    /// </summary>
    public class IOPoint : INotifyPropertyChanged
    {
        private int _ID;
        protected bool _Connected;
        /// <summary>
        /// Last warm-up time in milliseconds, refreshed by every SupplyWarmup read. The setter
        /// compares against it to tell an increase from a decrease.
        /// </summary>
        private double prevWarmup;
        protected bool _Editable;

        /// <summary>
        /// Contains all the data in this class as represented by the IOExtendedControlParameters.  Initialized to empty ushorts.
        /// 
        /// If the value in a particular element is null, that value has not been init and will not be sent to nodes as write commands.
        /// </summary>
        protected Dictionary<IOExtendedControlParameters, ushort?> EEPROMData
        {
            get;
            set;
        }

        /// <summary>
        /// Dictionary indicating whether a particular parameter should be written.  Initialized to false.
        /// </summary>
        public Dictionary<IOExtendedControlParameters, bool> EEPROMDataToWrite
        {
            private set;
            get;
        }

        /// <summary>
        /// Gets or sets whether the GUI elements should be editable
        /// </summary>
        public bool Editable
        {
            get
            {
                return _Editable;
            }
            set
            {
                _Editable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a list of IOExtendedControlParameters enabled by this class
        /// </summary>
        public List<IOExtendedControlParameters> SupportedFields
        {
            get
            {
                // Returns a copy of the keys, so callers may modify the list without affecting the
                // dictionary.
                return new List<IOExtendedControlParameters>(EEPROMData.Keys);
            }
        }

        /// <summary>
        /// Gets the ID of this IO point
        /// </summary>
        public int ID
        {
            get
            {
                return _ID;
            }
        }


        /// <summary>
        /// Gets or sets wheter this IO point is enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                bool on = false;

                // A placeholder always reads as disabled. Otherwise only a stored 1 reads as
                // enabled; any other value, or null, reads as false.
                if (!IsPlaceholder)
                    on = ((EEPROMData[IOExtendedControlParameters.ENABLE_FLAG] ?? 0) == 1);

                return on;
            }
            set
            {
                EEPROMData[IOExtendedControlParameters.ENABLE_FLAG] = (ushort?)((value == true) ? 1 : 0);
                EEPROMDataToWrite[IOExtendedControlParameters.ENABLE_FLAG] = true;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the on/off behavior should be inverted
        /// </summary>
        public bool Invert
        {
            get
            {
                // Only a stored 1 counts as inverted.
                return ((EEPROMData[IOExtendedControlParameters.INVERT_FLAG] ?? 0) == 1);
            }
            set
            {
                EEPROMData[IOExtendedControlParameters.INVERT_FLAG] = (ushort?)((value == true) ? 1 : 0);
                EEPROMDataToWrite[IOExtendedControlParameters.INVERT_FLAG] = true;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the miscelaneous byte used for temperature sensor configuration.  
        /// 
        /// If the most significant bit is set, this IO point is operating in temperature mode.
        /// </summary>
        public byte Miscellaneous
        {
            get
            {
                // Convert.ToByte throws OverflowException if the stored value is above 255.
                return Convert.ToByte(EEPROMData[IOExtendedControlParameters.MISCELLANEOUS] ?? 0);
            }
            set
            {
                EEPROMData[IOExtendedControlParameters.MISCELLANEOUS] = Convert.ToUInt16(value);
                EEPROMDataToWrite[IOExtendedControlParameters.MISCELLANEOUS] = true;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Counter configuration byte as described in the Counter Config enum
        /// </summary>
        public CounterConfig Counter
        {
            get
            {
                // Counter and CounterByte read and write the same entry, but each setter raises
                // only its own name. A binding to the other one is not refreshed until NotifyAll.
                return (CounterConfig)(EEPROMData[IOExtendedControlParameters.COUNTER_ENABLE] ?? (ushort)CounterConfig.None);
            }
            set
            {
                EEPROMData[IOExtendedControlParameters.COUNTER_ENABLE] = Convert.ToUInt16(value);
                EEPROMDataToWrite[IOExtendedControlParameters.COUNTER_ENABLE] = true;

                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the Counter configuration byte as described in the Counter Config enum
        /// </summary>
        public byte CounterByte
        {
            get
            {
                // The cast keeps only the low 8 bits, whereas Miscellaneous and SerialAddress use
                // Convert.ToByte, which throws above 255.
                return (byte)(EEPROMData[IOExtendedControlParameters.COUNTER_ENABLE] ?? 0);
            }
            set
            {
                EEPROMData[IOExtendedControlParameters.COUNTER_ENABLE] = Convert.ToUInt16(value);
                EEPROMDataToWrite[IOExtendedControlParameters.COUNTER_ENABLE] = true;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the serial addresss that should be sent to remotes when in transmit mode
        /// </summary>
        public byte SerialAddress
        {
            get
            {
                return Convert.ToByte(EEPROMData[IOExtendedControlParameters.SERIAL_CONFIG] ?? 0);
            }
            set
            {
                EEPROMData[IOExtendedControlParameters.SERIAL_CONFIG] = Convert.ToUInt16(value);
                EEPROMDataToWrite[IOExtendedControlParameters.SERIAL_CONFIG] = true;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the transducer supply
        /// </summary>
        public PowerSupply SwitchPower
        {
            get
            {
                // Only the low three bits select the supply. Bits 0xC0 of the same byte hold the
                // warm-up scale read by SupplyWarmup.
                return (PowerSupply)((byte)(EEPROMData[IOExtendedControlParameters.POWER_SUPPLY_NUMBER] ?? 0) & 0x07);
            }
            set
            {
                // A nonzero supply replaces the low bits and keeps the scale bits 0xC0; every
                // other bit is dropped. Example: stored 0x45 with a new supply of 2 gives 0x42.
                if ((byte)value != 0)
                {
                    ushort tempVal = (byte)value;

                    byte powerSupplyValue = (byte)(EEPROMData[IOExtendedControlParameters.POWER_SUPPLY_NUMBER] ?? 0);
                    if ((powerSupplyValue & 0xc0) != 0)
                    {
                        tempVal |= (ushort)(powerSupplyValue & 0xc0);
                    }

                    EEPROMData[IOExtendedControlParameters.POWER_SUPPLY_NUMBER] = tempVal;
                    OnPropertyChanged();
                }
                else
                {
                    // Turning the supply off clears the whole byte, scale included. It also turns
                    // the boost off and zeroes the warm-up, and all of these are marked for
                    // writing.
                    EEPROMData[IOExtendedControlParameters.POWER_SUPPLY_NUMBER] = 0;
                    BoostVoltage = BoostPowerSetting.off;

                    EEPROMData[IOExtendedControlParameters.WARMUP_TIME] = 0;
                    EEPROMDataToWrite[IOExtendedControlParameters.WARMUP_TIME] = true;

                    OnPropertyChanged(nameof(SwitchPower));
                    OnPropertyChanged(nameof(SupplyWarmup));
                }

                EEPROMDataToWrite[IOExtendedControlParameters.POWER_SUPPLY_NUMBER] = true;
            }
        }

        /// <summary>
        /// Gets or sets the boost supply voltage from a defined enum BoostPowerSetting
        /// </summary>
        public BoostPowerSetting BoostVoltage
        {
            get
            {
                BoostPowerSetting set = BoostPowerSetting.off;

                // An unset entry reads as 0xff, which is off.
                byte boostValue = Convert.ToByte(EEPROMData[IOExtendedControlParameters.SWITCH_POWER_VOLTAGE] ?? 0xff);

                // Lower raw values select higher boost settings, and each band's lower bound is
                // inclusive. For example, 0x50 falls in 0x45–0x7c and reads as ten. Values below
                // 0x03 match no band and read as off.
                if (boostValue == 0xff)
                {
                    set = BoostPowerSetting.off;
                }
                else if (boostValue < 0xff && boostValue >= 0xcc)
                {
                    set = BoostPowerSetting.five;
                }
                else if (boostValue < 0xcc && boostValue >= 0x7d)
                {
                    set = BoostPowerSetting.seven;
                }
                else if (boostValue < 0x7d && boostValue >= 0x45)
                {
                    set = BoostPowerSetting.ten;
                }
                else if (boostValue < 0x45 && boostValue >= 0x37)
                {
                    set = BoostPowerSetting.twelve;
                }
                else if (boostValue < 0x37 && boostValue >= 0x20)
                {
                    set = BoostPowerSetting.fifteen;
                }
                else if (boostValue < 0x20 && boostValue >= 0x0c)
                {
                    set = BoostPowerSetting.twenty;
                }
                else if (boostValue < 0x0c && boostValue >= 0x03)
                {
                    set = BoostPowerSetting.twentyfour;
                }

                return set;
            }
            set
            {
                EEPROMData[IOExtendedControlParameters.SWITCH_POWER_VOLTAGE] = (ushort)value;
                EEPROMDataToWrite[IOExtendedControlParameters.SWITCH_POWER_VOLTAGE] = true;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the IO type as a byte.  
        /// 
        /// If this value is null, then no preset type will be written to the node.
        /// </summary>
        public byte? IOTypeAsByte
        {
            get
            {
                if (EEPROMData[IOExtendedControlParameters.IO_TYPE] == null)
                    return null;

                return (byte)EEPROMData[IOExtendedControlParameters.IO_TYPE];
            }
            set
            {
                EEPROMData[IOExtendedControlParameters.IO_TYPE] = (ushort?)value;
                EEPROMDataToWrite[IOExtendedControlParameters.IO_TYPE] = true;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the supplies warmup with conversion to a usable time span
        /// </summary>
        public TimeSpan SupplyWarmup
        {
            get
            {
                // Bits 0xC0 of SupplyScale pick the scale; the divisor below multiplies the base
                // 62.5 ms step.
                PowerSupplyScale powerSupplyScale = (PowerSupplyScale)Convert.ToByte((EEPROMData[IOExtendedControlParameters.POWER_SUPPLY_NUMBER] ?? 0) & 0xc0);
                byte powerSupplyDivisor = 0;
                ushort tempSupplyWarmup;

                switch (powerSupplyScale)
                {
                    case PowerSupplyScale.FiveHundred:
                        powerSupplyDivisor = 8;
                        break;
                    case PowerSupplyScale.TwoFifty:
                        powerSupplyDivisor = 4;
                        break;
                    case PowerSupplyScale.OneTwenty5:
                        powerSupplyDivisor = 2;
                        break;
                    case PowerSupplyScale.SixtyTwo5:
                    default:
                        powerSupplyDivisor = 1;
                        break;
                }

                //determine if this is using a fine adjustment
                tempSupplyWarmup = EEPROMData[IOExtendedControlParameters.WARMUP_TIME] ?? 0x80;
                // Fine mode applies only when the scale bits are zero and the raw value is
                // 0x80–0xFF. An unset warm-up is treated as 0x80 here, which reads as 0 ms.
                if ((((byte)powerSupplyScale) == 0x00) && tempSupplyWarmup >= 0x80 && tempSupplyWarmup <= 0xFF)
                {
                    //use a fine adjust value
                    tempSupplyWarmup -= 0x80;
                    // The offset above 0x80 counts quarter milliseconds and is rounded up to a
                    // whole millisecond. Example: raw 0x8A gives offset 10, which rounds to 12, so
                    // 3 ms.
                    if (tempSupplyWarmup % 4 != 0)
                    {
                        tempSupplyWarmup += (ushort)(4 - tempSupplyWarmup % 4);
                    }
                    // Offsets 0x7d to 0x7f round up to 0x80 and read as 62.5 ms, so fine mode
                    // covers 0 to 31 ms.
                    if (tempSupplyWarmup < 0x7f)
                    {
                        prevWarmup = tempSupplyWarmup / 4.0;
                    }
                    else
                    {
                        prevWarmup = prevWarmup = 62.5;
                    }
                }
                else
                {
                    //use normal conversion
                    prevWarmup = powerSupplyDivisor * 62.5 * (EEPROMData[IOExtendedControlParameters.WARMUP_TIME] ?? 0);
                }

                // Coarse example: divisor 2 with raw 10 gives 2 × 62.5 × 10 = 1250 ms.
                return TimeSpan.FromMilliseconds(prevWarmup);
            }
            set
            {
                ushort? adjustedValue = null;
                PowerSupplyScale adjustedScale;
                double milliseconds = value.TotalMilliseconds;
                // Direction is judged against prevWarmup, the value the getter last returned, not
                // against the stored raw value. Before any read it is 0, so a first write counts
                // as an increase.
                bool isIncrease = (milliseconds - (double)prevWarmup) > 0 ? true : false;
                double divisor = 62.5;
                bool bFine = false;               //indicator of fine adjust

                //Determine how the increment or decrement should operate if required.
                SetDivisorAndPowerSupplyScale(milliseconds, out divisor, out adjustedScale);                            //get initial divisor
                // On an increase, values up to 31 ms on the zero scale stay fine, and values
                // between 31 and 62.5 ms jump to 62.5 ms. Anything else is shifted by its
                // remainder and then raised by one step. Example: 70 ms on the 62.5 ms scale
                // becomes 125 ms.
                if (isIncrease)
                {
                    //if were incrementing, first determine that we can still increment in the current adjustment scale
                    if ((((byte)adjustedScale) == 0x00) && (milliseconds <= 31))
                    {
                        //this is fine adjust
                        bFine = true;
                    }
                    else if (((milliseconds > 31) && (milliseconds < 62.5)))
                    {
                        //set to 62.5
                        milliseconds = 62.5;
                    }
                    else if (Math.IEEERemainder(milliseconds, divisor) != 0)
                    {
                        //increment an amount to get to an even divisor
                        milliseconds -= milliseconds % divisor;
                        milliseconds += divisor;
                    }

                    // If the adjusted time falls into a range with a different divisor, one more
                    // step of the new divisor is added.
                    double currentDivisor = divisor;                                                                    //find if were switching scales
                    SetDivisorAndPowerSupplyScale(milliseconds, out divisor, out adjustedScale);
                    if (divisor != currentDivisor)
                    {
                        //switched scale.  reincremnet by new number
                        milliseconds += divisor;
                    }
                }
                else
                {
                    //if were decrementing, first determine that we can still decrement in the current adjustment scale
                    if ((((byte)adjustedScale) == 0x00) && (milliseconds <= 31))
                    {
                        //this is fine adjust
                        bFine = true;
                    }
                    else if (((milliseconds > 31) && (milliseconds <= 62.5)))
                    {
                        //set to 31
                        milliseconds = ((ushort)(62.5 / 2));
                        // Values above 31 ms up to 62.5 ms snap to 31 ms, the largest fine value.
                        bFine = true;
                    }
                    else if (Math.IEEERemainder(milliseconds, divisor) != 0 && milliseconds < divisor)
                    {
                        // A time below one step that is not a whole multiple becomes 0.
                        milliseconds = 0;
                    }

                    // If the truncated time falls into a range with a different divisor, one step
                    // of that divisor is subtracted. Example: lowering to 7950 ms starts on the
                    // 125 ms scale and truncates to 7875 ms, which is on the 62.5 ms scale. It
                    // then steps down to 7887.5 ms and is stored as 126, which reads back as 7875
                    // ms.
                    double tempDivisor = Math.Truncate(milliseconds / divisor) * divisor;                                   //find if we're switching scales
                    double currentDivisor = divisor;
                    SetDivisorAndPowerSupplyScale(tempDivisor, out divisor, out adjustedScale);
                    if (divisor != currentDivisor)
                    {
                        //switched scale.  redecremnet by new number
                        milliseconds -= divisor;
                    }

                    // Any result of 31 ms or less, including 0, is stored in fine form.
                    if (milliseconds <= 31)
                    {
                        bFine = true;
                    }
                }

                // Coarse form stores whole steps of the divisor, clamped to one byte.
                if (!bFine)
                {
                    double tempValue = Math.Truncate(milliseconds / divisor);
                    if (tempValue < 0)
                        tempValue = 0;
                    else if (tempValue > 0xff)
                        tempValue = 0xff;

                    adjustedValue = Convert.ToUInt16(Convert.ToByte(tempValue));
                }
                else
                {
                    //this is a fine adjust
                    byte preValue = Convert.ToByte(milliseconds);
                    // Fine form stores quarter milliseconds above 0x80; Convert.ToByte first
                    // rounds to the nearest whole millisecond. Example: 3 ms is stored as 0x8C and
                    // 31 ms as 0xFC, which the getter reads back as 31 ms.
                    adjustedValue = (byte)(preValue * 4 + 0x80);
                }
                EEPROMData[IOExtendedControlParameters.WARMUP_TIME] = adjustedValue;
                EEPROMDataToWrite[IOExtendedControlParameters.WARMUP_TIME] = true;

                // SwitchPower is read before this write, so the supply bits survive. The byte is
                // rebuilt from those bits and the new scale only.
                EEPROMData[IOExtendedControlParameters.POWER_SUPPLY_NUMBER] = (ushort)((byte)(Convert.ToUInt16(SwitchPower) | (byte)adjustedScale));
                EEPROMDataToWrite[IOExtendedControlParameters.POWER_SUPPLY_NUMBER] = true;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the divisor for the supply warmup time and the PowerSupplyScale.
        /// </summary>
        /// <param name="timeInmS">Time that you wish to calculate a divisor for in mS.</param>
        /// <param name="divisor">The divisor that yields a valid value for the given timeInmS.</param>
        /// <param name="tscale">The timing scale required to achieve a valid value for the given timeInmS.</param>
        private static void SetDivisorAndPowerSupplyScale(double timeInmS, out double divisor, out PowerSupplyScale tscale)
        {
            //bin times into ranges
            if (timeInmS >= 0 && timeInmS <= 7937.5)
            {
                // The smallest scale holds up to 127 steps of 62.5 ms. Each later range ends at
                // 255 steps of its divisor: 31875 = 255 × 125, 63750 = 255 × 250, 127500 = 255 ×
                // 500.
                divisor = 62.5;
                tscale = PowerSupplyScale.SixtyTwo5;
            }
            else if (timeInmS > 7937.5 && timeInmS <= 31875)
            {
                divisor = 62.5 * 2;
                tscale = PowerSupplyScale.OneTwenty5;
            }
            else if (timeInmS > 31875 && timeInmS <= 63750)
            {
                divisor = 62.5 * 2 * 2;
                tscale = PowerSupplyScale.TwoFifty;
            }
            else if (timeInmS > 63750 && timeInmS <= 127500)
            {
                divisor = 62.5 * 2 * 2 * 2;
                tscale = PowerSupplyScale.FiveHundred;
            }
            else
            {
                // Negative times and times above 127500 ms also land here. The caller clamps the
                // step count to 255.
                divisor = 62.5 * 2 * 2 * 2;
                tscale = PowerSupplyScale.FiveHundred;
            }
        }

        /// <summary>
        /// Gets or sets the Radio ID that this point belongs to
        /// </summary>
        public int RadioID
        {
            private set;
            get;
        }

        /// <summary>
        /// Returns true or sets this ioPoint as a placeholder
        /// </summary>
        public bool IsPlaceholder
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets flag indicating whether there is data in this IOPoint
        /// </summary>
        public virtual bool InUse
        {
            get
            {
                // Placeholders are never in use; any other point needs at least one set entry.
                bool valid = !IsPlaceholder;

                if (valid)
                {
                    valid = ((from tempVal in EEPROMData.Values where tempVal != null select tempVal).ToList<ushort?>().Count > 0) ? true : false;
                }

                return valid;
            }
        }

        /// <summary>
        /// Gets all the properties hooked up to the UI
        /// </summary>
        public virtual void NotifyAll()
        {
            // Lists every bound property; a new bound property needs a line here to refresh after
            // bulk changes.
            OnPropertyChanged(nameof(SerialAddress));
            OnPropertyChanged(nameof(SupplyWarmup));
            OnPropertyChanged(nameof(IOTypeAsByte));
            OnPropertyChanged(nameof(BoostVoltage));
            OnPropertyChanged(nameof(SwitchPower));
            OnPropertyChanged(nameof(CounterByte));
            OnPropertyChanged(nameof(Counter));
            OnPropertyChanged(nameof(Miscellaneous));
            OnPropertyChanged(nameof(Invert));
            OnPropertyChanged(nameof(Enabled));
            OnPropertyChanged("Connected");
            OnPropertyChanged(nameof(Editable));
        }

        /// <summary>
        /// Clears all settings in this IO point without clearing the connection record.
        /// </summary>
        public virtual void Clear()
        {
            //reset all info to not available.  do not clear the id
            foreach (IOExtendedControlParameters param in SupportedFields)
            {
                // Keys stay; only values and write flags are reset. ID, RadioID and IsPlaceholder
                // are kept, and only Editable raises a change, so callers use NotifyAll to refresh
                // the rest.
                EEPROMData[param] = null;
                EEPROMDataToWrite[param] = false;
            }

            Editable = true;
        }

        /// <summary>
        /// Converts a requested time to a count of 62.5 ms steps, rounding in the direction of the change from the previous value
        /// </summary>
        /// <param name="param">Previous value in 62.5 ms steps</param>
        /// <param name="newTime">The requested time</param>
        /// <returns>The new value in 62.5 ms steps.  A null param is treated as 0.</returns>
        public static ushort? UshortToTimeSpanWithDirection(ushort? param, TimeSpan newTime)
        {
            // The previous value is in 62.5 ms steps, and null counts as 0.
            TimeSpan oldTime = new TimeSpan((long)((param ?? 0) * 62.5 * TimeSpan.TicksPerMillisecond));
            int tempTime = (int)Math.Round(Math.Truncate(newTime.TotalMilliseconds) / 62.5);
            double decimals = newTime.TotalMilliseconds - Math.Truncate(newTime.TotalMilliseconds);
            // A whole-millisecond time nearest an odd count of 62.5 ms steps gets half a
            // millisecond added. A typed value such as 187 then becomes 187.5 ms, exactly three steps.
            if (tempTime % 2 != 0 && decimals == 0)
            {
                newTime = new TimeSpan((long)((Math.Truncate(newTime.TotalMilliseconds) + 0.5) * TimeSpan.TicksPerMillisecond));
            }

            bool isIncrease = (newTime > oldTime) ? true : false;                                   //determine increment or decrement

            double calcTime = newTime.TotalMilliseconds;

            if (newTime != oldTime)
            {
                // Increases round up to the next step. Example: 100 ms from 0 becomes 100.5 ms
                // above, then 163 ms here, and truncates to 2 steps (125 ms).
                if (isIncrease)
                {
                    if (Math.IEEERemainder(calcTime, 62.5) != 0)                                    //if there are extraneous digits, increment by enough to get divisable by 62.5
                    {
                        calcTime += 62.5;
                    }
                }
                else
                {
                    // Decreases below one step go to 0; others truncate to whole steps.
                    if (calcTime < 62.5)
                        calcTime = 0;
                }
                calcTime = Math.Truncate(calcTime / 62.5);

                // Clamped to the ushort range before conversion.
                if (calcTime > ushort.MaxValue)
                {
                    calcTime = ushort.MaxValue;
                }
                if (calcTime < 0)
                {
                    calcTime = 0;
                }
            }
            else
            {
                calcTime = (double)newTime.TotalMilliseconds / 62.5;
            }

            return (ushort?)Convert.ToUInt16(calcTime);
        }

        /// <summary>
        /// Creates an IO point with the given ID belonging to the given radio
        /// </summary>
        /// <param name="id">ID of this IO point</param>
        /// <param name="radioID">ID of the radio this point belongs to</param>
        public IOPoint(int id, int radioID)
        {
            ConstructorActions(id, radioID);
        }

        /// <summary>
        /// Performs all actions common to all constructors (one shared construction method)
        /// </summary>
        /// <param name="id">ID of this IO point</param>
        /// <param name="radioID">ID of the radio this point belongs to</param>
        protected void ConstructorActions(int id, int radioID)
        {
            // Editable is set before the dictionaries exist. Its setter only raises a
            // notification, which has no subscribers yet.
            Editable = true;
            _ID = id;
            RadioID = radioID;

            EEPROMData = new Dictionary<IOExtendedControlParameters, ushort?>();
            EEPROMDataToWrite = new Dictionary<IOExtendedControlParameters, bool>();

            // One entry per enum member, all unset and unflagged; indexer reads elsewhere rely on
            // every key being present.
            foreach (IOExtendedControlParameters param in Enum.GetValues(typeof(IOExtendedControlParameters)))
            {
                EEPROMData.Add(param, null);
                EEPROMDataToWrite.Add(param, false);
            }
        }

        //**********\\
        //PROPERTY CHANGE NOTIFICATION
        //**********\\

        /// <summary>
        /// Used to send binding updates to INotify interfaces
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes OnPropertyChanged to cause an INotify bind
        /// </summary>
        /// <param name="propertyName">Name of the property changed</param>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // CallerMemberName supplies the calling property's name when a setter calls this
            // without an argument.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
