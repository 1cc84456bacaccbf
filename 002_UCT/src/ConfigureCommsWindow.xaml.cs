using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Comms;
using System.ComponentModel;
using System.IO.Ports;
using System.Net;
using System.Threading;
using UCT.ViewModels;
using System.Runtime.CompilerServices;

namespace UCT
{
    public sealed partial class ConfigureCommsWindow : Window, INotifyPropertyChanged
    {
        #region -- C-Tor --
        // Constructor - wire-up UI components
        public ConfigureCommsWindow()
        {
            // Set before InitializeComponent so every element built from the XAML inherits en-us
            // for binding conversions, whatever the machine culture.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.GetCultureInfo("en-us").IetfLanguageTag);
            this.InitializeComponent();

            // The XAML bindings (IsSerial, SerialPorts, StatusText and the rest) resolve against
            // this window's own properties.
            this.DataContext = this;

            // Fills SerialPorts and selects its first entry. The handler ignores its arguments, so
            // placeholder ones are passed.
            refreshCommPorts_Click(new object(), new RoutedEventArgs()); // refresh Serial port list
            UsingTheComms = false;
        }

        public enum CloseStatus { None, Cancel, Close, Connect, Force }
        #endregion

        #region -- Properties --

        public static readonly DependencyProperty SerialPortsProperty = DependencyProperty.Register("SerialPorts", typeof(ObservableCollection<string>), typeof(ConfigureCommsWindow), new PropertyMetadata(new ObservableCollection<string>()));
        public ObservableCollection<string> SerialPorts
        {
            get { return (ObservableCollection<string>)GetValue(SerialPortsProperty); }
            set { SetValue(SerialPortsProperty, value); }
        }

        /// <summary>Property to get/set the function to call when Connect button is clicked</summary>
        // consider calling a batch of setup functions rather than just 1
        public Func<CancellationToken, System.Threading.Tasks.Task> ConnectionFunc { get; set; }
        // for now use Action, since func<void> seems awkward
        public Action ForceConnectFunc { get; set; }

        public static readonly DependencyProperty IsDXMConnectionProperty = DependencyProperty.Register("IsDXMConnection", typeof(bool), typeof(ConfigureCommsWindow), new PropertyMetadata(false)); // init value needed since some logic is reliant on whether someone sets this true or not
        public bool IsDXMConnection
        {
            get { return (bool)GetValue(IsDXMConnectionProperty); }
            set { SetValue(IsDXMConnectionProperty, value); }
        }  

        public static readonly DependencyProperty DXMRadioOnPort5Property = DependencyProperty.Register("DXMRadioOnPort5", typeof(bool), typeof(ConfigureCommsWindow), new PropertyMetadata(false));
        public bool DXMRadioOnPort5
        {
            get { return (bool)GetValue(DXMRadioOnPort5Property); }
            set { SetValue(DXMRadioOnPort5Property, value); }
        }

        public static readonly DependencyProperty IsSerialProperty = DependencyProperty.Register("IsSerial", typeof(bool), typeof(ConfigureCommsWindow), new PropertyMetadata(false)); // init value needed since some logic is reliant on whether someone sets this true or not
        public bool IsSerial
        {
            get { return (bool)GetValue(IsSerialProperty); }
            set
            {
                SetValue(IsSerialProperty, value); // init value needed since some logic is reliant on whether someone sets this true or not
            } 
        }
        public static readonly DependencyProperty IsTCPProperty = DependencyProperty.Register("IsTCP", typeof(bool), typeof(ConfigureCommsWindow), new PropertyMetadata(false));
        public bool IsTCP
        {
            get { return (bool)GetValue(IsTCPProperty); }
            set {   SetValue(IsTCPProperty, value); } // init value needed since some logic is reliant on whether someone sets this true or not
        }
        /// <summary>
        /// 502 matches what Connect_Checked sets for rbTCP; rbDXMTCP sets 8844 instead.
        /// </summary>
        public static readonly DependencyProperty TCPPortProperty = DependencyProperty.Register("TCPPort", typeof(int), typeof(ConfigureCommsWindow), new PropertyMetadata(502 ));
        public int TCPPort //TCP Port is stored and refreshed here.
        {
            get { return (int)GetValue(TCPPortProperty); }
            set { SetValue(TCPPortProperty, value);  }

        }
        public static readonly DependencyProperty LineSilenceProperty = DependencyProperty.Register("LineSilence", typeof(int), typeof(ConfigureCommsWindow), new PropertyMetadata(55));
        public int LineSilence
        {
            get { return (int)GetValue(LineSilenceProperty); }
            set { SetValue(LineSilenceProperty, value);  }
        }
        public static readonly DependencyProperty TimeoutSecProperty = DependencyProperty.Register("TimeoutSec", typeof(double), typeof(ConfigureCommsWindow), new PropertyMetadata(0.5));
        public double TimeoutSec
        {
            get { return (double)GetValue(TimeoutSecProperty); }
            set { SetValue(TimeoutSecProperty, value); }
        }
        public static readonly DependencyProperty RetriesProperty = DependencyProperty.Register("Retries", typeof(int), typeof(ConfigureCommsWindow), new PropertyMetadata(3)); // default = 3
        public int Retries
        {
            get { return (int)GetValue(RetriesProperty); }
            set { SetValue(RetriesProperty, value);  }
        }
        public static readonly DependencyProperty DeviceIPAddressProperty = DependencyProperty.Register("DeviceIPAddress", typeof(IPAddress), typeof(ConfigureCommsWindow), new PropertyMetadata(new IPAddress(0))); // init
        public IPAddress DeviceIPAddress
        {
            get { return (IPAddress)GetValue(DeviceIPAddressProperty); }
            set { SetValue(DeviceIPAddressProperty, value); }
        }

        public static readonly DependencyProperty StatusTextProperty = DependencyProperty.Register("StatusText", typeof(string), typeof(ConfigureCommsWindow),new PropertyMetadata(""));
        public string StatusText
        {
            get { return (string)GetValue(StatusTextProperty); }
            set { SetValue(StatusTextProperty, value); }
        }
        public static readonly DependencyProperty CurrentSerialPortProperty = DependencyProperty.Register("CurrentSerialPort", typeof(string), typeof(ConfigureCommsWindow), new PropertyMetadata(""));
        public string CurrentSerialPort
        {
            get { return (string)GetValue(CurrentSerialPortProperty); }
            set { SetValue(CurrentSerialPortProperty, value); }
        }

        public uint BaudRate
        {
            // Returns 19200 when nothing is selected, since a null SelectedValue fails TryParse.
            get
            { //little bit of parsing required based on which dropdown it is coming from.
                uint bob = 19200; //default
                if (uint.TryParse((string)cboxBaudRate.SelectedValue, out bob))
                {
                    return bob;
                }
                else
                    return 19200;
            }
            // Only values already in the baud list are applied, compared as strings. For example,
            // 14400 leaves the current selection unchanged.
            set
            {
                if (cboxBaudRate.Items.Contains(value.ToString()))
                {
                    cboxBaudRate.SelectedValue = value.ToString();
                }

            }
        }
        public System.IO.Ports.Parity Parity
        {
            get
            { //little bit of parsing required based on which dropdown it is coming from.
                Parity dratini = Parity.None; //default

                if (cboxParity.SelectedValue != null)
                {
                    //I don't like this enum cast, I'd prefer something more obvious that this enum needs to be in the same order as the values hardcoded in the xaml
                    dratini = (Parity)cboxParity.SelectedIndex;
                }
            
                return dratini;
            }
            set
            {
                if (cboxParity.Items.Contains(value.ToString()))
                {
                    // Parity.ToString() gives the enum name, e.g. "Even", which matches the combo
                    // strings.
                    cboxParity.SelectedValue = value.ToString();
                }
            }
        }

        #region DXM Modbus ID
        /// <summary>DXM Modbus ID- Only used if radio Windows32 is selected (TCP version or S4 version).  This does nothing for serial connection, but is hidden anyways.  This should not change. </summary>
        public static readonly DependencyProperty ModbusIDProperty = DependencyProperty.Register("ModbusID", typeof(int), typeof(ConfigureCommsWindow), new PropertyMetadata(1));
        public int ModbusID
        {
            get { return (int)GetValue(ModbusIDProperty); }
            set { SetValue(ModbusIDProperty, value); }
        } 
        #endregion

        bool _usingTheComms;
        /// <summary>
        /// True only while ConnectionFunc is awaited. Window_Closed checks it so that closing
        /// cancels only a running connect.
        /// </summary>
        public bool UsingTheComms
        {
            get { return _usingTheComms;  }
            set
            {
                _usingTheComms = value;
                OnPropertyChanged(nameof(UsingTheComms));
            }
        }

        #endregion

        #region -- Click Events ---

        /// <summary>Handler for "Connect" button.</summary>
        // sender is determined to be Connect or Cancel based on the text of the button
        private async void Connect_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btnConnect = sender as Button;
                string prevcontent = btnConnect.Content.ToString();
                btnConnect.Content = BaseVM.CancelVerbiage;
                btnConnect.Click -= Connect_Click;
                btnConnect.Click += btnCancel_Click;

                UsingTheComms = true;
                // Clears the previous attempt's status before the new one starts.
                StatusText = "";

                // A fresh source per connect, so an earlier cancelled attempt does not cancel this
                // one.
                _CancelNetworkConnect = new CancellationTokenSource();
                CancellationToken ct = _CancelNetworkConnect.Token; // parent token

                await ConnectionFunc(ct); //This function returns to the VM, the configure comms button, which resets to default state.

                // If Cancel was pressed, btnCancel_Click has already unhooked itself, so this
                // removal does nothing. Either way exactly one Connect_Click handler is attached
                // afterwards, since it removed itself before the await.
                btnConnect.Content = prevcontent;
                btnConnect.Click -= btnCancel_Click;
                btnConnect.Click += Connect_Click;

                UsingTheComms = false;
            }
        }

        /// <summary>Handler for _Force_ button.</summary>
        private void btnForce_Click(object sender, RoutedEventArgs e)
        {
            // Runs before Close so the forced action happens first. Close then raises
            // Window_Closed, which cancels only if a connect is still running.
            ForceConnectFunc();
            this.Close();
        }

        CancellationTokenSource _CancelNetworkConnect;

        /// <summary>Updates Serial Port list in UI.</summary>
        private void refreshCommPorts_Click(object sender, RoutedEventArgs e)
        {
            // The list is rebuilt from scratch and the selection reset to the first port, even if
            // the previous port is still present.
            SerialPorts.Clear();
            foreach (var item in SerialPort.GetPortNames())
            {
                SerialPorts.Add(item.Trim()); // this is needed as there seems to be some space at the end of the reported string
            }
            // if no ports are found, add a empty string in order to dissplay properly
            if (SerialPorts.Count == 0)
                SerialPorts.Add("");

            // set the serial port to the first per the documentation (since selecting something is optional)
            CurrentSerialPort = SerialPorts.First();
        }

        /// <summary>Handler for "Cancel" button.</summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Send the cancel token...
            if (_CancelNetworkConnect != null &&
                !_CancelNetworkConnect.IsCancellationRequested )
            {
                // Unhooking makes repeated clicks do nothing while cancellation runs.
                // Connect_Click restores its own handler once ConnectionFunc returns.
                if (sender is Button)
                {
                    (sender as Button).Content = "Cancelling operation";
                    (sender as Button).Click -= btnCancel_Click;
                }
                _CancelNetworkConnect.Cancel();
            }
        }

        /// <summary>Cancel network operation when form closes</summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (_CancelNetworkConnect != null &&
                UsingTheComms &&
                !_CancelNetworkConnect.IsCancellationRequested )
            {
                _CancelNetworkConnect.Cancel();
            }
        }


        #endregion

        #region -- Other Radio and Config Events --

        /// <summary>Configures radio buttons for TCP Configuration.</summary>
        private void Connect_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton x = sender as RadioButton;

            // Cleared first so that only the two DXM cases leave it true.
            IsDXMConnection = false;

            switch (x.Name)
            {
                case "rbTCP": //Modbus DXM
                    TCPPort = 502;
                    IsSerial = false;
                    IsTCP = true;
                    break;
                case "rbDXMTCP": //DXM Connection
                    TCPPort = 8844;
                    IsSerial = false;
                    IsTCP = true;
                    IsDXMConnection = true;
                    break;
                case "rbDXMSerial":
                    IsSerial = true;
                    IsTCP = false;
                    IsDXMConnection = true;
                    break;
                case "rbSerial": //Modbus DXM
                default:
                    IsSerial = true;
                    IsTCP = false;
                    break;
            }
            // Both read ConnectType from the radio buttons, which already reflect this Checked
            // event. They overwrite any baud rate or timeout the user chose before switching type.
            ToggleTimeouts();
            ToggleBaudRates();

        }

        /// <summary>
        /// Handles both Checked and Unchecked. With DXM TCP selected, the box switches ConnectType
        /// between DXMHTTP and DXMVPN, and so the timeout between 0.5 s and 90 s.
        /// </summary>
        private void cbDXMVPN_Checked(object sender, RoutedEventArgs e)
        {
            ToggleTimeouts();
            ToggleBaudRates();
        }

        private void ToggleTimeouts()
        {
            // Every type uses 0.5 s except DXMVPN, which uses 90 s. When no radio button is
            // checked the timeout is left as is.
            switch (ConnectType)
            {
                case ConnectionType.TCP:
                    //Timeout and retries are no longer stored in the VM as items. Only seen by the comms library.
                    TimeoutSec = 0.500;
                    break;
                case ConnectionType.DXMHTTP:
                    //Timeout and retries are no longer stored in the VM as items. Only seen by the comms library.
                    TimeoutSec = 0.500;
                    break;   
                case ConnectionType.Serial:
                    //Timeout and retries are no longer stored in the VM as items. Only seen by the comms library.
                    TimeoutSec = 0.500;
                    break;
                case ConnectionType.DXMHTTPS:
                    TimeoutSec = 0.500;
                    break;
                case ConnectionType.DXMVPN:
                    TimeoutSec = 90;
                    break;
                default:
                    break;
            }

        }


        /// <summary>Methods to auto toggle BaudRate when the device type changes (and to toggle it back when device type changes).</summary>
        private void ToggleBaudRates()
        {
            // Both values are in the baud list, so the BaudRate setter always applies them.
            switch (ConnectType)
            {
                case ConnectionType.DXMHTTP:
                case ConnectionType.DXMHTTPS:
                case ConnectionType.DXMVPN:
                    BaudRate = 115_200;
                    break;   
                default:
                    BaudRate = 19_200;
                    break;
            }

        }

        public ConnectionType ConnectType
        {
            get
            {
                // Buttons are tested in this order, and if none is checked default(ConnectionType)
                // is returned. The VPN box only counts with rbDXMTCP; rbDXMSerial always maps to
                // DXMHTTPS.
                ConnectionType c = default(ConnectionType);
                if (rbSerial.IsChecked == true)
                {
                    c = ConnectionType.Serial;
                }
                else if (rbTCP.IsChecked == true)
                {
                    c = ConnectionType.TCP;
                }
                else if (rbDXMTCP.IsChecked == true)
                {
                    if (cbDXMVPN.IsChecked == true)
                    {
                        c = ConnectionType.DXMVPN;
                    }
                    else
                    {
                        c = ConnectionType.DXMHTTP;
                    }
                }
                else if (rbDXMSerial.IsChecked == true)
                {
                    c = ConnectionType.DXMHTTPS;
                }
                return c;
            }
            // Checking a radio button unchecks the rest of ConnectionGroup and raises
            // Connect_Checked, which sets the port, visibility flags, timeout and baud rate.
            // Setting the type that is already selected raises no event and changes nothing.
            set
            {
                switch (value)
                {
                    case ConnectionType.TCP:
                        rbSerial.IsChecked = false;
                        rbTCP.IsChecked = true;
                        break;
                    case ConnectionType.DXMHTTPS:
                        rbDXMSerial.IsChecked = true;
                        break;
                    case ConnectionType.DXMHTTP:
                        rbDXMTCP.IsChecked = true;
                        cbDXMVPN.IsChecked = false;
                        break;
                    case ConnectionType.DXMVPN:
                        // The radio button is checked before the VPN box, so Connect_Checked may
                        // first see the old VPN state. The VPN box's Checked or Unchecked event
                        // then reruns the toggles with the final state.
                        rbDXMTCP.IsChecked = true;
                        cbDXMVPN.IsChecked = true;
                        break;
                    case ConnectionType.Serial:
                    default:
                        rbSerial.IsChecked = true;
                        rbTCP.IsChecked = false;
                        break;
                }

            }
        }
        #endregion

        #region -- INotifyPropertyChanged --

        public event PropertyChangedEventHandler PropertyChanged;

        // create the OnPropertyChanged method to raise the event 
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // Only UsingTheComms raises this; the dependency properties notify through WPF's own
            // property system.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }



        #endregion

    }

}
