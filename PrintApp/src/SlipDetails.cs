/*
 * Supplies the bet rows a slip report lists: each select method downloads one slip's JSON from the
 * SlipDetailUrl setting, deserializes it into a list of row objects, and returns them sorted by
 * event date and then time. SlipDetails retries failed downloads, while SlipDetails2 uses a second
 * row shape and keeps only one match code. The DataObject attributes mark both classes and their
 * methods as select sources for data-binding components that look for them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;
using System.Net;
using Newtonsoft.Json;

namespace PrintApp
{
    /// <summary>
    /// One bet row as the JSON provides it; Json.NET fills properties by name and leaves any that
    /// are missing from the body at their defaults.
    /// </summary>
    [DataObject]
    public class SlipDetail
    {
        public string EventName {get;set;}
        public string HomeTeam { get; set; }
        public string AwayTeam { get; set; }
        public string MatchCode { get; set; }
        public string OddsType { get; set; }
        public string ShortOddType { get; set; }
        public string Outcomes { get; set; }
        public string OddValue { get; set; }
        public string Result { get; set; }
        public string SpecialBetValue { get; set; }
        public string State { get; set; }
        public int StateId { get; set; }
        public string StateColor { get; set; }
        public DateTime EventDate { get; set; }
        public string EventDay { get; set; }
        public string EventTime { get; set; }
        public int MatchId { get; set; }
        public int SlipId { get; set; }
        public string Banko { get; set; }
        public string TimeStatu { get; set; }
        public string Score { get; set; }

    }
    [DataObject]
    public class SlipDetails
    {
        /// <summary>
        /// The URL is the setting with LangId, SlipId and TimeZone appended, separated by slashes;
        /// for LangId 2, SlipId 12345 and TimeZone 3 the suffix is 2/12345/3, so the setting must
        /// end where the language segment begins.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select)]
        public List<SlipDetail> GetSlipDetails(long SlipId, int LangId, int TimeZone)
        {
            using (WebClient client = new WebClient())
            {
                string html = string.Empty;
                client.Encoding = System.Text.Encoding.UTF8;
                try
                {
                    html = client.DownloadString(System.Configuration.ConfigurationManager.AppSettings["SlipDetailUrl"]+ LangId.ToString() + "/" + SlipId.ToString()+"/"+TimeZone.ToString());
                }
                catch (Exception)
                {
                    // After a first failure this retries every second until a non-empty body
                    // arrives, ten times at most; the last retry's error is thrown.
                    for (int retry = 1; ; retry++)
                    {
                        try
                        {
                            html = client.DownloadString(System.Configuration.ConfigurationManager.AppSettings["SlipDetailUrl"] + LangId.ToString() + "/" + SlipId.ToString() + "/" + TimeZone.ToString());
                            // An empty body counts as a failure to retry, but on the tenth try it
                            // is kept, so an empty string can reach the deserializer.
                            if(html!="" || retry == 10)
                            {
                                break;
                            }
                            
                        }
                        catch (Exception)
                        {
                            if (retry == 10)
                                throw;
                        }
                        // The one-second pause follows each failed or empty try except the tenth,
                        // so ten failures take about nine seconds before the error is thrown.
                        System.Threading.Thread.Sleep(1000);
                    }
                  

                }

                // OrderBy is stable and the second call sets the primary key, so rows are ordered
                // by EventDate with EventTime breaking ties. EventTime is a string and compares as
                // text, so "9:00" sorts after "10:00".
                return JsonConvert.DeserializeObject<List<SlipDetail>>(html).OrderBy(o=>o.EventTime).OrderBy(o=>o.EventDate).ToList();
            }
        }
    }
    /// <summary>
    /// Same row as SlipDetail, except that Banko is an int and TimeStatu and Score are absent, so
    /// Banko in the JSON must convert to an integer.
    /// </summary>
    [DataObject]
    public class SlipDetail2
    {
        public string EventName { get; set; }
        public string HomeTeam { get; set; }
        public string AwayTeam { get; set; }
        public string MatchCode { get; set; }
        public string OddsType { get; set; }
        public string ShortOddType { get; set; }
        public string Outcomes { get; set; }
        public string OddValue { get; set; }
        public string Result { get; set; }
        public string SpecialBetValue { get; set; }
        public string State { get; set; }
        public int StateId { get; set; }
        public string StateColor { get; set; }
        public DateTime EventDate { get; set; }
        public string EventDay { get; set; }
        public string EventTime { get; set; }
        public int MatchId { get; set; }
        public int SlipId { get; set; }
        public int Banko { get; set; }

    }
    [DataObject]
    public class SlipDetails2
    {
        /// <summary>
        /// Same request as GetSlipDetails, but it keeps only rows whose MatchCode equals the
        /// argument exactly. There is no retry: a failed download's error is thrown.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select)]
        public List<SlipDetail2> GetSlipDetails2(long SlipId, int LangId, int TimeZone,string MatchCode)
        {
            using (WebClient client = new WebClient())
            {
                string html = string.Empty;
                client.Encoding = System.Text.Encoding.UTF8;
                try
                {
                    html = client.DownloadString(System.Configuration.ConfigurationManager.AppSettings["SlipDetailUrl"] + LangId.ToString() + "/" + SlipId.ToString() + "/" + TimeZone.ToString());
                }
                catch (Exception)
                {
                    throw;
                }

                // The match-code filter is an exact, case-sensitive comparison; the sorting
                // afterwards works as in GetSlipDetails.
                return JsonConvert.DeserializeObject<List<SlipDetail2>>(html).Where(s=>s.MatchCode==MatchCode).OrderBy(o => o.EventTime).OrderBy(o => o.EventDate).ToList();
            }
        }
    }
}
