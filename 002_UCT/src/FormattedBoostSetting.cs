namespace UCT
{
    //This attaches a verbiage to a Boost setting so we don't have to write as many converters
    public class FormattedBoostSetting
    {
        /// <summary>
        /// Boost is the setting; Desc is the text shown for it.
        /// </summary>
        public FormattedBoostSetting()
        {

        }

        public DX80.BoostPowerSetting Boost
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
