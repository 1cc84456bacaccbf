/*
 * Extends an input point with a DisplayLink that records this point as its source, plus commands
 * to read and send the point. Changing Units re-clamps the zero and full scale of any output
 * attached to the link, using the static ClampNullAndSpan that LinkedOutput also calls, and then
 * raises the unit-dependent properties. AnalogSignalMax, AnalogSignalMin and AnalogSignalFormat
 * map each input unit to a value range and a display format. Clear resets the link destination and
 * routes Units = Off through that same clamping setter.
 */
using System;
using System.Windows.Input;
using UCT.Utilities;
using DX80;

namespace UCT
{
    public class LinkedInput : Input
    {
        public LinkedInput(int id, int radioID, ICommand getPoint, ICommand sendPoint, Action linkUpdated)
            : base(id, radioID)
        {
            // A radio id of 0 maps to LinkedRadio.Display; any other id is cast straight to
            // LinkedRadio. The linkUpdated callback goes into the link, so the owning node can
            // react to link changes.
            this.LinkedTo = new DisplayLink(linkUpdated) { SourceDevice = radioID == 0 ? LinkedRadio.Display : (LinkedRadio)radioID, SourceIOPoint = id };
            this.GetIOPoint = getPoint;
            this.SendIOPoint = sendPoint;
            // Points 7 and 8 are flagged as placeholders.
            this.IsPlaceholder = id == 7 || id == 8;

        }

        public DisplayLink LinkedTo { get; protected set; }
        public ICommand GetIOPoint { get; protected set; }
        public ICommand SendIOPoint { get; protected set; }

        /// <summary>
        /// This property hides the base Units with new rather than overriding it, so the clamping
        /// below runs only when the property is set through a LinkedInput reference; a set through
        /// an Input reference skips it.
        /// </summary>
        public new InputUnits Units
        {
            get { return base.Units; }
            set
            {
                base.Units = value;
                
                // LinkedOutput's ZeroScale/FullScale getters return 0 and its setters do nothing
                // unless the output is mapped, so for an unmapped output this block has no effect.
                if ((LinkedTo != null)&&(LinkedTo.OutputPoint != null))
                {
                    var zero = LinkedTo.OutputPoint.ZeroScale;
                    var full = LinkedTo.OutputPoint.FullScale;
                    // Example for ma20: zero 15 and full 10 keeps zero at 15, but 15 + 10 > 20, so
                    // full becomes 5.
                    ClampNullAndSpan(value, ref zero, ref full);

                    LinkedTo.OutputPoint.ZeroScale = zero;
                    LinkedTo.OutputPoint.FullScale = full;
                }

                OnPropertyChanged(nameof(AnalogSignalMax));
                OnPropertyChanged(nameof(AnalogSignalMin));
                OnPropertyChanged(nameof(AnalogSignalFormat));
                OnPropertyChanged(nameof(Delta));
                OnPropertyChanged(nameof(Threshold));
                OnPropertyChanged(nameof(Hysteresis));
                OnPropertyChanged(nameof(ShortDesc));
            }
        }

        /// <summary>
        /// Gives the top of the signal range for the current unit: 20 for both mA units, 10 for
        /// V10, 100 for IRH, 16384 for the Sigma units, 1638.4 for the SigmaT units, and 65535
        /// otherwise.
        /// </summary>
        public double AnalogSignalMax
        {
            get
            {
                var analogMax = 0.0;
                switch (Units)
                {
                    case InputUnits.ma20:
                        analogMax = 20.0d;
                        break;
                    case InputUnits.ma2020:
                        analogMax = 20.0d;
                        break;
                    case InputUnits.V10:
                        analogMax = 10.0d;
                        break;
                    case InputUnits.IRH:
                        analogMax = 100.0d;
                        break;
                    case InputUnits.SigmaSmall:
                    case InputUnits.SigmaLarge:
                        analogMax = 16384.0d;
                        break;
                    case InputUnits.SigmaSmallT:
                    case InputUnits.SigmaLargeT:
                        analogMax = 1638.4d;
                        break;
                    case InputUnits.V5:
                    case InputUnits.Off:
                    case InputUnits.Enthalpy:
                    default://EEPROM
                        analogMax = 65535.0d;
                        break;
                }

                return analogMax;
            }
        }
        /// <summary>
        /// Only ma2020 and the Sigma units have a non-zero floor: 4, -16383 and -1638.3. ma20, V10
        /// and IRH are not listed and fall to the default of 0.
        /// </summary>
        public double AnalogSignalMin
        {
            get
            {
                var analogMin = 0.0;
                switch (Units)
                {
                    case InputUnits.ma2020:
                        analogMin = 4.0d;
                        break;
                    case InputUnits.SigmaSmall:
                    case InputUnits.SigmaLarge:
                        analogMin = -16383.0d;
                        break;
                    case InputUnits.SigmaSmallT:
                    case InputUnits.SigmaLargeT:
                        analogMin = -1638.3;
                        break;
                    case InputUnits.V5:
                    case InputUnits.Off:
                    case InputUnits.Enthalpy:
                    default://EEPROM
                        analogMin = 0.0d;
                        break;
                }

                return analogMin;
            }
        }

        /// <summary>
        /// The Sigma units use N0 (whole numbers with group separators), like the EEPROM-style
        /// default. The SigmaT units, the mA and V10 units and IRH show two decimals.
        /// </summary>
        public string AnalogSignalFormat
        {
            get
            {
                var formatString = "F2";
                switch (Units)
                {
                    case InputUnits.ma20:
                        formatString = "F2";
                        break;
                    case InputUnits.ma2020:
                        formatString = "F2";
                        break;
                    case InputUnits.V10:
                        formatString = "F2";
                        break;
                    case InputUnits.IRH:
                        formatString = "F2";
                        break;
                    case InputUnits.SigmaSmallT:
                    case InputUnits.SigmaLargeT:
                        formatString = "F2";
                        break;
                    case InputUnits.V5:
                    case InputUnits.Off:
                    case InputUnits.Enthalpy:
                    case InputUnits.SigmaSmall:
                    case InputUnits.SigmaLarge:
                    default://EEPROM
                        formatString = "N0";
                        break;
                }

                return formatString;
            }
        }

        public string ShortDesc
        {
            get
            {
                return FormattedInputUnit.GetShortDescription(Units);
            }
        }

        /// <summary>
        /// Overrides the base Clear. Setting Units to Off here goes through the clamping setter, so a
        /// linked output is re-clamped as well.
        /// </summary>
        public override void Clear()
        {
            // The base is cleared first and the link destination is dropped before Units is set,
            // so that NotifyAll then reports the final state.
            base.Clear();
            this.LinkedTo.DestinationDevice = LinkedRadio.None;
            this.Units = InputUnits.Off;
            NotifyAll();
        }

        public override void NotifyAll()
        {
            base.NotifyAll();
            OnPropertyChanged(nameof(AnalogSignalMax));
            OnPropertyChanged(nameof(AnalogSignalMin));
            OnPropertyChanged(nameof(AnalogSignalFormat));
            OnPropertyChanged(nameof(ShortDesc));
        }

        /// <summary>
        /// Clamps zeroScale into the unit's range and caps fullScale at the range top. For ma20 the
        /// cap instead applies to zero plus full, treating full as a span. Discrete forces 0 and 1.
        /// No branch raises a negative fullScale. Example for ma2020: zero 2 and full 25 become 4
        /// and 20.
        /// </summary>
        public static void ClampNullAndSpan(InputUnits unit, ref decimal zeroScale, ref decimal fullScale)
        {
            // Enthalpy leaves both values unchanged.
            if (unit != InputUnits.Enthalpy)
                switch (unit)
                {
                    case InputUnits.ma20:
                        {
                            if (zeroScale < 0)
                                zeroScale = 0;
                            else if (zeroScale > 20)
                                zeroScale = 20;

                            // Example: zero 5 and full 18 sum to 23, so full becomes 15 and the
                            // total stays at 20.
                            if (zeroScale + fullScale > 20)
                                fullScale = 20 - zeroScale;
                        }
                        break;
                    case InputUnits.ma2020:
                        {
                            if (zeroScale < 4)
                                zeroScale = 4;
                            else if (zeroScale > 20)
                                zeroScale = 20;

                            if (fullScale > 20)
                                fullScale = 20;
                        }
                        break;
                    case InputUnits.V10:
                        {
                            if (zeroScale < 0)
                                zeroScale = 0;
                            else if (zeroScale > 10)
                                zeroScale = 10;

                            if (fullScale > 10)
                                fullScale = 10;
                        }
                        break;
                    case InputUnits.SigmaLargeT:
                    case InputUnits.SigmaSmallT:
                        {
                            if (zeroScale < -1638.3M)
                                zeroScale = -1638.3M;
                            else if (zeroScale > 1638.4M)
                                zeroScale = 1638.4M;

                            if (fullScale > 1638.4M)
                                fullScale = 1638.4M;
                        }
                        break;
                    case InputUnits.SigmaSmall:
                    case InputUnits.SigmaLarge:
                        {
                            if (zeroScale < -16383)
                                zeroScale = -16383;
                            else if (zeroScale > 16384)
                                zeroScale = 16384;

                            if (fullScale > 16384)
                                fullScale = 16384;
                        }
                        break;
                    case InputUnits.Discrete:
                        {
                            if (zeroScale != 0)
                                zeroScale = 0;

                            if (fullScale != 1)
                                fullScale = 1;
                        }
                        break;
                    case InputUnits.Off:
                    case InputUnits.V5:
                    default:
                        {
                            // This default also covers unlisted units such as IRH, which are
                            // clamped to 0..65535 here rather than to 0..100.
                            if (zeroScale < 0)
                                zeroScale = 0;
                            else if (zeroScale > 65535)
                                zeroScale = 65535;

                            if (fullScale > 65535)
                                fullScale = 65535;
                        }
                        break;
                }
        }
    }
}
