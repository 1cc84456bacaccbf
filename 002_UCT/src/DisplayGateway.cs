/*
 * Gives the gateway a command per transfer type, each bound to a caller-supplied delegate that
 * takes the radio ID and a point number. Each input and output gets its own read and write command
 * for its point. Each input carries HasLinkingAction, so a link change raises HasLinking.
 * LinkCollection and HasLinking are rebuilt from the inputs on each read, and never cached.
 */
using DX80;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace UCT
{
    /// <summary>
    /// The gateway (radio 0) as the program shows it, built like DisplayNode: linked inputs 1 to 8,
    /// linked outputs 9 to 16, and radio-level commands on point 0.
    /// </summary>
    public class DisplayGateway : Gateway, IDisplayRadio
    {
        private bool _editableParams;
        private bool _editableLinkData;
        private bool _inSystem;

        public DisplayGateway(Func<int, int, Task> readIOPoint, Func<int, int, Task> writeIOPoint, Func<int, int, Task> readParams, Func<int, int, Task> writeParams,
                              Func<int, int, Task> readIOLink, Func<int, int, Task> writeIOLink, Func<int, int, Task> readAll, Func<int, int, Task> writeAll)
        {
            // ID is passed by value here, so each command keeps the ID the gateway has at
            // construction.
            GetAll = new AsyncReadWriteCommand(ID, 0, true, readAll);
            SendAll = new AsyncReadWriteCommand(ID, 0, true, writeAll);
            GetParameters = new AsyncReadWriteCommand(ID, 0, true, readParams);
            SendParameters = new AsyncReadWriteCommand(ID, 0, true, writeParams);
            GetAllIOPoints = new AsyncReadWriteCommand(ID, 0, true, readIOPoint);
            SendAllIOPoints = new AsyncReadWriteCommand(ID, 0, true, writeIOPoint);
            SendIOLink = new AsyncReadWriteCommand(ID, 0, true, writeIOLink);
            GetIOLink = new AsyncReadWriteCommand(ID, 0, true, readIOLink);

            // Cleared first so the lists hold only the points added below.
            InputPoints.Clear();
            for (int j = 1; j <= 8; j++)
                InputPoints.Add(new LinkedInput(j, ID, new AsyncReadWriteCommand(ID, j, true, readIOPoint), new AsyncReadWriteCommand(ID, j, true, writeIOPoint), HasLinkingAction));

            OutputPoints.Clear();
            for (int i = 9; i <= 16; i++)
                OutputPoints.Add(new LinkedOutput(i, ID, new AsyncReadWriteCommand(ID, i, true, readIOPoint), new AsyncReadWriteCommand(ID, i, true, writeIOPoint)));

            // Setting these runs their setters: NotifyAll, and Editable pushed to every input's
            // link.
            EditableParams = true;
            EditableLinkData = true;
        }

        /// <summary>
        /// Passed to each LinkedInput, so any link change lets views re-read HasLinking.
        /// </summary>
        private void HasLinkingAction()
        {
            OnPropertyChanged(nameof(HasLinking));
        }

        /// <summary>Clears the gateway, then unlinks every input.</summary>
        public void Reset()
        {
            // Each destination set below goes through the link's setter and runs its update
            // action.
            Clear();
            foreach (var link in LinkCollection)
                link.DestinationDevice = LinkedRadio.None;
        }

        public ICommand SendIOLink { get; protected set; }
        public ICommand GetIOLink { get; protected set; }
        public ICommand GetAll { get; protected set; }
        public ICommand SendAll { get; protected set; }
        public ICommand GetParameters { get; protected set; }
        public ICommand SendParameters { get; protected set; }
        public ICommand GetAllIOPoints { get; protected set; }
        public ICommand SendAllIOPoints { get; protected set; }

        public bool EditableParams
        {
            get { return _editableParams; }
            set
            {
                _editableParams = value;
                NotifyAll();
                OnPropertyChanged(nameof(EditableParams));
            }
        }

        public bool EditableLinkData
        {
            get { return _editableLinkData; }
            set
            {
                // Each link is cast to DisplayLink, so an input whose LinkedTo is another IOLink
                // type throws here. Links are updated before the field is stored.
                foreach (var link in LinkCollection)
                    ((Utilities.DisplayLink)link).Editable = value;

                _editableLinkData = value;
                OnPropertyChanged(nameof(EditableLinkData));
            }
        }

        public string LinkingDescription
        {
            get { return "Gateway"; }
        }

        public List<IOLink> LinkCollection
        {
            // A new list on every read. Adding to or removing from it changes nothing, but its
            // items are the live link objects.
            get { return InputPoints.Select(x => (IOLink)((LinkedInput)x).LinkedTo).ToList(); }
        }

        public bool InSystem
        {
            get { return _inSystem; }
            set
            {
                _inSystem = value;
                OnPropertyChanged(nameof(InSystem));
            }
        }

        public bool HasLinking
        {
            // Computed on every read from the current links.
            get { return LinkCollection.Any(x => x.DestinationDevice != LinkedRadio.None); }
        }
    }
}
