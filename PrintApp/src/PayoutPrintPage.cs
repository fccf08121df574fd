namespace PrintApp
{
    /// <summary>
    /// A payout receipt, from the record the slip service returns for the payout. The token is
    /// never printed.
    /// </summary>
    public partial class PayoutPrintPage : Telerik.Reporting.Report
    {
        public static SlipText slptxt;

        public PayoutPrintPage()
        {
            InitializeComponent();

            // The labels are the slip texts loaded at start-up.
            titleTextBox.Value = slptxt.PayoutTitle;
            amountLabelTextBox.Value = slptxt.Amount;
            ticketNumberLabelTextBox.Value = slptxt.TicketNumber;
            branchLabelTextBox.Value = slptxt.Branch;
            terminalLabelTextBox.Value = slptxt.Terminal;
            dateLabelTextBox.Value = slptxt.Date;
        }
    }
}
