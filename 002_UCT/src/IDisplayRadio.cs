/*
 * Declares what a radio display exposes to callers: get and send commands for link, parameter and
 * I/O point data, editability flags, linking state and the link list, and a reset.
 */
using DX80;
using System.Collections.Generic;
using System.Windows.Input;


namespace UCT
{
    public interface IDisplayRadio
    {
        ICommand SendIOLink { get; }
        ICommand GetIOLink { get; }
        ICommand GetAll { get; }
        ICommand SendAll { get; }
        ICommand GetParameters { get; }
        ICommand SendParameters { get; }
        ICommand GetAllIOPoints { get; }
        ICommand SendAllIOPoints { get; }
        /// <summary>
        /// Unlike the commands and linking state, these flags and InSystem can be set by any caller
        /// holding the interface.
        /// </summary>
        bool EditableParams { get; set; }
        bool EditableLinkData { get; set; }
        string LinkingDescription { get; }
        bool InSystem { get; set; }
        bool HasLinking { get; }
        List<IOLink> LinkCollection { get; }

        void Reset();
    }
}
