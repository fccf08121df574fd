// Stand-in for the slip back-end, which can't be had here: a small HTTP server on 127.0.0.1.
// Usage: mono SlipService.exe PORT
//   GET /sliptext                       the slip texts (sliptext.json)
//   GET /slipdetails/LANG/SLIP/TIMEZONE  the slip's rows (slips/SLIP.json; [] for a slip it does not hold)
//   GET /payout/AMOUNT/TOKEN/TERMINAL/USER/CURRENCYID/LANG/CURRENCYCODE/BRANCH/TIMEZONE/CUSTOMER
//                                       one payout record built from the request
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

static class SlipService
{
    static void Main(string[] args)
    {
        string data = AppDomain.CurrentDomain.BaseDirectory;
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        int tickets = 0;
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            string body = null;
            if (path[0] == "sliptext")
            {
                body = File.ReadAllText(Path.Combine(data, "sliptext.json"));
            }
            else if (path[0] == "slipdetails" && path.Length == 4 && path[2].All(char.IsDigit))
            {
                string slip = Path.Combine(data, "slips", path[2] + ".json");
                body = File.Exists(slip) ? File.ReadAllText(slip) : "[]";
            }
            else if (path[0] == "payout" && path.Length == 11)
            {
                int branch;
                int.TryParse(path[8], out branch);
                body = JsonConvert.SerializeObject(new
                {
                    BranchId = branch,
                    AffiliateId = path[3],
                    TicketNumber = DateTime.Now.ToString("yyMMdd") + (++tickets).ToString("D4"),
                    CurrencyCode = path[7],
                    Amount = path[1],
                    Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm")
                });
            }

            context.Response.StatusCode = body == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
