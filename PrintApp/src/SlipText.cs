namespace PrintApp
{
    /// <summary>
    /// The texts the reports print, loaded once from SlipTextUrl. Each property is filled from
    /// the JSON field of the same name.
    /// </summary>
    public class SlipText
    {
        public string SlipTitle { get; set; }
        public string SlipNumber { get; set; }
        public string Terminal { get; set; }
        public string Result { get; set; }
        public string Score { get; set; }
        public string State { get; set; }
        public string PayoutTitle { get; set; }
        public string Amount { get; set; }
        public string TicketNumber { get; set; }
        public string Branch { get; set; }
        public string Date { get; set; }
    }
}
