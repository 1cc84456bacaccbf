namespace UCT
{
    //This attaches a verbiage to a TDMA type setting so we don't have to write as many converters
    public class FormattedTDMAType
    {
        /// <summary>
        /// Value is the setting; Description is the text shown for it.
        /// </summary>
        public FormattedTDMAType()
        {

        }

        public string Description
        {
            get;
            set;
        }

        public DX80.TDMAType Value
        {
            get;
            set;
        }

    }
}
