
/*
 * Pairs a DX80.LinkedRadio value with a description string in two plain settable properties.
 */
namespace UCT
{
    public class FormattedLink
    {
        public FormattedLink()
        {

        }

        public DX80.LinkedRadio Link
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
