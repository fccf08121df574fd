namespace PrintApp
{
    /// <summary>
    /// A plain table of the slip's rows.
    /// </summary>
    public partial class testtable : Telerik.Reporting.Report
    {
        public testtable()
        {
            InitializeComponent();
        }
    }
}
