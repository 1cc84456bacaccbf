namespace UCT
{
    /// <summary>
    /// Pairs a parity setting with its display text for a bound list.
    /// </summary>
    public class FormattedDX80Parity
    {
        //This attaches a verbiage to a parity setting so we don't have to write as many converters
        public FormattedDX80Parity()
        {

        }

        public string Description
        {
            get;
            set;
        }

        public Comms.ParityWrapper Parity
        {
            get;
            set;
        }

    }
}
