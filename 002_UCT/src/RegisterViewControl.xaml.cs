using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DX80;
using System.Runtime.CompilerServices;

using UCT.ViewModels;

namespace UCT
{
    /// <summary>
    /// Control whos purpose is to project, read to and write to standard sized registers.
    /// This is done by dividing the space into left and right columns, and 1+ rows.
    /// 
    /// Constrains:
    /// This assumes that the user is using the Modbus protocol, and the maximum amount of registers are limited to 65,535.
    /// </summary>
    public partial class RegisterViewControl: UserControl, INotifyPropertyChanged
    {
        #region member variables
        /// <summary>
        /// One grid row: a register number, an optional label and a nullable value, where null
        /// means nothing has been read or entered.
        /// </summary>
        internal class ModbusRegister: INotifyPropertyChanged
        {
            private int _regID;
            private int? _regValue;
            private string _decorator;
            private bool _useDecorators;

            public ModbusRegister()
            {
                _regID = 0;
                this.Value = null;
                _decorator = "";
            }
            public event PropertyChangedEventHandler PropertyChanged;

            public int RegID
            {
                get => _regID;
                set
                {
                    _regID = value;
                    OnPropertyChanged(nameof(RegID));
                }
            }
            /// <summary>
            /// Raises DecoratedRegID rather than UseDecorators, since the displayed text is what
            /// changes.
            /// </summary>
            public bool UseDecorators
            {
                get => _useDecorators;
                set
                {
                    _useDecorators = value;
                    OnPropertyChanged(nameof(DecoratedRegID));
                }
            }

            /// <summary>
            /// The setter stores only the label. The getter combines the label with RegID, or shows
            /// only RegID when decorators are off.
            /// </summary>
            public string DecoratedRegID
            {
                get
                {
                    if (UseDecorators)
                    {
                        return $"{_decorator} ({RegID})";
                    }
                    return RegID.ToString();
                }
                set
                {
                    // Setting the label raises no change notification. The grid shows it on the
                    // next UseDecorators change or Items.Refresh.
                    _decorator = value;
                }
            }


            public int? Value
            {
                get => _regValue;
                set
                {
                    _regValue = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
            protected void OnPropertyChanged(string name)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }

        }
        /// <summary>
        /// Holds one block of contiguous registers split across two columns. The read side and the
        /// write side each own a separate instance.
        /// </summary>
        internal class RegisterManager: INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            // Actual List of Modbus Registers
            private List<ModbusRegister> _column1;
            private List<ModbusRegister> _column2;

            // How many registers do we support?
            // How many registers can a single column hold?
            private readonly int _maxRegCapacity;
            private const int NUM_COLUMNS = 2;
            private readonly int _regsPerColumn;

            // Not formally supported in our use cases, but this will allow us to have device/register overlapping addressing
            private LinkedRadio _radio;


            // Decorators and number formatters
            private bool _decoratedRegIDs;


            public RegisterManager(int maxRegs, int startreg)
            {
                _maxRegCapacity = maxRegs;

                // Init the regs at start
                ModbusRegister startingReg = new ModbusRegister()
                {
                    RegID = startreg
                };
                // These list instances are never replaced. The grids read them through
                // Items.Refresh because List raises no change events.
                _column1 = new List<ModbusRegister>();
                _column2 = new List<ModbusRegister>();

                _column1.Add(startingReg);
                // _regsPerColumn must be set before Radio is assigned, because that assignment
                // grows the lists against it. An odd maxRegs loses one slot, since 41 gives 20 per
                // column.
                _regsPerColumn = maxRegs / 2;
                // The manager starts with one register at startreg. This assignment resizes it to
                // 16 registers beginning at register 1.
                Radio = LinkedRadio.None;

                // Set last so the 16 registers already exist before AddDecorators indexes them.
                // The labelled layout is the starting state.
                DecoratedRegIDs = true;

            }

            public List<ModbusRegister> Column1 {
                get => _column1;
                private set {
                    // Contents are replaced in place rather than swapping the list, because the
                    // DataGrids hold this exact instance as their ItemsSource.
                    if (value.Count <= _regsPerColumn)
                    {
                        _column1.Clear();
                        _column1.AddRange(value);
                        OnPropertyChanged(nameof(Column1));
                    }
                }
            }

            public List<ModbusRegister> Column2
            {
                get => _column2;
                private set
                {
                    if (value.Count <= _regsPerColumn)
                    {
                        _column2.Clear();
                        _column2.AddRange(value);
                        OnPropertyChanged(nameof(Column2));
                    }
                }
            }

            /// <summary>
            /// Always reads the first register of Column1. The fallback of 1 covers an empty or
            /// null column.
            /// </summary>
            public int StartReg {
                get
                {
                    // This actually shouldn't happen, but who knows what goes one.
                    if (_column1 == null || _column1.Count < 1)
                    {
                        return 1;
                    } else
                    {
                        return _column1.First().RegID;
                    }
                }
                set
                {

                    UpdateRegisterDisplay(value, NumberOfRegisters);

                    OnPropertyChanged(nameof(StartReg));
                }
            }

            // Helpful little way to attach together values from a read operation
            // If a Value doesn't exist, add a null so that we don't have any mix-up in terms of register numbering
            public List<ushort?> ValuesUInt16 {
                // Flattens Column1 and then Column2 in register order. Empty cells stay null, so
                // position i always belongs to register StartReg + i.
                get
                {
                    List<ushort?> returnableValues = new List<ushort?>();
                    foreach (ModbusRegister regVal in _column1)
                    {
                        if (regVal.Value.HasValue)
                        {
                            // Value is an int that the user can edit in the grid, so it is clamped
                            // to 0..65535 before the conversion.
                            returnableValues.Add(Convert.ToUInt16(Math.Min(Math.Max(regVal.Value.Value, 0), ushort.MaxValue)));
                        } else
                        {
                            returnableValues.Add(null);
                        }
                    }

                    foreach (ModbusRegister regVal in _column2)
                    {
                        if (regVal.Value.HasValue)
                        {
                            returnableValues.Add(Convert.ToUInt16(Math.Min(Math.Max(regVal.Value.Value, 0), ushort.MaxValue)));
                        }
                        else
                        {
                            returnableValues.Add(null);
                        }
                    }

                    return returnableValues;
                }
                // Copies at most NumberOfRegisters entries, filling Column1 before Column2, so
                // entry i lands on register StartReg + i. Extra entries in the reply are ignored.
                set
                {
                    // This might throw an error if the length of the data give is shorter than the number off registers
                    int takeCount = value.Count > NumberOfRegisters ? NumberOfRegisters: value.Count;
                    
                    // IEnumerable doesn't have a native index function, and the column iter approach seemed less icky than making a temp List<ModbusRegs>
                    int dataIter = 0;
                    foreach (ModbusRegister regVal in _column1)
                    {
                        if (dataIter == takeCount)
                        {
                            break;
                        }
                        // Convert.ToUInt16 of a boxed null returns 0, so a null entry in the reply
                        // shows as 0. Registers past the end of a shorter reply keep the value
                        // they already had.
                        regVal.Value = Convert.ToUInt16(value[dataIter]);
                        dataIter++;
                    }

                    foreach (ModbusRegister regVal in _column2)
                    {
                        if (dataIter == takeCount)
                        {
                            break;
                        }
                        regVal.Value = Convert.ToUInt16(value[dataIter]);
                        dataIter++;
                    }


                    OnPropertyChanged(nameof(Column1));
                    OnPropertyChanged(nameof(Column2));
                }
            }

            public int NumberOfRegisters {
                get
                {
                    int column1Cnt = 0, column2Cnt = 0;
                    if (Column1 != null)
                    {
                        column1Cnt = Column1.Count;
                    }

                    if (Column2 != null)
                    {
                        column2Cnt = Column2.Count;
                    }

                    return column1Cnt + column2Cnt;
                }
                set
                {
                    UpdateRegisterDisplay(StartReg, value);
                    OnPropertyChanged(nameof(NumberOfRegisters));

                }
            }

            public LinkedRadio Radio
            {
                get => _radio;
                set
                {
                    _radio = value;

                    // The /almost/ 16 byte offset is designed around:
                    // We know we only have 32 slots to use
                    // We know the use of 8 input and 8 output bits are paired together
                    // Register data is in 16 bit chunks
                    // 
                    //
                    // 1*16 +1 => Start Input: 17, 8 Inputs, Start Output 25; 8 outputs
                    // 2*16 +1 => Start Input: 33, 8 Inputs, Start Output 41; 8 outputs
                    // 3*16 +1 => Start Input: 49, 8 Inputs, Start Output 57; 8 outputs
                    //
                    // Note, Input 17 which is the first byte in Register 17, then it switches to the 9th bit of register 18 (and so on)
                    // The bit format of this is also interesting
                    // From bit 17 to bit 24, is normal
                    // After bit 24 (outputting the final input, bit_24 =>Output 8) then it places Output_1 at bit 7, and skips bit #8 entirely and keeps counting down
                    // So an input/Output pair is looks like this: (Inputs: 17, ... ,24, (Skip 25), Outputs: 15, ..., 8  and (Outputs: 7, ..., 0)
                    // In bytespace thign looks like this:
                    // Byte 17: Inputs 8, Output 8, Output, 7
                    // Byte 18: Output6 - Output0, Skip DO 8, The rest of Register 18 is Unused
                    int offset = (value == LinkedRadio.None) ? 0 : (int)value;
                    // The start register is set before the count, so the layout is first
                    // renumbered with the old count and then again at 16. If (int)value is 3, the
                    // block becomes registers 49 to 64. NONE maps to offset 0, which gives
                    // registers 1 to 16.
                    StartReg = (offset * 16) + 1;

                    // Every radio change forces the count back to 16, even when a different count
                    // was chosen. Both setters rebuild the list and clear every Value.
                    NumberOfRegisters = 16;
                    OnPropertyChanged(nameof(Radio));
                }
            }

            public bool DecoratedRegIDs
            {
                get => _decoratedRegIDs;
                set
                {
                    _decoratedRegIDs = value;
                    if (value)
                    {
                        // Reassigning Radio to itself reruns its setter. That restores the slot's
                        // start register and the 16-register count, and it leaves UseDecorators
                        // true on every register before the labels are written.
                        Radio = Radio; // Eh, fire the underlying mechanism, will adjust for the NONE notation.
                        // The labels are written after the renumbering because RenumberRegisters
                        // leaves the stored label text alone and only toggles whether it is shown.
                        AddDecorators();
                    } else
                    {
                        // Reassigning StartReg to itself reruns UpdateRegisterDisplay with the
                        // current start and count. That turns UseDecorators off on every register
                        // while keeping the user's count, instead of the 16 that Radio would
                        // force.
                        StartReg = StartReg;
                        NumberOfRegisters = NumberOfRegisters; // I hate getting set back to 16.
                    }

                    OnPropertyChanged(nameof(DecoratedRegIDs));
                }
            }
            #endregion
            #region Helper Functions
            /// <summary>
            /// Clamps the block so it never passes register 65535. For example, start 65530 with 16
            /// registers ends at 65535 and yields only 6 registers.
            /// </summary>
            private int LastRegister(int myStartReg, int myNumRegs)
            {
                int regDelta = myNumRegs - 1;

                // We just shrinks the number of registers to the max starting at startReg
                if (myStartReg + regDelta > 65535)
                {
                    return 65535;
                }

                return (myStartReg + regDelta);
            }

            /// <summary>
            /// Any change of start or count rebuilds the register IDs and clears every Value, even
            /// when the count is unchanged. qty is expected to be at least 1, which is the up-down
            /// minimum.
            /// </summary>
            private void UpdateRegisterDisplay(int start, int qty)
            {
                int end = LastRegister(start, qty);

                bool changed = false;

                // Based off of the new number of registers that I need to display, create the new
                // Number of registers needs to be turned into a list[int] that contains 
                List<int> regIDCollection = new List<int>();
                for (int iter = start; iter <= end; iter++)
                {
                    regIDCollection.Add(iter);
                }


                // Cache whether we update the UI after this protion; if we resize the collection
                if (regIDCollection.Count() > NumberOfRegisters)
                {
                    // Growth stops once both columns are full. Beyond that, RenumberRegisters uses
                    // only the first 40 IDs of the collection.
                    GrowRegisterCollection(regIDCollection.Count());
                    changed = true;
                } else if (regIDCollection.Count() < NumberOfRegisters)
                {
                    ShrinkRegisterCollection(regIDCollection.Count());
                    changed = true;
                }

                RenumberRegisters(regIDCollection);

                if (changed)
                {
                    OnPropertyChanged(nameof(NumberOfRegisters));
                }
            }
            /// <summary>
            /// Fills Column1 up to _regsPerColumn before adding anything to Column2. With 20 per
            /// column, 16 registers stay in Column1, and 25 registers split into 20 and 5.
            /// </summary>
            private void GrowRegisterCollection(int amtRegisters)
            {
                int currentRegSize = NumberOfRegisters;

                // Check against capacity of how big the column can get (even though my math shouldn't let that extra size)
                // But just tripple check. Also, lets use a half column approach
                if (Column1.Count() < _regsPerColumn &&  currentRegSize != amtRegisters)
                {
                    // Nikki Sixx Approach
                    for (; Column1.Count != _regsPerColumn && currentRegSize != amtRegisters;currentRegSize++) 
                    {
                        Column1.Add(new ModbusRegister());
                    }
                }

                if (Column2.Count() < _regsPerColumn && currentRegSize != amtRegisters)
                {
                    // Motley Crew Approach
                    for (; Column2.Count != _regsPerColumn && currentRegSize != amtRegisters; currentRegSize++)
                    {
                        Column2.Add(new ModbusRegister());
                    }
                }
            }
            /// <summary>
            /// Removes from the end of Column2 first and then from the end of Column1, so the
            /// remaining registers stay contiguous from StartReg.
            /// </summary>
            private void ShrinkRegisterCollection(int amtRegisters)
            {
                // Right now, I'm just shrinking from the right, but this might need to be altered so when we go smaller on the number of regs, our column 1 doesn't get empty when we still have stuff to display (and fit) in column 2
                int currentRegSize = NumberOfRegisters;

                // Delete This first to make the scroll stuff work, then Delete this when down to 1
                if (Column2.Count() > 0  && currentRegSize != amtRegisters)
                {
                    // Motley Crew Approach
                    for (; Column2.Count != 0 && currentRegSize != amtRegisters; currentRegSize--)
                    {
                        Column2.Remove(Column2.Last());
                    }
                }
                if (Column1.Count >= 1 && currentRegSize != amtRegisters)
                {
                    // Stops at one register, so Column1 is never emptied and StartReg can always
                    // read its first entry.
                    for (; Column1.Count > 1 && currentRegSize != amtRegisters; currentRegSize--) 
                    {
                        Column1.Remove(Column1.Last());
                    }
                }
            }

            /// <summary>
            /// Assigns IDs in order across Column1 and then Column2. regIDCollection must hold at
            /// least as many IDs as the two columns together.
            /// </summary>
            private void RenumberRegisters(List<int> regIDCollection)
            {
                int iter = 0;
                foreach (ModbusRegister reg in Column1)
                {
                   reg.RegID = regIDCollection[iter];
                   reg.Value = null;
                   // UseDecorators is set after RegID because its setter is what raises the
                   // DecoratedRegID change that the grid's Register column listens to.
                   reg.UseDecorators = DecoratedRegIDs;

                    iter++;
                }

                foreach (ModbusRegister reg in Column2)
                {
                    reg.RegID = regIDCollection[iter];
                    reg.Value = null;
                    reg.UseDecorators = DecoratedRegIDs;
                    iter++;
                }
            }

            /// <summary>
            /// Indexes Column1 from 0 to 15, so Column1 must hold at least 16 registers. With a
            /// capacity of 40, each column holds 20, so all 16 registers of a radio slot sit in
            /// Column1.
            /// </summary>
            private void AddDecorators()
            {
                // Temporarily have this as 16
                int inputIter = 0;
                int outputIter = 8;

                // This isn't configurable at this point
                for (int iter = 1; iter < 9; iter++)
                {
                    // Column1[0..7] become "Input 1".."Input 8" and Column1[8..15] become "Output
                    // 1".."Output 8". With a start of 33, the fourth row reads "Input 4 (36)".
                    Column1[inputIter].DecoratedRegID = $"Input {iter}";
                    Column1[outputIter].DecoratedRegID = $"Output {iter}";

                    inputIter++;
                    outputIter++;
                }

            }
            protected void OnPropertyChanged(string name)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }


        }
        #endregion
        private RegisterManager _mbWriteRegs;
        private RegisterManager _mbReadRegs;

        #region dependency properties
        // ICommande for the Read Button
        public static readonly DependencyProperty RegisterReadCommandProperty = DependencyProperty.Register(
          nameof(RegisterReadCommand),
          typeof(ICommand),
          typeof(RegisterViewControl), new PropertyMetadata(null));

        // String for the Read Button
        public static readonly DependencyProperty ReadButtonTextProperty = DependencyProperty.Register(
          nameof(ReadButtonText), typeof(string), typeof(RegisterViewControl), new PropertyMetadata(string.Empty));

        // ICommande for the Write Button
        public static readonly DependencyProperty RegisterWriteCommandProperty = DependencyProperty.Register(
          nameof(RegisterWriteCommand),
          typeof(ICommand),
          typeof(RegisterViewControl), new PropertyMetadata(null));
        

        public static readonly DependencyProperty ConnectedProperty = DependencyProperty.Register("Connected",
                                                                                                    typeof(bool),
                                                                                                    typeof(RegisterViewControl),
                                                                                                    new PropertyMetadata(false,
                                                                                                    new PropertyChangedCallback(ConnectedChanged)));

        public static readonly DependencyProperty RegViewSlaveIDProperty = DependencyProperty.Register("RegViewSlaveID",
                                                                                                            typeof(int),
                                                                                              typeof(RegisterViewControl),
                                                                                              new PropertyMetadata(1));
        public static readonly DependencyProperty TimeOutProperty = DependencyProperty.Register("TimeOut",
                                                                                                typeof(int),
                                  typeof(RegisterViewControl),
                                      new PropertyMetadata(1));
        #endregion dependency properties
        #region Event Defines
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
        #region cons and constructors and properties and pure event handlers
        public RegisterViewControl()
        {
            this.InitializeComponent();

            // Easy tracker to whether it is being initialized at this point.
            // It's useful to know what stage we are in so events don't needlessly fire
            isInit = true;

            // A capacity of 40 gives 20 registers per column, which matches the up-down maximum of
            // 40.
            _mbReadRegs = new RegisterManager(40, 1);
            _mbWriteRegs = new RegisterManager(40, 1);

            // Apologies for data binding the context of the entire grid, but we want selectively write and read capability
            cbReadModelType.DataContext = _mbReadRegs;
            cbWriteModelType.DataContext = _mbWriteRegs;
            // The radio buttons, combo boxes and up-downs bind without ElementName, so their
            // DataContext decides whether they drive the read manager or the write manager.
            rbReadDevice.DataContext = _mbReadRegs;
            rbReadRegister.DataContext = _mbReadRegs;
            rbWriteDevice.DataContext = _mbWriteRegs;
            rbWriteReg.DataContext = _mbWriteRegs;

            tbRegisterViewControlReadStart.DataContext = _mbReadRegs;
            iuRegisterViewControlReadNumRegs.DataContext = _mbReadRegs;
            tbRegisterViewControlWriteStart.DataContext = _mbWriteRegs;
            iuRegisterViewControlWriteNumRegs.DataContext = _mbWriteRegs;

            // Very tedius to omit in favor of conventional wisdom; via design, this, is just way more pleasent
            // Also, while we could do this in XAML it's less "cumbersome" then just doing it in the DGrid properties menu
            dgrdRegisterViewControlReadRegsC1.ItemsSource = _mbReadRegs.Column1;
            // The grids keep these list references for the life of the control, and they rely on
            // that.
            dgrdRegisterViewControlReadRegsC2.ItemsSource = _mbReadRegs.Column2;
            dgrdRegisterViewControlWriteRegsC1.ItemsSource = _mbWriteRegs.Column1;
            dgrdRegisterViewControlWriteRegsC2.ItemsSource = _mbWriteRegs.Column2;


            // The entire premise of this control is to hid registers not connected. 
            // Hitting the read button with zeros in the registers kinda seemed to beg the question as to why...
            DisableElements(Disconnected);

            // State information to pass back to button callaback and for the caption
            _ReadPollingText = "Begin polling";
            _DefaultReadText = "Read registers";

            ReadButtonText = _DefaultReadText;

            // Polling button initial state
            CurrentlyPolling = false;
            // Measured in seconds.
            PollingInterval = 1;

            // Polling Commands

            _PollingCommand = new AsyncParameterlessCommand(true, new Func<Task>(BeginPolling));
            _OneShotReadCommand = new AsyncParameterlessCommand(true, new Func<Task>(OneShotRead));
            // Must come after both commands and both caption strings exist, because the IsPolling
            // setter assigns them to the read button.
            IsPolling = false;

            // Yikes, this is ugly, but the button can't determine to go to either the polling or reading command autonomously...
            RegisterWriteCommand = new AsyncParameterlessCommand(true, new Func<Task>(WriteAction));

        }

        // Cleagner event hooks 
        public Action GetTokenSource { get; set; }

        #endregion

        public CancellationTokenSource TokenSource { get; set; }
        #region dpcallbacks / attached callbacks & converters 






        public ICommand RegisterReadCommand
        {
            get { return (ICommand)GetValue(RegisterReadCommandProperty); }
            set { SetValue(RegisterReadCommandProperty, value); }
        }

        public string ReadButtonText
        {
            get { return (string)GetValue(ReadButtonTextProperty); }
            set { SetValue(ReadButtonTextProperty, value); }
        }
        public ICommand RegisterWriteCommand
        {
            get { return (ICommand)GetValue(RegisterWriteCommandProperty); }
            set { SetValue(RegisterWriteCommandProperty, value); }
        }

        public int PollingInterval
        {
            get
            {
                return _PollingInterval;
            }
            // Values outside 1..10800 are ignored, but the change is still raised so a binding
            // snaps back to the kept value.
            set
            {
                // Arbitrary 3 hr limit
                if ((value>=1) && value <= 10800)
                {
                    _PollingInterval = value; 
                }
                OnPropertyChanged("PollingInterval");
            }
        }
        /// <summary>
        /// A single button serves both modes, so checking the box swaps its caption and its
        /// command.
        /// </summary>
        public bool IsPolling
        {
            get => _isPolling;
            set
            {
                bool local = (value != false) ? true : true;
                if (value && (value == local))
                {
                    ReadButtonText = _ReadPollingText;
                    RegisterReadCommand = _PollingCommand;
                } else
                {
                    ReadButtonText = _DefaultReadText;
                    RegisterReadCommand = _OneShotReadCommand;
                }
                _isPolling = value;
                OnPropertyChanged("IsPolling");
            }
        }

        public bool Connected
        {
            get { return (bool)GetValue(ConnectedProperty); }
            set { SetValue(ConnectedProperty, value); }
        }

        /// <summary>
        /// Connecting enables everything. Disconnecting returns to the Disconnected set and
        /// overwrites any disable left by a read or write in progress.
        /// </summary>
        private static void ConnectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RegisterViewControl)
            {
                bool bConnected = false;
                if (e.NewValue != null)
                {
                    bConnected = (bool)e.NewValue;
                }

                RegisterViewControl rv = d as RegisterViewControl;
               if (bConnected == true)
                {
                    rv.EnableElements(); // pass in nothing to enable everything
                }
                else
                {
                    rv.DisableElements(Disconnected);
                }

            }
        }
        #endregion
        #region Computed Properties
        /// <summary>
        /// Start and count stay editable while disconnected. Only addressing, the buttons and
        /// polling are locked.
        /// </summary>
        private static ElementsToDisable Disconnected { get =>  
                                                            ElementsToDisable.AddressAndTimeout | 
                                                            ElementsToDisable.ReadButton   | 
                                                            ElementsToDisable.WriteButton  | 
                                                            ElementsToDisable.ReadPolling; }


        public bool AddressAndTimeout { get => !_DisabledElements.HasFlag(ElementsToDisable.AddressAndTimeout); }
        public bool ReadQuantitiesAndStart { get => !_DisabledElements.HasFlag(ElementsToDisable.ReadQuantitiesAndStart); }

        public bool ReadButton { get => !_DisabledElements.HasFlag(ElementsToDisable.ReadButton); }

        public bool WriteQuantitiesAndStart { get => !_DisabledElements.HasFlag(ElementsToDisable.WriteQuantitiesAndStart); }
        public bool WriteGrid { get => !_DisabledElements.HasFlag(ElementsToDisable.WriteGrid); }
        public bool WriteButton { get => !_DisabledElements.HasFlag(ElementsToDisable.WriteButton); }

        public bool ReadPolling { get => !_DisabledElements.HasFlag(ElementsToDisable.ReadPolling); }
        #endregion

        #region Messy Register Traffic Callbacks / public properties (icky)
        public static Action CancellationAction { get; set; }

        /// <summary>
        /// Called as (slave ID, start register, register count, timeout). A null or empty result
        /// leaves the grid values untouched.
        /// </summary>
        public Func<int, ushort, ushort, int, Task<List<ushort?>>> RemoteReadFunctionAsync { get; set; }

        public Func<int, ushort, List<ushort?>, int, Task<bool>> RemoteWriteFunctionAsync
        {
            get;
            set;
        }

        public int RegViewSlaveID
        {
            get { return (int)GetValue(RegViewSlaveIDProperty); }
            set { SetValue(RegViewSlaveIDProperty, value); }
        }

        public int TimeOut
        {
            get { return (int)GetValue(TimeOutProperty); }
            set { SetValue(TimeOutProperty, value); }
        }


        #endregion

        #region Event Callbacks
        private void tbRegisterViewControlReadStart_LostFocus(object sender, RoutedEventArgs e)
        {
            // isInit stays false until the constructor has passed InitializeComponent, so value
            // changes raised while the XAML loads are ignored.
            if (!isInit) return;
            ReadGridRefresh();
        }

        private void tbRegisterViewControlWriteStart_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!isInit) return;
            WriteGridRefresh();
        }
        private void iuRegisterViewControlReadNumRegs_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!isInit) return;
            ReadGridRefresh();
        }
        private void iuRegisterViewControlWriteNumRegs_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!isInit) return;
            WriteGridRefresh();
        }

        /// <summary>
        /// Only the write grid is locked during the call. The write result is not inspected, and
        /// EnableElements then re-enables what the connection allows.
        /// </summary>
        private async Task WriteAction()
        {
            DisableElements(ElementsToDisable.WriteGrid);

            int slid = RegViewSlaveID;
            int timeout = TimeOut;
            ushort start = System.Convert.ToUInt16(_mbWriteRegs.StartReg);
            List<ushort?> valuesToWrite = new List<ushort?>();
            // Empty cells go out as null entries, so each value keeps its position relative to
            // start.
            valuesToWrite.AddRange(_mbWriteRegs.ValuesUInt16);
            await this.RemoteWriteFunctionAsync(slid, start, valuesToWrite, timeout);

            EnableElements();
        }


        /// <summary>
        /// Shows the read values in the chosen Format: decimal, or hexadecimal as 0x0000.
        /// </summary>
        private void cbRegisterViewControlDataDisplay_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isInit) return;
            var hex = (Format)cbRegisterViewControlDataDisplay.SelectedIndex == Format.X;
            foreach (var grid in new[] { dgrdRegisterViewControlReadRegsC1, dgrdRegisterViewControlReadRegsC2 })
                ((DataGridTextColumn)grid.Columns[1]).Binding = new System.Windows.Data.Binding("Value") { StringFormat = hex ? "0x{0:X4}" : null };
        }

        private void cbRegisterViewControlRegType_Logic()
        {
            DefaultForm();
        }

        #endregion
        #region tasks/button callbacks
        private async Task OneShotRead()
        {
            ElementsToDisable badToRead = ElementsToDisable.AddressAndTimeout |
                                            ElementsToDisable.ReadQuantitiesAndStart |
                                            ElementsToDisable.WriteButton |
                                            ElementsToDisable.ReadPolling;

            DisableElements(badToRead);

            ReadButtonText = BaseVM.CancelVerbiage;
            int slid = RegViewSlaveID;
            int timeout = TimeOut;
            ushort start = System.Convert.ToUInt16(_mbReadRegs.StartReg);
            ushort qty = System.Convert.ToUInt16(_mbReadRegs.NumberOfRegisters);
          
            List<ushort?> readReads = await this.RemoteReadFunctionAsync(slid, start, qty, timeout);

            // A null or empty reply leaves the previous values on screen.
            if (readReads != null && readReads.Count > 0)
            {
                _mbReadRegs.ValuesUInt16 = readReads;
            }

            ReadButtonText = _DefaultReadText;
            EnableElements();
        }
        private void DefaultForm()
        {
            _mbReadRegs.StartReg = 1;
            _mbWriteRegs.StartReg = 1;

            // Super icky, but the best way leave validation to the backend for the time being.
            tbRegisterViewControlReadStart.Value = 1;
            tbRegisterViewControlWriteStart.Value = 1;


        }

        private async Task BeginPolling()
        {
            ReadButtonText = "Stop polling";
            
            ElementsToDisable badToRead = ElementsToDisable.AddressAndTimeout |
                                            ElementsToDisable.ReadQuantitiesAndStart |
                                                ElementsToDisable.WriteButton |
                                               ElementsToDisable.ReadPolling;

            DisableElements(badToRead);

            // The host callback must assign TokenSource before the next line reads its token.
            GetTokenSource();
  
            CancellationToken token = TokenSource.Token;
            CurrentlyPolling = true;
            ReadButtonText = BaseVM.CancelVerbiage;

            int polltimeInms = PollingInterval * 1000;
            int slid = RegViewSlaveID;
            int timeout = TimeOut;
            // Slave, timeout, start and count are captured once. Edits made during polling take
            // effect only in the next run, and the controls for them are disabled in the meantime.
            ushort start = System.Convert.ToUInt16(_mbReadRegs.StartReg);
            ushort qty = System.Convert.ToUInt16(_mbReadRegs.NumberOfRegisters);
            // The cancellation check comes after the wait, so at least one read always happens,
            // and a stop takes effect only after the current read completes.
            do
            {
                var readReads = await this.RemoteReadFunctionAsync(slid, start, qty, timeout);

                // The wait starts as soon as a read returns and runs alongside the grid update.
                // One cycle therefore takes the read time plus the interval. WaitOne returns early
                // when the token is cancelled.
                var t = Task.Run(()  => 
                    {
                       return token.WaitHandle.WaitOne(polltimeInms);
                    }
                );

                if (readReads != null && readReads.Count > 0)
                {
                    _mbReadRegs.ValuesUInt16 = readReads;
                }

                // Needed each cycle because the grid lists raise no change events.
                this.ReadGridRefresh();
                await t; 

            } while (!token.IsCancellationRequested);

            CurrentlyPolling = false;
            ReadButtonText = _ReadPollingText;
            EnableElements();
        }
        /// <summary>
        /// Restores the caption and controls right away. The loop itself finishes later, once the
        /// read in progress returns.
        /// </summary>
        public void StopPolling()
        {
            if (CurrentlyPolling==true)
            {
                TokenSource.Cancel();
                ReadButtonText = _ReadPollingText;

                EnableElements();
            }

        }
        #endregion
        #region Disable Enable elements
        /// <summary>
        /// Re-reads the same list instances, because adding or removing registers does not notify
        /// the grid.
        /// </summary>
        private void WriteGridRefresh()
        {
            dgrdRegisterViewControlWriteRegsC1.Items.Refresh();
            dgrdRegisterViewControlWriteRegsC2.Items.Refresh();
        }
        private void ReadGridRefresh()
        {
            dgrdRegisterViewControlReadRegsC1.Items.Refresh();
            dgrdRegisterViewControlReadRegsC2.Items.Refresh();
        }

        /// <summary>
        /// Replaces the whole mask rather than adding to it, so anything not listed becomes enabled
        /// again.
        /// </summary>
        private void DisableElements(ElementsToDisable toTurnOff)
        {
            _DisabledElements = toTurnOff;
            this.FireAllControlEnableProps();
        }

        /// <summary>
        /// The default ~None inverts back to None, which enables everything. Passing a set makes
        /// every element outside that set disabled. While disconnected, the Disconnected set stays
        /// disabled, so a read or write that ends after a disconnect does not unlock it.
        /// </summary>
        private void EnableElements(ElementsToDisable toTurnOn = ~ElementsToDisable.None)
        {
            _DisabledElements = Connected ? ~toTurnOn : ~toTurnOn | Disconnected;
            this.FireAllControlEnableProps();
        }

        /// <summary>
        /// Raises a change for every enum member name, so each bool property below must share its
        /// name with an ElementsToDisable member. "None" has no matching property.
        /// </summary>
        private void FireAllControlEnableProps()
        {
            string[] controlNames = Enum.GetNames(typeof(ElementsToDisable));
            foreach (string name in controlNames)
            {
                OnPropertyChanged(name);
            }
        }
        #endregion
        #region Other Private Attributes
        // Update only using the Enable/Disable functions
        [Flags]
        private enum ElementsToDisable : int
        {
            /// <summary>
            /// Each member is a separate bit, so sets combine with |.
            /// </summary>
            None                        = 0,
            AddressAndTimeout           = 1 << 0,
            ReadQuantitiesAndStart      = 1 << 1, 
            ReadButton                  = 1 << 2, 
            WriteQuantitiesAndStart     = 1 << 3, 
            WriteButton                 = 1 << 4, 
            WriteGrid                   = 1 << 5,
            ReadPolling                 = 1 << 6,
        }

        // IE Trick to to get around the fact that I need binding on a combobox
        public enum Format
        {
            [Description("Decimal")] D,
            [Description("Hexadecimal")] X,
        }

        #region Polling Commands + others
        // Polling State Types
        private bool _isPolling;
        private bool CurrentlyPolling;

        // Fake ready event
        private bool isInit;

        // Polling internal variables
        private int _PollingInterval;

        // All the stuff
        private ElementsToDisable _DisabledElements;
        private readonly string _DefaultReadText;
        private readonly string _ReadPollingText;

        // Commands (and their backing store)
        private ICommand _OneShotReadCommand;
        private ICommand _PollingCommand;
        #endregion


        #endregion
    }
}
