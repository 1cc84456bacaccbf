namespace UCT
{
    //This attaches a verbiage to a counter setting so we don't have to write as many converters
    public class FormattedCounterConfig
    {
        /// <summary>
        /// CounterCfg is the setting; Desc is the text shown for it.
        /// </summary>
        public FormattedCounterConfig()
        {

        }

        public DX80.CounterConfig CounterCfg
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
