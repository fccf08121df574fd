namespace PrintApp
{
    /// <summary>
    /// A payout receipt, from the record the slip service returns for the payout. The token is
    /// never printed.
    /// </summary>
    public partial class PayoutPrintPage : Telerik.Reporting.Report
    {
        public static SlipText slptxt2;

        public PayoutPrintPage()
        {
            InitializeComponent();

            // The labels are the slip texts loaded at start-up.
            titleTextBox.Value = slptxt2.PayoutTitle;
            amountLabelTextBox.Value = slptxt2.Amount;
            ticketNumberLabelTextBox.Value = slptxt2.TicketNumber;
            branchLabelTextBox.Value = slptxt2.Branch;
            terminalLabelTextBox.Value = slptxt2.Terminal;
            dateLabelTextBox.Value = slptxt2.Date;
        }
    }
}
