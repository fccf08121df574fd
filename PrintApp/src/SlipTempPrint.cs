namespace PrintApp
{
    /// <summary>
    /// The betting slip before its results: each row without result, score or state.
    /// </summary>
    public partial class SlipTempPrint : Telerik.Reporting.Report
    {
        public static SlipText slptxt;

        public SlipTempPrint()
        {
            InitializeComponent();

            // The labels are the slip texts loaded at start-up.
            titleTextBox.Value = slptxt.SlipTitle;
            slipNumberTextBox.Value = slptxt.SlipNumber;
            terminalTextBox.Value = slptxt.Terminal;
        }
    }
}
