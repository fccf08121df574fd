namespace PrintApp
{
    partial class testtable
    {
        #region Component Designer generated code
        /// <summary>
        /// Required method for telerik Reporting designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Telerik.Reporting.ReportParameter reportParameter1 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter2 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter3 = new Telerik.Reporting.ReportParameter();
            this.detail = new Telerik.Reporting.DetailSection();
            this.matchCodeTextBox = new Telerik.Reporting.TextBox();
            this.eventNameTextBox = new Telerik.Reporting.TextBox();
            this.oddsTypeTextBox = new Telerik.Reporting.TextBox();
            this.outcomesTextBox = new Telerik.Reporting.TextBox();
            this.oddValueTextBox = new Telerik.Reporting.TextBox();
            this.objectDataSource1 = new Telerik.Reporting.ObjectDataSource();
            this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.matchCodeTextBox,
            this.eventNameTextBox,
            this.oddsTypeTextBox,
            this.outcomesTextBox,
            this.oddValueTextBox});
            this.matchCodeTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.matchCodeTextBox.Value = "=Fields.MatchCode";
            this.eventNameTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(1.5D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.eventNameTextBox.Value = "=Fields.EventName";
            this.oddsTypeTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(6D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.oddsTypeTextBox.Value = "=Fields.OddsType";
            this.outcomesTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(9D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.outcomesTextBox.Value = "=Fields.Outcomes";
            this.oddValueTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(11D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.oddValueTextBox.Value = "=Fields.OddValue";
            this.objectDataSource1.DataMember = "GetSlipDetails";
            this.objectDataSource1.DataSource = typeof(PrintApp.SlipDetails);
            this.objectDataSource1.Parameters.AddRange(new Telerik.Reporting.Parameter[] {
            new Telerik.Reporting.Parameter("SlipId", "=Parameters.SlipId.Value"),
            new Telerik.Reporting.Parameter("LangId", "=Parameters.LangId.Value"),
            new Telerik.Reporting.Parameter("TimeZone", "=Parameters.TimeZone.Value")});
            this.DataSource = this.objectDataSource1;
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.detail});
            reportParameter1.Name = "SlipId";
            reportParameter2.Name = "LangId";
            reportParameter3.Name = "TimeZone";
            this.ReportParameters.Add(reportParameter1);
            this.ReportParameters.Add(reportParameter2);
            this.ReportParameters.Add(reportParameter3);
        }
        #endregion

        private Telerik.Reporting.DetailSection detail;
        private Telerik.Reporting.TextBox matchCodeTextBox;
        private Telerik.Reporting.TextBox eventNameTextBox;
        private Telerik.Reporting.TextBox oddsTypeTextBox;
        private Telerik.Reporting.TextBox outcomesTextBox;
        private Telerik.Reporting.TextBox oddValueTextBox;
        private Telerik.Reporting.ObjectDataSource objectDataSource1;
    }
}
