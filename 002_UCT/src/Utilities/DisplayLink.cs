using System;
using DX80;

namespace UCT.Utilities
{
    /// <summary>
    /// An input's link as the program shows it: calls its action whenever the destination changes,
    /// and holds the LinkedOutput the link feeds (null while it feeds none).
    /// </summary>
    public class DisplayLink : IOLink
    {
        private readonly Action _linkUpdated;
        private bool _editable = true;
        private LinkedOutput _outputPoint;

        public DisplayLink(Action linkUpdated)
        {
            _linkUpdated = linkUpdated;
        }

        public override LinkedRadio DestinationDevice
        {
            get { return base.DestinationDevice; }
            set
            {
                base.DestinationDevice = value;
                // Null while the base constructor sets the first destination.
                _linkUpdated?.Invoke();
            }
        }

        public override int DestinationIOPoint
        {
            get { return base.DestinationIOPoint; }
            set
            {
                base.DestinationIOPoint = value;
                _linkUpdated?.Invoke();
            }
        }

        public bool Editable
        {
            get { return _editable; }
            set
            {
                _editable = value;
                OnPropertyChanged();
            }
        }

        public LinkedOutput OutputPoint
        {
            get { return _outputPoint; }
            set
            {
                _outputPoint = value;
                OnPropertyChanged();
            }
        }
    }
}
