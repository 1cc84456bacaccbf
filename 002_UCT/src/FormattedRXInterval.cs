
/*
 * Pairs a DX80.RXInterval value with a description string; both are plain settable properties with
 * no logic.
 */
namespace UCT
{
    public class FormattedRXInterval
    {
        public FormattedRXInterval()
        {


        }

        public DX80.RXInterval Value
        {
            get;
            set;
        }


        public string Description
        {
            get;
            set;
        }

    }
}
