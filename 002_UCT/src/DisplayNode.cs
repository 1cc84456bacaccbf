/*
 * Builds a node whose points are wired to caller-supplied async delegates. Each command carries
 * the node id and a point number: 0 for node-wide reads and writes, 1–8 for the eight LinkedInput
 * points and 9–16 for the eight LinkedOutput points. Each input's link gets a callback that
 * re-raises HasLinking, because that value is computed by scanning the links. EditableLinkData
 * pushes its flag into every input's link. Reset clears the node and then zeroes every link's
 * destination.
 */
using DX80;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UCT.Utilities;

namespace UCT
{
    public class DisplayNode : Node, IDisplayRadio
    {
        private bool _editableParams;
        private bool _editableLinkData;

        public DisplayNode(int id, Func<int, int, Task> readIOPoint, Func<int, int, Task> writeIOPoint, Func<int, int, Task> readParams, Func<int, int, Task> writeParams, 
                                   Func<int, int, Task> readIOLink, Func<int, int, Task> writeIOLink, Func<int, int, Task> readAll, Func<int, int, Task> writeAll)
            : base(id)
        {
            // The EditableLinkData setter on the next line updates only entries that are already
            // LinkedInput, and the linked inputs are added further down, so on this call it
            // records the flag for the links created below but does not apply it to them.
            EditableParams = true;
            EditableLinkData = true;

            //ALL
            this.GetAll = new AsyncReadWriteCommand(id, 0, true, readAll);
            this.SendAll = new AsyncReadWriteCommand(id, 0, true, writeAll);

            //Params
            this.GetParameters = new AsyncReadWriteCommand(id, 0, true, readParams);
            this.SendParameters = new AsyncReadWriteCommand(id, 0, true, writeParams);

            //IO
            this.GetAllIOPoints = new AsyncReadWriteCommand(id, 0, true, readIOPoint);
            this.SendAllIOPoints = new AsyncReadWriteCommand(id, 0, true, writeIOPoint);

            //LinkedIO
            this.SendIOLink = new AsyncReadWriteCommand(id, 0, true, writeIOLink);
            this.GetIOLink = new AsyncReadWriteCommand(id, 0, true, readIOLink);

            //Replace the base class IOPoints with our extended versions.
            //Inputs
            this.InputPoints.Clear();
            // Inputs are numbered 1 to 8 (j + 1). Each input shares readIOPoint/writeIOPoint with
            // the outputs and differs only by its point number. HasLinkingAction lets a link
            // change refresh HasLinking.
            for (int j = 0; j < 8; j++)
                this.InputPoints.Add(new LinkedInput(j + 1, id, new AsyncReadWriteCommand(id, j + 1, true, readIOPoint), new AsyncReadWriteCommand(id, j + 1, true, writeIOPoint), HasLinkingAction));

            //Outputs
            this.OutputPoints.Clear();
            // Outputs continue the numbering at 9 to 16 (i + 9), so input 1 and output 9 never
            // share a point number. Outputs get no link callback.
            for (int i = 0; i < 8; i++)
                this.OutputPoints.Add(new LinkedOutput(i+9, id, new AsyncReadWriteCommand(id, i+9, true, readIOPoint), new AsyncReadWriteCommand(id, i+9, true, writeIOPoint)));

            this.siteSurvey = new SiteSurveyData();

            // Both collections were cleared and refilled in place, so these notifications make
            // bound views re-read them.
            OnPropertyChanged("InputPoints");
            OnPropertyChanged("OutputPoints");
        }

        /// <summary>
        /// Handed to every LinkedInput's DisplayLink. HasLinking has no backing field, so a link
        /// change is visible to bindings only through this notification.
        /// </summary>
        private void HasLinkingAction()
        {
            OnPropertyChanged(nameof(HasLinking));
        }

        private SiteSurveyData siteSurvey;
        public SiteSurveyData SiteSurvey
        {
            get
            {
                return this.siteSurvey;
            }
            set
            {
                this.siteSurvey = value;
                OnPropertyChanged("SiteSurvey");
            }
        }

        /// <summary>
        /// Runs Clear first and then sets every input's link destination to 0. The cast throws if
        /// any input is not a LinkedInput; the constructor fills the collection only with
        /// LinkedInput.
        /// </summary>
        public void Reset()
        {
            this.Clear();
            foreach (var input in this.InputPoints)
                ((LinkedInput)input).LinkedTo.DestinationDevice = 0;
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
            get
            {
                return this._editableParams;
            }
            set
            {
                this._editableParams = value;
                // NotifyAll runs before this property's own notification, so dependents refresh on
                // every assignment, even when the value is unchanged.
                this.NotifyAll();
                OnPropertyChanged("EditableParams");
            }
        }
        public bool EditableLinkData
        {
            get
            {
                return this._editableLinkData;
            }
            set
            {
                foreach (var input in this.InputPoints)
                {
                    if (input is LinkedInput)
                        (input as LinkedInput).LinkedTo.Editable = value;
                }

                this._editableLinkData = value;
                OnPropertyChanged("EditableLinkData");
            }
        }

        public string LinkingDescription
        {
            get
            {
                return $"Node {this.ID}";
            }
        }

        public System.Collections.Generic.List<IOLink> LinkCollection
        {
            get
            {
                // Returns one link per input, in InputPoints order, so the link for point 1 comes
                // first. A non-LinkedInput entry would make the as-cast yield null and the lookup
                // throw.
                return this.InputPoints.Select(x => (x as LinkedInput).LinkedTo).ToList<IOLink>();
            }
        }

        bool _inSystem;
        public bool InSystem { get { return this._inSystem; } set { this._inSystem = value; OnPropertyChanged("InSystem"); } }

        public bool HasLinking
        {
            get
            {
                // Stops at the first input whose destination is not LinkedRadio.None and returns
                // true. With no inputs, or with every link at None, the result is false.
                var localHasLink = false;
                foreach (var input in InputPoints)
                {
                    localHasLink = (input as LinkedInput).LinkedTo.DestinationDevice != LinkedRadio.None;
                    if (localHasLink) break;
                }
                return localHasLink;
            }
        }
    }
}
