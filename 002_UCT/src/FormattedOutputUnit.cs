
/*
 * Pairs a DX80.OutputUnits value with four strings: short and long descriptions plus Zero and
 * FullScale text. All are plain settable properties with no logic or validation.
 */
namespace UCT
{
    public class FormattedOutputUnit
    {
        public FormattedOutputUnit()
        {

        }

        public DX80.OutputUnits OutputUnit
        {
            get;
            set;
        }
        public string ShortDesc
        {
            get;
            set;
        }
        public string LongDesc
        {
            get;
            set;
        }
        public string Zero
        {
            get;
            set;
        }
        public string FullScale
        {
            get;
            set;
        }
    }
}
