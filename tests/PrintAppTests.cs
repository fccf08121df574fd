/*
 * Exercises PrintApp in two ways. One test starts a SlipService process on port 8017, sends JSON
 * commands through a Host, and reads the reports back from printer.txt in the host folder. The
 * other tests call SlipDetails, SlipDetails2 and PayOuts against SlipServer, an in-process
 * listener on port 8018 that replays one fixed body and records each requested path. Further tests
 * check that ProcessMessage reads a request and that the test table report reaches printer.txt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PrintApp;
using Xunit;

namespace Tests
{
    public class PrintAppTests
    {
        /// <summary>The reports printed so far, once there are as many as expected.</summary>
        static string[] Printed(string folder, int count)
        {
            // Polls about every 100 ms for at most 200 rounds, roughly 20 seconds. It returns
            // whatever has been read by then, even if that is fewer than count, so a missing
            // report fails the caller's assertion instead of hanging.
            string printer = Path.Combine(folder, "printer.txt");
            string[] reports = new string[0];
            for (int i = 0; i < 200 && reports.Length < count; i++)
            {
                Thread.Sleep(100);
                // The whole file is re-read each round. Reports are separated by a blank line, and
                // empty entries are dropped so a trailing separator adds no report.
                if (File.Exists(printer))
                    reports = File.ReadAllText(printer).Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            return reports;
        }

        [Fact]
        public void PrintsSlipsAndPayouts()
        {
            // without its slip texts PrintApp does not start
            using (var host = new Host("PrintApp.exe"))
                Assert.True(host.Ends(20));
            var service = Process.Start(new ProcessStartInfo("mono", Path.Combine(Host.Bin, "SlipService.exe") + " 8017") { UseShellExecute = false });
            // The finally block kills the service even when an assertion fails, so port 8017 is
            // freed.
            try
            {
                // PrintApp loads the slip texts as it starts
                for (int i = 0; i < 100; i++)
                    try { new WebClient().DownloadString("http://127.0.0.1:8017/sliptext"); break; } catch (WebException) { Thread.Sleep(100); }
                using (var host = new Host("PrintApp.exe"))
                {
                    // The three slip requests share these fields, and the non-ASCII terminal id
                    // must reach the printed text unchanged.
                    string slip = "\"slipid\":\"1500\",\"langid\":2,\"terminalid\":\"Tür1\"";
                    host.Send("{\"command\":\"printslip\"," + slip + ",\"timezone\":3}");
                    Assert.Single(Printed(host.Folder, 1));
                    // two requests at once
                    host.Send("{\"command\":\"printslip\"," + slip + ",\"timezone\":-1}\n{\"command\":\"printsliptemp\"," + slip + ",\"timezone\":3}");
                    // printer.txt keeps every report, so the count grows from 1 to 3.
                    Assert.Equal(3, Printed(host.Folder, 3).Length);
                    // The token "secret" is checked below to appear in neither the log nor any
                    // printed report.
                    host.Send("{\"command\":\"printpayout\",\"amount\":\"25.00\",\"token\":\"secret\",\"terminalid\":\"T1\",\"username\":\"kiosk\",\"currencyid\":\"1\",\"langid\":2,"
                        + "\"currencycode\":\"EUR\",\"parentbranchid\":\"7\",\"timezone\":3,\"customerid\":\"42\"}");
                    string[] reports = Printed(host.Folder, 4);

                    // the full slip, its rows in event date then time order
                    Assert.StartsWith("BETTING SLIP\nSlip no. 1500\nTerminal Tür1\nSat 19.12 18:00 102 Linz - Salzburg\nOver/Under Over 1.85\nResult Under Score 1:0 State Lost\n"
                        + "Sat 19.12 20:45 101 Wien - Graz\n", reports[0]);
                    // before its results
                    Assert.Equal(string.Join("\n", reports[0].Split('\n').Where(line => !line.StartsWith("Result "))), reports[1]);
                    // Both concurrent requests print the same text, so this holds whichever of
                    // them finished first.
                    Assert.Equal(reports[1], reports[2]);
                    // The ticket number is only required to be digits, and the date line is
                    // matched by its prefix alone.
                    Assert.Matches(@"^PAYOUT RECEIPT\nAmount 25.00 EUR\nTicket no. \d+\nBranch 7\nTerminal T1\nDate ", reports[3]);

                    string log = File.ReadAllText(Path.Combine(host.Folder, "logfile.txt"));
                    // The log shows the token masked as ***.
                    Assert.Contains("Token:***", log);
                    Assert.DoesNotContain("secret", log + string.Join("", reports));
                }
            }
            finally
            {
                service.Kill();
            }
        }

        /// <summary>Answers every request with one body, as the slip service would, and keeps the paths asked for.</summary>
        sealed class SlipServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Filled on the listener thread under its lock. The tests read it only after their
            /// calls have returned.
            /// </summary>
            public readonly List<string> Asked = new List<string>();

            public SlipServer(string body)
            {
                // Uses a fixed port distinct from the 8017 of the spawned service, so the two
                // cannot collide.
                listener.Prefixes.Add("http://127.0.0.1:8018/");
                listener.Start();
                new Thread(() =>
                {
                    // Closing the listener in Dispose makes the blocking GetContext throw, and the
                    // empty catch then ends this background thread.
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = listener.GetContext();
                            lock (Asked)
                                Asked.Add(context.Request.Url.AbsolutePath);
                            // Every path gets the same body, whatever was asked.
                            byte[] bytes = Encoding.UTF8.GetBytes(body);
                            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() => listener.Close();
        }

        /// <summary>
        /// The rows are listed out of order. Sorted by date then time they read noon (19th 12:00),
        /// evening (19th 20:00), late (20th 09:00). Filtering on match code 7 keeps noon and late.
        /// </summary>
        const string Rows = "[{\"MatchCode\":\"7\",\"EventName\":\"late\",\"EventDate\":\"2026-12-20\",\"EventTime\":\"09:00\",\"Banko\":1},"
            + "{\"MatchCode\":\"8\",\"EventName\":\"evening\",\"EventDate\":\"2026-12-19\",\"EventTime\":\"20:00\",\"Banko\":0},"
            + "{\"MatchCode\":\"7\",\"EventName\":\"noon\",\"EventDate\":\"2026-12-19\",\"EventTime\":\"12:00\",\"Banko\":0}]";

        [Fact]
        public void SlipDetailsAskForTheSlipAndOrderItsRows()
        {
            using (var server = new SlipServer(Rows))
            {
                // The arguments 1500, 2, 3 become the path /slipdetails/2/1500/3, with langid
                // first, then the slip id, then the timezone.
                var rows = new SlipDetails().GetSlipDetails(1500, 2, 3);
                Assert.Equal(new[] { "noon", "evening", "late" }, rows.Select(r => r.EventName));
                var matchRows = new SlipDetails2().GetSlipDetails2(1500, 2, -1, "7");
                Assert.Equal(new[] { "noon", "late" }, matchRows.Select(r => r.EventName));
                Assert.Equal(new[] { "/slipdetails/2/1500/3", "/slipdetails/2/1500/-1" }, server.Asked);
            }
            // with the service down its error comes through, where there are retries after ten of them
            Assert.Throws<WebException>(() => new SlipDetails2().GetSlipDetails2(1500, 2, 3, "7"));
            // Task.Run with a 30-second wait bounds the retries, so a retry loop that never ends
            // fails the test instead of blocking it.
            Assert.True(Task.Run(() => Assert.Throws<WebException>(() => new SlipDetails().GetSlipDetails(1500, 2, 3))).Wait(30000));
        }

        [Fact]
        public void PayOutIsTheOneRecordTheServiceReturns()
        {
            // The service returns a single object, not an array, yet the result is a one-element
            // collection.
            using (var server = new SlipServer("{\"BranchId\":7,\"TicketNumber\":\"99\",\"CurrencyCode\":\"EUR\",\"Amount\":\"25.00\"}"))
            {
                var payouts = new PayOuts().GetPayOut("25.00", "tok", "T1", "kiosk", "1", 2, "EUR", "7", 3, 42);
                // All ten arguments appear in the path in call order, with the amount kept as
                // "25.00".
                Assert.Equal("/payout/25.00/tok/T1/kiosk/1/2/EUR/7/3/42", server.Asked.Single());
                var payout = Assert.Single(payouts);
                Assert.Equal(7, payout.BranchId);
                Assert.Equal("99", payout.TicketNumber);
            }
            Assert.True(Task.Run(() => Assert.Throws<WebException>(() => new PayOuts().GetPayOut("25.00", "tok", "T1", "kiosk", "1", 2, "EUR", "7", 3, 42))).Wait(30000));
        }

        [Fact]
        public void RequestsAreReadAsPrintMessages()
        {
            // slipid is read as a string, while langid and timezone are read as numbers, including
            // the negative -1.
            var message = new ReportViewerForm1().ProcessMessage(JObject.Parse("{\"command\":\"printslip\",\"slipid\":\"1500\",\"langid\":2,\"timezone\":-1,\"terminalid\":\"T1\"}"));
            Assert.Equal(("printslip", "1500", 2, -1), (message.command, message.slipid, message.langid, message.timezone));
        }

        [Fact]
        public void StartTestTableReportPrintsTheTestTable()
        {
            // Deleting printer.txt in the working directory first leaves exactly this report to
            // compare.
            File.Delete("printer.txt");
            using (new SlipServer(Rows))
                new ReportViewerForm1().StartTestTableReport("1500", "2", "3");
            // Each row prints as match code, event name and three spaces, in date-time order,
            // followed by the blank-line separator.
            Assert.Equal("7 noon   \n8 evening   \n7 late   \n\n", File.ReadAllText("printer.txt"));
            File.Delete("printer.txt");
        }
    }
}
