/*
 * Holds one payout record that PayOuts.GetPayOut fills from the web service's JSON, with each
 * property matched by name during deserialization.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace PrintApp
{
    [DataObject(true)]
    public class PayOut
    {
        public string TicketPassword { get; set; }
        public int BranchId { get; set; }
        public string AffiliateId { get; set; }
        public string TicketNumber { get; set; }
        public string CurrencyCode { get; set; }
        public string Amount { get; set; }
        public string Date { get; set; }
    }
}
