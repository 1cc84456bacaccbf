
namespace UCT
{
    //This attaches a verbiage to an output type setting so we don't have to write as many converters
    public class FormattedOutputType
    {
        /// <summary>
        /// Output is the setting; Desc is the text shown for it.
        /// </summary>
        public FormattedOutputType()
        {
        }

        public DX80.OutputType Output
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
