namespace PrintApp
{
    partial class PayoutPrintPage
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
            Telerik.Reporting.ReportParameter reportParameter5 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter6 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter7 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter8 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter9 = new Telerik.Reporting.ReportParameter();
            Telerik.Reporting.ReportParameter reportParameter10 = new Telerik.Reporting.ReportParameter();
            this.reportHeaderSection1 = new Telerik.Reporting.ReportHeaderSection();
            this.detail = new Telerik.Reporting.DetailSection();
            this.titleTextBox = new Telerik.Reporting.TextBox();
            this.amountLabelTextBox = new Telerik.Reporting.TextBox();
            this.amountTextBox = new Telerik.Reporting.TextBox();
            this.currencyCodeTextBox = new Telerik.Reporting.TextBox();
            this.ticketNumberLabelTextBox = new Telerik.Reporting.TextBox();
            this.ticketNumberTextBox = new Telerik.Reporting.TextBox();
            this.branchLabelTextBox = new Telerik.Reporting.TextBox();
            this.branchIdTextBox = new Telerik.Reporting.TextBox();
            this.terminalLabelTextBox = new Telerik.Reporting.TextBox();
            this.terminalIdTextBox = new Telerik.Reporting.TextBox();
            this.dateLabelTextBox = new Telerik.Reporting.TextBox();
            this.dateTextBox = new Telerik.Reporting.TextBox();
            this.objectDataSource1 = new Telerik.Reporting.ObjectDataSource();
            this.reportHeaderSection1.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.titleTextBox});
            this.titleTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.amountLabelTextBox,
            this.amountTextBox,
            this.currencyCodeTextBox,
            this.ticketNumberLabelTextBox,
            this.ticketNumberTextBox,
            this.branchLabelTextBox,
            this.branchIdTextBox,
            this.terminalLabelTextBox,
            this.terminalIdTextBox,
            this.dateLabelTextBox,
            this.dateTextBox});
            this.amountLabelTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.amountTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(3D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.amountTextBox.Value = "=Fields.Amount";
            this.currencyCodeTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(5D), Telerik.Reporting.Drawing.Unit.Cm(0D));
            this.currencyCodeTextBox.Value = "=Fields.CurrencyCode";
            this.ticketNumberLabelTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(0.6D));
            this.ticketNumberTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(3D), Telerik.Reporting.Drawing.Unit.Cm(0.6D));
            this.ticketNumberTextBox.Value = "=Fields.TicketNumber";
            this.branchLabelTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.branchIdTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(3D), Telerik.Reporting.Drawing.Unit.Cm(1.2D));
            this.branchIdTextBox.Value = "=Fields.BranchId";
            this.terminalLabelTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(1.8D));
            this.terminalIdTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(3D), Telerik.Reporting.Drawing.Unit.Cm(1.8D));
            this.terminalIdTextBox.Value = "=Parameters.TerminalId.Value";
            this.dateLabelTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(0D), Telerik.Reporting.Drawing.Unit.Cm(2.4D));
            this.dateTextBox.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm(3D), Telerik.Reporting.Drawing.Unit.Cm(2.4D));
            this.dateTextBox.Value = "=Fields.Date";
            this.objectDataSource1.DataMember = "GetPayOut";
            this.objectDataSource1.DataSource = typeof(PrintApp.PayOuts);
            this.objectDataSource1.Parameters.AddRange(new Telerik.Reporting.Parameter[] {
            new Telerik.Reporting.Parameter("Amount", "=Parameters.Amount.Value"),
            new Telerik.Reporting.Parameter("Token", "=Parameters.Token.Value"),
            new Telerik.Reporting.Parameter("TerminalId", "=Parameters.TerminalId.Value"),
            new Telerik.Reporting.Parameter("Username", "=Parameters.Username.Value"),
            new Telerik.Reporting.Parameter("CurrencyId", "=Parameters.CurrencyId.Value"),
            new Telerik.Reporting.Parameter("LangId", "=Parameters.LangId.Value"),
            new Telerik.Reporting.Parameter("CurrencyCode", "=Parameters.CurrencyCode.Value"),
            new Telerik.Reporting.Parameter("ParentBranchId", "=Parameters.ParentBranchId.Value"),
            new Telerik.Reporting.Parameter("TimeZone", "=Parameters.TimeZone.Value"),
            new Telerik.Reporting.Parameter("CustomerId", "=Parameters.CustomerId.Value")});
            this.DataSource = this.objectDataSource1;
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] {
            this.reportHeaderSection1,
            this.detail});
            reportParameter1.Name = "Amount";
            reportParameter2.Name = "Token";
            reportParameter3.Name = "TerminalId";
            reportParameter4.Name = "Username";
            reportParameter5.Name = "CurrencyId";
            reportParameter6.Name = "LangId";
            reportParameter7.Name = "CurrencyCode";
            reportParameter8.Name = "ParentBranchId";
            reportParameter9.Name = "TimeZone";
            reportParameter10.Name = "CustomerId";
            this.ReportParameters.Add(reportParameter1);
            this.ReportParameters.Add(reportParameter2);
            this.ReportParameters.Add(reportParameter3);
            this.ReportParameters.Add(reportParameter4);
            this.ReportParameters.Add(reportParameter5);
            this.ReportParameters.Add(reportParameter6);
            this.ReportParameters.Add(reportParameter7);
            this.ReportParameters.Add(reportParameter8);
            this.ReportParameters.Add(reportParameter9);
            this.ReportParameters.Add(reportParameter10);
        }
        #endregion

        private Telerik.Reporting.ReportHeaderSection reportHeaderSection1;
        private Telerik.Reporting.DetailSection detail;
        private Telerik.Reporting.TextBox titleTextBox;
        private Telerik.Reporting.TextBox amountLabelTextBox;
        private Telerik.Reporting.TextBox amountTextBox;
        private Telerik.Reporting.TextBox currencyCodeTextBox;
        private Telerik.Reporting.TextBox ticketNumberLabelTextBox;
        private Telerik.Reporting.TextBox ticketNumberTextBox;
        private Telerik.Reporting.TextBox branchLabelTextBox;
        private Telerik.Reporting.TextBox branchIdTextBox;
        private Telerik.Reporting.TextBox terminalLabelTextBox;
        private Telerik.Reporting.TextBox terminalIdTextBox;
        private Telerik.Reporting.TextBox dateLabelTextBox;
        private Telerik.Reporting.TextBox dateTextBox;
        private Telerik.Reporting.ObjectDataSource objectDataSource1;
    }
}
