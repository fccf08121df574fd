/*
 * Fetches payout print records from a web service and turns them into PayOut objects for
 * data-bound controls. GetPayOut appends its arguments to the base URL from the PayOutPrint app
 * setting, slash-separated and in a fixed order. It downloads the response as UTF-8 and wraps it
 * in square brackets, so that a single JSON object parses as a one-item list. A failed first
 * download starts a retry loop before deserialization.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace PrintApp
{
    [DataObject(true)]
    public class PayOuts
    {
        [DataObjectMethod(DataObjectMethodType.Select)]
        public List<PayOut> GetPayOut(string Amount,string Token, string TerminalId, string Username, string CurrencyId, int LangId,string CurrencyCode, string ParentBranchId, int TimeZone, long CustomerId)
        {
            using (WebClient client = new WebClient())
            {
                string ws_result = string.Empty;
                client.Encoding = UTF8Encoding.UTF8;
                try
                {
                    ws_result = "[" + client.DownloadString(ConfigurationManager.AppSettings["PayOutPrint"] + Amount + "/" + Token.ToString() + "/" + TerminalId + "/" + Username.ToString() + "/" + CurrencyId + "/" + LangId.ToString() + "/" + CurrencyCode.ToString() + "/" + ParentBranchId + "/" + TimeZone.ToString() + "/" + CustomerId.ToString()) + "]";
                }
                catch (Exception)
                {
                    // Retries until a download succeeds, ten times at most; the last retry's
                    // error is thrown.
                    for (int retry = 1; ; retry++)
                    {
                        try
                        {
                            ws_result = "[" + client.DownloadString(ConfigurationManager.AppSettings["PayOutPrint"] + Amount + "/" + Token.ToString() + "/" + TerminalId + "/" + Username.ToString() + "/" + CurrencyId + "/" + LangId.ToString() + "/" + CurrencyCode.ToString() + "/" + ParentBranchId + "/" + TimeZone.ToString() + "/" + CustomerId.ToString()) + "]";
                            // The brackets are always added, so the result is never empty and any
                            // successful download ends the loop.
                            if (ws_result != "")
                                break;
                        }
                        catch (Exception)
                        {
                            if (retry == 10)
                                throw;
                        }
                        // Waits one second after each failed retry, so the first download plus up
                        // to ten retries makes at most eleven requests.
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                return JsonConvert.DeserializeObject<List<PayOut>>(ws_result);
            }
        }
    }
}
