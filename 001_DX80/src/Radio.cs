using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace DX80
{
    /// <summary>
    /// Base for every radio: an ID, a name for the device, eight inputs numbered 1-8 and eight
    /// outputs numbered 9-16.
    /// </summary>
    public abstract class Radio : System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructor(s)

        /// <summary>
        /// Contstructor.
        /// </summary>
        /// <param name="id">Radio ID to set</param>
        public Radio(int id)
        {
            // Must run first: it creates the two lists the loops below fill.
            ConstructorActions(id);

            // Points are added in number order, so IOPointByNumber can index inputs by number - 1
            // and outputs by number - 9.
            for (int x = 1; x < 9; x++)
            {
                InputPoints.Add(new Input(x, ID));
            }

            for (int y = 9; y < 17; y++)
            {
                OutputPoints.Add(new Output(y, ID));
            }
        }

        /// <summary>
        /// All constructors should call this.
        /// </summary>
        protected void ConstructorActions(int id)
        {
            ID = id;

            Name = "None";

            // The Name setter always sets WriteName, so it is reset after the name is assigned.
            WriteName = false;

            InputPoints = new List<Input>();
            OutputPoints = new List<Output>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reset this object to the default values
        /// i.e. empty everything.
        /// </summary>
        public virtual void Clear()
        {
            Name = "None";
            // Reset after Name, whose setter sets it to true.
            WriteName = false;

            foreach (Input i in InputPoints)
            {
                i.Clear();
            }

            foreach (Output o in OutputPoints)
            {
                o.Clear();
            }

            // Virtual, so a subclass override also notifies its own properties.
            NotifyAll();
        }

        /// <summary>
        /// Return the IO Point based on the number (1-8) for inputs and (9-16) for outputs
        /// </summary>
        /// <param name="ioNumber"></param>
        /// <returns></returns>
        public IOPoint IOPointByNumber(int ioNumber)
        {
            if (ioNumber >= 1 && ioNumber <= 8)
            {
                return InputPoints[ioNumber - 1];
            }
            else if (ioNumber >= 9 && ioNumber <= 16)
            {
                return OutputPoints[ioNumber - 9];
            }
            else
            {
                // Any number outside 1-16, including 0, throws.
                throw new IndexOutOfRangeException("Attempting to access a non-existent IO point");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the radio ID
        /// </summary>
        public int ID { get; protected set; }

        /// <summary>
        /// Holds the radio name
        /// </summary>
        protected string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                if(value != null)
                {
                    // Upper-cased and cut to 18 characters. Each char is then cast to a byte,
                    // keeping only its low 8 bits, and ASCII decoding turns bytes above 127 into
                    // '?'; SterilizeName then replaces that '?' with a space. Example: "Pump é"
                    // becomes "PUMP  ".
                    value = value.ToUpper();

                    value = value.Length > 18 ? value.Substring(0, 18) : value;

                    IEnumerable<byte> data = value.ToCharArray().Select(x => (byte)x);

                    char[] cChars = System.Text.Encoding.ASCII.GetChars(data.ToArray());

                    // Letters, digits, whitespace and * + - < > are kept. Every other character
                    // becomes a space, so the length stays the same.
                    SterilizeName(ref cChars);

                    string convertedChars = new string(cChars);

                    _Name = convertedChars;

                    // Any set, even to the same value, marks the name for writing. Null stores
                    // "NONE" and is also marked.
                    WriteName = true;
                }
                else
                {
                    _Name = "NONE";

                    WriteName = true;
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Marks whether the name can be written to the radio
        /// </summary>
        public bool WriteName { get; set; }

        /// <summary>
        /// All 8 Inputs on the Radio
        /// </summary>
        public List<Input> InputPoints { get; protected set; }

        /// <summary>
        /// All 8 Outputs on the Radio
        /// </summary>
        public List<Output> OutputPoints { get; protected set; }

        /// <summary>
        /// Returns if anything is set "in use" for this radio
        /// </summary>
        public virtual bool InUse
        {
            get
            {
                // A name set through the setter is upper-cased, so the default given in the
                // constructor is stored as "NONE".
                bool result = this.Name != "None".ToUpperInvariant();

                if (!result)
                {
                    List<IOPoint> listIOPoints = new List<IOPoint>();
                    listIOPoints.AddRange(InputPoints);
                    listIOPoints.AddRange(OutputPoints);

                    var listInUse = from x in listIOPoints
                                    where x.InUse
                                    select x;

                    // The radio is not in use only when the name is the default and no input or
                    // output reports InUse.
                    result = listInUse != null && listInUse.ToList().Count != 0;
                }

                return result;
            }
        }

        #endregion

        #region INotifyPropertyChanged Methods

        /// <summary>
        /// This event is triggered when any binding property (have [CallerMemberName] on the setter)
        /// gets set.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A convenient function to invoke the INotifiPropertyChanged event.
        /// </summary>
        /// <param name="name"></param>
        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // Nothing is raised when there are no subscribers.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Notify all binding properties.
        /// </summary>
        public virtual void NotifyAll()
        {
            OnPropertyChanged(nameof(Name));
        }

        /// <summary>
        /// Usually called prior to sending to the DX80, this 
        /// ensures that names are written correctly
        /// </summary>
        /// <param name="newName"></param>
        protected static void SterilizeName(ref char[] newName)
        {
            // Accepted non-alphanumeric characters
            char[] nonAlphanumerics = { '*', '+', '-', '<', '>' };

            // Check each character, if not alphanumeric or an accepted non-alphanumeric
            // character, replace it with a space.
            newName = newName.Select(x => new { OriginalChar = x, x = char.IsLetterOrDigit(x) || nonAlphanumerics.Contains(x) || char.IsWhiteSpace(x) ? x : ' ' }).Select(x => x.x).ToArray();
        }

        #endregion

    }
}
