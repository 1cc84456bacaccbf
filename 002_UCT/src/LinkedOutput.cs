using System;
using System.Windows.Input;
using DX80;

using UCT.Utilities;

namespace UCT
{
    /// <summary>
    /// Output whose analog scale can follow a linked input. _ZeroScale and _Span are kept in the
    /// input's units, and the base Zero and Span hold the same values converted to EEPROM form.
    /// </summary>
    public class LinkedOutput : Output
    {
        private LinkedInput _LinkedTo;

        private decimal _ZeroScale;//temporary storage
        private decimal _Span;
        private bool _UseMappedInput = false;

        public LinkedOutput(int id, int radioID, ICommand getPoint, ICommand sendPoint)
            : base(id, radioID)
        {
            ConstructorActions();

            // Points 15 and 16, the last two outputs, are flagged as placeholders.
            this.IsPlaceholder = id == 15 || id == 16;

            this.GetIOPoint = getPoint;
            this.SendIOPoint = sendPoint;
        }

        private void ConstructorActions()
        {
            this._ZeroScale = 0;
            this._Span = 0;
        }

        public override void Clear()
        {
            // Clears the backing fields directly, so the LinkedTo setter's reset and notifications
            // do not run. The mapping is dropped with the link, so a later link starts unmapped.
            if (_LinkedTo != null) _LinkedTo = null;
            _UseMappedInput = false;

            this._ZeroScale = 0;
            this._Span = 0;

            base.Clear();

            this.NotifyAll();
        }

        /// <summary>
        /// Command for getting LinkedInput data.
        /// </summary>
        public ICommand GetIOPoint { get; protected set; }

        /// <summary>
        /// Command for sending LinkedInput data.
        /// </summary>
        public ICommand SendIOPoint { get; protected set; }

        /// <summary>
        /// True if there is a Linking input to base the outputs signal on,
        /// else this is False (if LinkedTo is null, this is false).
        /// </summary>
        public bool MappedOutput
        {
            get
            {
                return _UseMappedInput && LinkedTo != null;
            }
            set
            {
                // Mapping can only be switched on while an input is linked. On the false-to-true
                // transition only, zero and span are seeded from Threshold and Hysteresis
                // converted to the input's units, then clamped. Switching off keeps the stored
                // values.
                if (_LinkedTo != null)
                {
                    var previous = _UseMappedInput;
                    _UseMappedInput = value;

                    if (value && previous == false)
                    {
                        //duplicate data to input, code may bounce back.
                        _ZeroScale = Input.EEPROMToUnits(this.Threshold, LinkedTo.Units, true);
                        _Span = Input.EEPROMToUnits(this.Hysteresis, LinkedTo.Units, false);

                        LinkedInput.ClampNullAndSpan(LinkedTo.Units, ref _ZeroScale, ref _Span);

                        base.OnPropertyChanged(nameof(ZeroScale));
                        base.OnPropertyChanged(nameof(FullScale));
                    }
                }
                else
                {
                    _UseMappedInput = false; //no input to base the analog signal on.
                }

                base.OnPropertyChanged(nameof(MappedOutput));
            }
        }

        /// <summary>
        /// True if there is an input to base this outputs signal on, else this is False.
        /// </summary>
        public bool MappedAnalogAvailable
        {
            get { return _LinkedTo != null; }
        }

        /// <summary>
        /// The input that this output's signal is based on..can be null.
        /// </summary>
        public LinkedInput LinkedTo
        {
            get { return _LinkedTo; }
            set
            {
                this._LinkedTo = value;
                OnPropertyChanged(nameof(LinkedTo));

                // Unlinking drops the stored scale and the mapping. With a null link the
                // MappedOutput setter always forces the flag to false.
                if (value == null)
                {
                    _ZeroScale = 0;
                    _Span = 0;
                    this.MappedOutput = false;
                }

                base.OnPropertyChanged(nameof(MappedAnalogAvailable));
            }
        }

        /// <summary>
        /// Zero Scale in current input units for analog mapped outputs.
        /// </summary>
        public decimal ZeroScale
        {
            get
            {
                // Reads as 0 whenever the output is not mapped. The setters below ignore writes in
                // that state.
                if (!MappedAnalogAvailable || !MappedOutput)
                    return 0;
                else
                    return _ZeroScale;
            }
            set
            {
                if (MappedAnalogAvailable && MappedOutput)
                {
                    // Also writes the base Zero and Span. The value may come back clamped.
                    ResolveZeroAndFullScale(ref value, ref _Span, false);

                    this._ZeroScale = value;

                    OnPropertyChanged(nameof(FullScale));
                    OnPropertyChanged(nameof(ZeroScale));
                }
            }
        }

        /// <summary>
        /// Full Scale in current input units for analog mapped outputs.
        /// </summary>
        public decimal FullScale
        {
            get
            {
                if (!MappedAnalogAvailable || !MappedOutput)
                    return 0;
                else
                    return _Span + _ZeroScale;
            }
            set
            {
                if (MappedAnalogAvailable && MappedOutput)
                {
                    // _ZeroScale is passed by ref, so clamping can change the stored zero
                    // directly.
                    ResolveZeroAndFullScale(ref _ZeroScale, ref value, true);

                    this._Span = value;

                    OnPropertyChanged(nameof(FullScale));
                    OnPropertyChanged(nameof(ZeroScale));
                }
            }
        }

        /// <summary>
        /// Clamps the pair to the input's unit range, writes Zero, turns the pair into a span that
        /// is never negative, then writes Span. With fromscale true the second argument holds a
        /// full scale: zero 4 and full 16 gives span 12, while zero 4 and full 3 gives span 0.
        /// </summary>
        private void ResolveZeroAndFullScale(ref decimal freshzero, ref decimal freshspan, bool fromscale)
        {
            if (MappedAnalogAvailable && MappedOutput)
            {
                //prevent ref issues
                LinkedInput.ClampNullAndSpan(LinkedTo.Units, ref freshzero, ref freshspan);
                Zero = Input.UnitsToEEPRPOM(freshzero, LinkedTo.Units, true);
                if (!fromscale)
                {
                    // With fromscale false the span is measured from the current FullScale instead
                    // of the argument.
                    var recalc_span = FullScale - freshzero;
                    if (recalc_span <= 0.00M)
                        freshspan = 0.00M;
                    else
                        freshspan = recalc_span;
                }
                else
                {
                    var recalc_span = freshspan - freshzero;
                    if (recalc_span <= 0.00M)
                        freshspan = 0;
                    else
                        freshspan = recalc_span;
                }
                Span = Input.UnitsToEEPRPOM(freshspan, LinkedTo.Units, false);
            }
        }

        /// <summary>Change zero & Full scale units</summary>
        public override OutputUnits Units
        {
            get
            {
                return base.Units;
            }
            // The zero and full-scale labels depend on the output units, so they are refreshed
            // here.
            set
            {
                base.Units = value;

                base.OnPropertyChanged(nameof(FullScaleText));
                base.OnPropertyChanged(nameof(ZeroText));
            }
        }

        /// <summary>
        /// User friendly text display of the full scale unit.
        /// </summary>
        public string FullScaleText
        {
            // Units not listed get an empty label.
            get
            {
                var fs = "";
                switch (this.Units)
                {
                    case OutputUnits.ma4conserve:
                    case OutputUnits.ma0conserve:
                    case OutputUnits.ma420:
                    case OutputUnits.ma420drive:
                    case OutputUnits.ma20:
                        fs = "20 ma";
                        break;
                    case OutputUnits.V10:
                    case OutputUnits.V100:
                        fs = "10 V";
                        break;
                    default:
                        fs = "";
                        break;
                }
                return fs;
            }
        }
        /// <summary>
        /// User friendly text display of the zero unit.
        /// </summary>
        public string ZeroText
        {
            get
            {
                var fs = "";
                // Only the conserve variants start at 0 mA. The other current units show 4 mA.
                switch (this.Units)
                {
                    case OutputUnits.ma4conserve:
                    case OutputUnits.ma0conserve:
                        fs = "0 ma";
                        break;
                    case OutputUnits.V10:
                    case OutputUnits.V100:
                        fs = "0 V";
                        break;
                    case OutputUnits.ma420:
                    case OutputUnits.ma420drive:
                    case OutputUnits.ma20:
                        fs = "4 ma";
                        break;
                    default:
                        fs = "";
                        break;
                }
                return fs;
            }
        }
    }
}
