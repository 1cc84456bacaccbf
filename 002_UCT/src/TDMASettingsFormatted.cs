namespace UCT
{
    //This attaches a verbiage to a TDMA setting so we don't have to write as many converters
    public class TDMASettingsFormatted
    {
        /// <summary>
        /// Value is the setting; Description is the text shown for it.
        /// </summary>
        public TDMASettingsFormatted()
        {


        }

        public DX80.TDMASettings Value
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
