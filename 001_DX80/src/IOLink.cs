using System.Linq;
using System.ComponentModel;

namespace DX80
{
    /// <summary>
    /// Primary class for establishing communication link memory
    /// </summary>
    public class IOLink : INotifyPropertyChanged
    {
        /// <summary>
        /// Instantiates the basic parameters of one IO link.  Defaults to 1 to 9 linkage.
        /// </summary>
        public IOLink()
        {
            // Assigning through the properties raises notifications, which have no subscribers
            // yet. A new link starts flagged for writing.
            SourceDevice = LinkedRadio.None;
            DestinationDevice = LinkedRadio.None;

            SourceIOPoint = 1;
            DestinationIOPoint = 9;

            WriteIOLink = true;
        }

            //used as the communications buffers
            //converted msg data:
                protected LinkedRadio _FromDevice;
                protected int _FromIOPoint;

                protected LinkedRadio _ToDevice;
                protected int _ToIOPoint;

            protected bool _SourcePacked;

            /// <summary>
            /// Indictes whether to send this IOLink to a node for writing
            /// </summary>
            public bool WriteIOLink
            {
                get;
                set;
            }

            /// <summary>
            /// Indictes the source device of this IO link as described in the LinkedRadio enum
            /// </summary>
            public LinkedRadio SourceDevice
            {
                get
                {
                    return _FromDevice;
                }
                set
                {
                    _FromDevice = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Indicates the IO point on the source device of this IO link as a value from 1-8
            /// </summary>
            public int SourceIOPoint
            {
                get
                {
                    return _FromIOPoint;
                }
                set
                {
                    // Values outside 1–8 are ignored, yet the notification is still raised so a
                    // bound control re-reads the kept value.
                    if (value >= 1 && value <= 8)
                        _FromIOPoint = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Indicates the destination device as described in the LinkedRadio enum
            /// </summary>
            public virtual LinkedRadio DestinationDevice
            {
                get
                {
                    return _ToDevice;
                }
                set
                {
                    _ToDevice = value;
                    // Removing the destination also drops packing. Every assignment flags the link
                    // for writing and refreshes InUse, which is derived from this value.
                    if (value == LinkedRadio.None)
                        SourcePacked = false;

                    WriteIOLink = true;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(InUse));

                    OnPropertyChanged(nameof(DestinationIOPoint));
                }
            }

            /// <summary>
            /// Gets or sets the destination device in integer format.  
            /// 
            /// If set, the 7th bit indicates whether we should pack the source.
            /// </summary>
            public int DestinationDeviceInt
            {
                get
                {
                    // No destination encodes as 0 whatever the packing flag; otherwise bit 0x80
                    // marks packing. Example: a packed destination of value 5 gives 0x85.
                    int var = 0;
                    if (DestinationDevice != LinkedRadio.None)
                    {
                        var = (int)DestinationDevice;
                        if (SourcePacked)
                            var |= 0x80;
                    }
                    return var;
                }
                set
                {
                    // Bit 0x80 is the packing flag and the low seven bits are the device. Only 100
                    // or 1–47 are accepted; any other device number leaves the destination as it
                    // was and clears packing.
                    bool packed = ((value & 0x80) == 0x80) ? true : false;
                    int device = value & 0x7F;
                    if ((device == 100) || ((device >= 1) && (device <= 47)))
                    {
                        SourcePacked = packed;
                        if (value == 100)
                            DestinationDevice = LinkedRadio.Gateway;
                        else
                            DestinationDevice = (LinkedRadio)device;
                    }
                    else
                        SourcePacked = false;
                }
            }

            /// <summary>
            /// Gets or sets the destination IO point of this IO link.  Only sets if the value is zero or between 9-16
            /// </summary>
            public virtual int DestinationIOPoint
            {
                get
                {
                    return _ToIOPoint;
                }
                set
                {
                    // Only 0 or 9–16 are stored and flag the link for writing. Other values are
                    // ignored but still raise the notification.
                    if ((value == 0) || ((value >= 9) && (value <= 16)))
                    {
                        _ToIOPoint = value;
                        WriteIOLink = true;
                    }
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Gets or sets the destination IO point of this IO link in an integer format
            /// </summary>
            public int DestinationIOPointInt
            {
                get
                {
                    int var = _ToIOPoint;
                    // Reports 0 whenever there is no destination device, whatever point is stored.
                    if (_ToDevice == LinkedRadio.None)
                    {
                        var = 0;
                    }

                    return var;
                }
            }

            /// <summary>
            /// True if the source ioPoint will be packed at the remote destination
            /// </summary>
            public bool SourcePacked
            {
                get
                {
                    return _SourcePacked;
                }
                set
                {
                    _SourcePacked = value;

                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Returns true if this ioLink has been set to communicate with any device.
            /// </summary>
            public bool InUse
            {
                get
                {
                    return (DestinationDevice != LinkedRadio.None);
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
        /// <param name="name">Name of the property changed</param>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
