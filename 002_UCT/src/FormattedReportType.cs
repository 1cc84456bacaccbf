namespace UCT
{
    //This attaches a verbiage to a report type setting so we don't have to write as many converters
    public class FormattedReportType
    {
        /// <summary>
        /// Report is the setting; Desc is the text shown for it.
        /// </summary>
        public FormattedReportType()
        {

        }

        public DX80.ReportType Report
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
