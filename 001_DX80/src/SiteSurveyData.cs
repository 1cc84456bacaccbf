using System.Linq;
using System.ComponentModel;

namespace DX80
{
    /// <summary>
    /// Datas structure for the site survey results.  Hooked up to UI elements for binding
    /// </summary>
    public class SiteSurveyData : INotifyPropertyChanged
    {
        /// <summary>
        /// Node ID that these results were recieved from
        /// </summary>
        public int NodeID
        {
            // These auto-properties raise no change notification themselves. Fill them, then call
            // NotifyAll so bound elements pick up the new counts.
            get;
            set;
        }

        /// <summary>
        /// Number of RSSI level greens
        /// </summary>
        public int Green
        {
            get;
            set;
        }

        /// <summary>
        /// Number of RSSI level yellows
        /// </summary>
        public int Yellow
        {
            get;
            set;
        }
        /// <summary>
        /// Number of RSSI level reds
        /// </summary>
        public int Red
        {
            get;
            set;
        }
        /// <summary>
        /// Missed packets
        /// </summary>
        public int Missed
        {
            get;
            set;
        }

        /// <summary>
        /// Causes the binding to update
        /// </summary>
        public void NotifyAll()
        {
            // Raises every property, so bindings refresh even for values that did not change.
            OnPropertyChanged(nameof(Green));
            OnPropertyChanged(nameof(Yellow));
            OnPropertyChanged(nameof(Red));
            OnPropertyChanged(nameof(Missed));
            OnPropertyChanged(nameof(NodeID));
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
