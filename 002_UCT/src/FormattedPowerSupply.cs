namespace UCT
{
    //This attaches a verbiage to a power supply setting so we don't have to write as many converters
    public class FormattedPowerSupply
    {
        /// <summary>
        /// Supply is the setting; Desc is the text shown for it.
        /// </summary>
        public FormattedPowerSupply()
        {

        }

        public DX80.PowerSupply Supply
        {
            get;
            set;
        }

        public string Desc
        {
            get;
            set;
        }
    }
}
