/*
 * Pairs a DX80.PollingIntervals value with a description string; both are plain settable
 * properties with no further logic.
 */
namespace UCT
{
    public class FormattedPollingInterval
    {
        public FormattedPollingInterval()
        {

        }

        public DX80.PollingIntervals Value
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
