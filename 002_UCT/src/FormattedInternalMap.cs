/*
 * Pairs a DX80.InternalMapValues value with a description string in two plain settable properties.
 */
namespace UCT
{
    public class FormattedInternalMap
    {
        public FormattedInternalMap()
        {

        }

        public DX80.InternalMapValues MapValue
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
