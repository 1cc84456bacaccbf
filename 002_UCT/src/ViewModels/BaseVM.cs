using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UCT.ViewModels
{
    /// <summary>
    /// Base of the view models: property-change plumbing and the caption a running, cancellable
    /// command puts on its button.
    /// </summary>
    public abstract class BaseVM : INotifyPropertyChanged
    {
        public static string CancelVerbiage { get; } = "Cancel";

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Stores the value and raises the change when it differs.</summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (!Equals(field, value))
            {
                field = value;
                OnPropertyChanged(name);
            }
        }
    }
}
