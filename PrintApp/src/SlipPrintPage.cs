namespace PrintApp
{
    /// <summary>
    /// The full betting slip: each row with its result, score and state.
    /// </summary>
    public partial class SlipPrintPage : Telerik.Reporting.Report
    {
        public static SlipText slptxt;

        public SlipPrintPage()
        {
            InitializeComponent();

            // The labels are the slip texts loaded at start-up.
            titleTextBox.Value = slptxt.SlipTitle;
            slipNumberTextBox.Value = slptxt.SlipNumber;
            terminalTextBox.Value = slptxt.Terminal;
            resultLabelTextBox.Value = slptxt.Result;
            scoreLabelTextBox.Value = slptxt.Score;
            stateLabelTextBox.Value = slptxt.State;
        }
    }
}
