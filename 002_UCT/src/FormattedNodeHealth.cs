namespace UCT
{
    //This attaches a verbiage to a node health setting so we don't have to write as many converters
    public class FormattedNodeHealth
    {
        /// <summary>
        /// Value is the setting; Description is the text shown for it.
        /// </summary>
        public FormattedNodeHealth()
        {


        }

        public DX80.NodeHealth Value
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
