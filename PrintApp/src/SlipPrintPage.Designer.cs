namespace PrintApp
{
    partial class SlipPrintPage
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
            Telerik.Reporting.ReportParameter reportParameter4 = new Telerik.Reporting.ReportParameter();
            this.reportHeaderSection1 = new Telerik.Reporting.ReportHeaderSection();
            this.detail = new Telerik.Reporting.DetailSection();
            this.titleTextBox = new Telerik.Reporting.TextBox();
            this.slipNumberTextBox = new Telerik.Reporting.TextBox();
            this.slipIdTextBox = new Telerik.Reporting.TextBox();
            this.terminalTextBox = new Telerik.Reporting.TextBox();
            this.terminalIdTextBox = new Telerik.Reporting.TextBox();
            this.eventDayTextBox = new Telerik.Reporting.TextBox();
            this.eventTimeTextBox = new Telerik.Reporting.TextBox();
            this.matchCodeTextBox = new Telerik.Reporting.TextBox();
            this.eventNameTextBox = new Telerik.Reporting.TextBox();
            this.oddsTypeTextBox = new Telerik.Reporting.TextBox();
            this.outcomesTextBox = new Telerik.Reporting.TextBox();
            this.oddValueTextBox = new Telerik.Reporting.TextBox();
            this.resultLabelTextBox = new Telerik.Reporting.TextBox();
            this.resultTextBox = new Telerik.Reporting.TextBox();
            this.scoreLabelTextBox = new Telerik.Reporting.TextBox();
            this.scoreTextBox = new Telerik.Reporting.TextBox();
            this.stateLabelTextBox = new Telerik.Reporting.TextBox();
            this.stateTextBox = new Telerik.Reporting.TextBox();
            this.objectDataSource1 = new Telerik.Reporting.ObjectDataSource();
            this.reportHeaderSection1.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.titleTextBox,
            this.slipNumberTextBox,
            this.slipIdTextBox,
            this.terminalTextBox,
            this.terminalIdTextBox});
            this.titleTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.slipNumberTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(0.6D));
            this.slipIdTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(3D), Telerik.Reporting.Drawing.Unit.Cm(0.6D));
            this.slipIdTextBox.Value = "=Parameters.SlipId.Value";
            this.terminalTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.terminalIdTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(3D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.terminalIdTextBox.Value = "=Parameters.TerminalId.Value";
            this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.eventDayTextBox,
            this.eventTimeTextBox,
            this.matchCodeTextBox,
            this.eventNameTextBox,
            this.oddsTypeTextBox,
            this.outcomesTextBox,
            this.oddValueTextBox,
            this.resultLabelTextBox,
            this.resultTextBox,
            this.scoreLabelTextBox,
            this.scoreTextBox,
            this.stateLabelTextBox,
            this.stateTextBox});
            this.eventDayTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.eventDayTextBox.Value = "=Fields.EventDay";
            this.eventTimeTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(2D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.eventTimeTextBox.Value = "=Fields.EventTime";
            this.matchCodeTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(3.5D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.matchCodeTextBox.Value = "=Fields.MatchCode";
            this.eventNameTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(5D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.eventNameTextBox.Value = "=Fields.EventName";
            this.oddsTypeTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(0.6D));
            this.oddsTypeTextBox.Value = "=Fields.OddsType";
            this.outcomesTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(4D), Telerik.Reporting.Drawing.Unit.Cm(0.6D));
            this.outcomesTextBox.Value = "=Fields.Outcomes";
            this.oddValueTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(6D), Telerik.Reporting.Drawing.Unit.Cm(0.6D));
            this.oddValueTextBox.Value = "=Fields.OddValue";
            this.resultLabelTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.resultTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(2D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.resultTextBox.Value = "=Fields.Result";
            this.scoreLabelTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(3.5D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.scoreTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(5D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.scoreTextBox.Value = "=Fields.Score";
            this.stateLabelTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(6D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.stateTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(8D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.stateTextBox.Value = "=Fields.State";
            this.objectDataSource1.DataMember = "GetSlipDetails";
            this.objectDataSource1.DataSource = typeof(PrintApp.SlipDetails);
            this.objectDataSource1.Parameters.AddRange(new Telerik.Reporting.Parameter[] {
            new Telerik.Reporting.Parameter("SlipId", "=Parameters.SlipId.Value"),
            new Telerik.Reporting.Parameter("LangId", "=Parameters.LangId.Value"),
            new Telerik.Reporting.Parameter("TimeZone", "=Parameters.TimeZone.Value")});
            this.DataSource = this.objectDataSource1;
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.reportHeaderSection1,
            this.detail});
            reportParameter1.Name = "SlipId";
            reportParameter2.Name = "LangId";
            reportParameter3.Name = "TimeZone";
            reportParameter4.Name = "TerminalId";
            this.ReportParameters.Add(reportParameter1);
            this.ReportParameters.Add(reportParameter2);
            this.ReportParameters.Add(reportParameter3);
            this.ReportParameters.Add(reportParameter4);
        }
        #endregion

        private Telerik.Reporting.ReportHeaderSection reportHeaderSection1;
        private Telerik.Reporting.DetailSection detail;
        private Telerik.Reporting.TextBox titleTextBox;
        private Telerik.Reporting.TextBox slipNumberTextBox;
        private Telerik.Reporting.TextBox slipIdTextBox;
        private Telerik.Reporting.TextBox terminalTextBox;
        private Telerik.Reporting.TextBox terminalIdTextBox;
        private Telerik.Reporting.TextBox eventDayTextBox;
        private Telerik.Reporting.TextBox eventTimeTextBox;
        private Telerik.Reporting.TextBox matchCodeTextBox;
        private Telerik.Reporting.TextBox eventNameTextBox;
        private Telerik.Reporting.TextBox oddsTypeTextBox;
        private Telerik.Reporting.TextBox outcomesTextBox;
        private Telerik.Reporting.TextBox oddValueTextBox;
        private Telerik.Reporting.TextBox resultLabelTextBox;
        private Telerik.Reporting.TextBox resultTextBox;
        private Telerik.Reporting.TextBox scoreLabelTextBox;
        private Telerik.Reporting.TextBox scoreTextBox;
        private Telerik.Reporting.TextBox stateLabelTextBox;
        private Telerik.Reporting.TextBox stateTextBox;
        private Telerik.Reporting.ObjectDataSource objectDataSource1;
    }
}
