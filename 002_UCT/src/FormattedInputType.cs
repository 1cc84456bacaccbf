
namespace UCT
{
    //This attaches a verbiage to an input type setting so we don't have to write as many converters
    public class FormattedInputType
    {
        /// <summary>
        /// Input is the setting; Desc is the text shown for it.
        /// </summary>
        public FormattedInputType()
        {
        }

        public DX80.InputType Input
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
