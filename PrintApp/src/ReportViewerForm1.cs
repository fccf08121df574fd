/*
 * Acts as a native messaging host for a Chrome app. On load it first fetches the shared slip
 * texts, then reads length-prefixed JSON commands from standard input until the stream ends, and
 * turns each command into a printed report. The printslip, printsliptemp and printpayout commands
 * each pick a report layout type, fill a TypeReportSource with the command's fields as named
 * parameters, and send it straight to the default printer through a Telerik ReportProcessor, with
 * no preview. The slip and payout print methods first append a line to logfile.txt. WriteChromeApp
 * frames replies the same way the input is framed, and the form itself opens minimized.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;

namespace PrintApp
{
    public partial class ReportViewerForm1 : Form
    {
        /// <summary>
        /// Shape of an incoming command for ProcessMessage; fields such as terminalid or amount
        /// have no property here and are dropped by that mapping.
        /// </summary>
        public class PrintMessage
        {
            public string command { get; set; }
            public string slipid { get; set; }
            public int langid { get; set; }
            public int timezone { get; set; }
        }
        public ReportViewerForm1()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The three viewers only hold a source here: each print method stores its report source on
        /// one of them and then passes that same source to the processor.
        /// </summary>
        Telerik.ReportViewer.WinForms.ReportViewer slipReportViewer = new Telerik.ReportViewer.WinForms.ReportViewer();
        Telerik.ReportViewer.WinForms.ReportViewer payoutReportViewer = new Telerik.ReportViewer.WinForms.ReportViewer();
        Telerik.ReportViewer.WinForms.ReportViewer testTableReportViewer = new Telerik.ReportViewer.WinForms.ReportViewer();
        /// <summary>
        /// True when the current Windows identity belongs to the built-in Administrators role; it
        /// only reads the process identity and changes nothing.
        /// </summary>
        private bool IsRunAsAdmin()
        {
            var id = System.Security.Principal.WindowsIdentity.GetCurrent();
            var principal = new System.Security.Principal.WindowsPrincipal(id);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }
        /// <summary>
        /// All command handling runs inside the Load handler, so loading does not finish until
        /// standard input closes; an exception from any read or print call leaves the loop and ends
        /// command handling.
        /// </summary>
        private void ReportViewerForm1_Load(object sender, EventArgs e)
        {
            // Must run before the loop, because the report classes read the static texts it sets;
            // a failed download throws here, so no command is read.
            DownloadLangPack();
            #region chrome app            
            JObject commandln;
            // ReadChromeApp returns null at end of input or on a negative length, which is the
            // normal way out of this loop.
            while ((commandln = ReadChromeApp()) != null)
            {
                string command = commandln["command"].Value<string>();
                int LangId = commandln["langid"].Value<int>();
                int TimeZone = commandln["timezone"].Value<int>();
                // A command matching none of the three names is read and then ignored.
                if (command == "printslip")
                {
                    string SlipId = commandln["slipid"].Value<string>();                    
                    string TerminalId = commandln["terminalid"].Value<string>();
                    // A time zone of -1 selects the SlipTempPrint layout instead of SlipPrintPage;
                    // the -1 is still passed on as the string "-1".
                    if (TimeZone != -1)
                    {
                        StartReport(SlipId, LangId.ToString(), TimeZone.ToString(), TerminalId);
                    }
                    else
                    {
                        StartSlipTempReport(SlipId, LangId.ToString(), TimeZone.ToString(), TerminalId);
                    }
                }
                else if (command == "printpayout")
                {
                    // If logging or StartPayoutReport throws, the catch reads the fields again and
                    // calls StartPayoutReport once more.
                    try
                    {
                        // The log path is relative, so the file lands in the process's current
                        // directory; an existing file is appended to, otherwise a new one is
                        // created.
                        StreamWriter swlog;
                        if (!File.Exists("logfile.txt"))
                        {
                            swlog = new StreamWriter("logfile.txt");
                        }
                        else
                        {
                            swlog = File.AppendText("logfile.txt");
                        }
                        try
                        {
                            // The token value is never written, only the fixed "***" marker. If
                            // building this line throws, the inner catch writes the error message
                            // instead and still closes the writer.
                            swlog.WriteLine("printpayout Amount:" + commandln["amount"].Value<string>() + "Token:***" + "TerminalId:" + commandln["terminalid"].Value<string>() + "Username:" + commandln["username"].Value<string>() + "CurrencyId:" + commandln["currencyid"].Value<string>() + "LangId:" +
                    commandln["langid"].Value<string>() + "CurrencyCode:" + commandln["currencycode"].Value<string>() + "ParentBranchId:" + commandln["parentbranchid"].Value<string>()
                    + "TimeZone:" + commandln["timezone"].Value<int>().ToString() + "CustomerId:" + commandln["customerid"].Value<string>());
                            swlog.Close();
                        }
                        catch (Exception ex)
                        {
                            swlog.WriteLine("printpayout ex:" + ex.Message);
                            swlog.Close();
                        }
                        // The fields are read only after the log is closed; if any read or
                        // conversion here throws, including customerid to long, the outer catch
                        // takes over.
                        string Amount = commandln["amount"].Value<string>();
                        string Token = commandln["token"].Value<string>();                                                
                        string TerminalId = commandln["terminalid"].Value<string>();
                        string Username = commandln["username"].Value<string>();
                        string CurrencyId = commandln["currencyid"].Value<string>();                        
                        string CurrencyCode = commandln["currencycode"].Value<string>();
                        string ParentBranchId = commandln["parentbranchid"].Value<string>();
                        long CustomerId = commandln["customerid"].Value<long>();
                        
                        StartPayoutReport(Amount, Token, TerminalId, Username, CurrencyId, LangId, CurrencyCode, ParentBranchId, TimeZone, CustomerId);
                    }
                    catch (Exception)
                    {
                        string Amount = commandln["amount"].Value<string>();
                        string Token = commandln["token"].Value<string>();
                        string TerminalId = commandln["terminalid"].Value<string>();
                        string Username = commandln["username"].Value<string>();
                        string CurrencyId = commandln["currencyid"].Value<string>();
                        string CurrencyCode = commandln["currencycode"].Value<string>();
                        string ParentBranchId = commandln["parentbranchid"].Value<string>();
                        long CustomerId = commandln["customerid"].Value<long>();
                        StartPayoutReport(Amount, Token, TerminalId, Username, CurrencyId, LangId, CurrencyCode, ParentBranchId, TimeZone, CustomerId);
                    }
                }
                // This is a separate if rather than part of the else-if chain; because the command
                // names differ, at most one branch runs per command.
                if (command == "printsliptemp")
                {
                    string SlipId = commandln["slipid"].Value<string>();                    
                    string TerminalId = commandln["terminalid"].Value<string>();
                    StartSlipTempReport(SlipId, LangId.ToString(), TimeZone.ToString(), TerminalId);
                }
            }
            #endregion
        }
        /// <summary>
        /// Reads one message: a four-byte length, decoded with BitConverter in the machine's byte
        /// order, followed by that many bytes of UTF-8 JSON. Each call opens standard input again
        /// and continues from where the previous call stopped.
        /// </summary>
        public JObject ReadChromeApp()
        {
            #region read message
            Stream stdin = Console.OpenStandardInput();

            // Read messages from Chrome app            
            byte[] lengthBytes = new byte[4];
            int headerRead = 0;
            // Read can return fewer bytes than requested, so the header is gathered in a loop
            // until all four bytes arrive or the stream ends.
            while (headerRead < lengthBytes.Length)
            {
                int n = stdin.Read(lengthBytes, headerRead, lengthBytes.Length - headerRead);
                if (n <= 0)
                {
                    break;
                }
                headerRead += n;
            }
            // Fewer than four header bytes means the input closed, including when it closes
            // partway through the header.
            if (headerRead < lengthBytes.Length)
            {
                return null;
            }
            // Example: header bytes 2C 01 00 00 give 300 on a little-endian machine, which is the
            // same byte order WriteChromeApp writes.
            int length = BitConverter.ToInt32(lengthBytes, 0);
            if (length < 0)
            {
                return null;
            }

            MemoryStream message = new MemoryStream();
            // Capped at 4096 so a large length does not allocate one huge array. Each read asks
            // only for the bytes still missing, so the next message stays in the stream.
            byte[] buffer = new byte[Math.Min(length, 4096)];
            // For a length of 10000 with a 4096-byte buffer, the reads ask for 4096, 4096 and then
            // 1808 bytes. If the stream ends early, the loop stops and whatever arrived is parsed.
            while (message.Length < length)
            {
                int n = stdin.Read(buffer, 0, (int)Math.Min(buffer.Length, length - message.Length));
                if (n <= 0)
                {
                    break;
                }
                message.Write(buffer, 0, n);
            }
            // A length of zero skips the loop and parses an empty string; malformed JSON throws
            // here and propagates out of the Load loop.
            return JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(message.ToArray()));
            #endregion
        }
        /// <summary>
        /// Maps the message onto PrintMessage by property name; a langid or timezone value that
        /// cannot become an int throws.
        /// </summary>
        public PrintMessage ProcessMessage(JObject data)
        {
            #region process message
            return data.ToObject<PrintMessage>();
            #endregion
        }
        /// <summary>
        /// Replies use the same framing as ReadChromeApp: the compact JSON object {method, value},
        /// prefixed by its byte length.
        /// </summary>
        public void WriteChromeApp(JToken data, JToken value)
        {
            #region write message
            // Send back message to Chrome app
            JObject json = new JObject();
            json["method"] = data;
            json["value"] = value;

            byte[] bytes = Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None));

            Stream stdout = Console.OpenStandardOutput();
            // The length is written low byte first, so a 300-byte reply gets the prefix 2C 01 00
            // 00. Flush sends the frame out at once instead of leaving it buffered.
            stdout.WriteByte((byte)((bytes.Length >> 0) & 0xFF));
            stdout.WriteByte((byte)((bytes.Length >> 8) & 0xFF));
            stdout.WriteByte((byte)((bytes.Length >> 16) & 0xFF));
            stdout.WriteByte((byte)((bytes.Length >> 24) & 0xFF));
            stdout.Write(bytes, 0, bytes.Length);
            stdout.Flush();
            #endregion
        }
        /// <summary>
        /// Logs the request, then prints the SlipTempPrint layout with the four values as string
        /// parameters. The try/catch only rethrows, so a logging failure stops the print.
        /// </summary>
        public void StartSlipTempReport(string SlipId, string LangId, string TimeZone, string TerminalId)
        {
            try
            {
                StreamWriter sw;
                if (!File.Exists("logfile.txt"))
                {
                    sw = new StreamWriter("logfile.txt");
                }
                else
                {
                    sw = File.AppendText("logfile.txt");
                }
                sw.WriteLine("PrintSlip : SlipId:" + SlipId + "LangId:" + LangId.ToString() + "TimeZone:" + TimeZone + "TerminalId:" + TerminalId);
                sw.Close();
            }
            catch (Exception)
            {
                throw;
            }


            Telerik.Reporting.TypeReportSource typeReportSource = new Telerik.Reporting.TypeReportSource();
            // The report is named by its assembly-qualified type name, so the processor creates
            // the layout itself; its static texts must already have been set by DownloadLangPack.
            typeReportSource.TypeName = typeof(SlipTempPrint).AssemblyQualifiedName;

            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("SlipId", SlipId));            
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("LangId", LangId));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("TimeZone", TimeZone));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("TerminalId", TerminalId));
            
            this.slipReportViewer.ReportSource = typeReportSource;

            Telerik.Reporting.Processing.ReportProcessor reportProcessor = new Telerik.Reporting.Processing.ReportProcessor();
            // Default PrinterSettings target the system's default printer, and
            // StandardPrintController prints without a status dialog.
            System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
            System.Drawing.Printing.PrintController customPrintController = new System.Drawing.Printing.StandardPrintController();
            reportProcessor.PrintController = customPrintController;
            // PrintReport renders the report and sends the job during this call, with no preview
            // step.
            reportProcessor.PrintReport(this.slipReportViewer.ReportSource, printerSettings);
        }
        /// <summary>
        /// Same as StartSlipTempReport but with the SlipPrintPage layout.
        /// </summary>
        public void StartReport(string SlipId, string LangId, string TimeZone, string TerminalId)
        {
            try
            {
                StreamWriter sw;
                if (!File.Exists("logfile.txt"))
                {
                    sw = new StreamWriter("logfile.txt");
                }
                else
                {
                    sw = File.AppendText("logfile.txt");
                }
                sw.WriteLine("PrintSlip : SlipId:" + SlipId + "LangId:" + LangId.ToString() + "TimeZone:" + TimeZone + "TerminalId:" + TerminalId);
                sw.Close();
            }
            catch (Exception)
            {
                throw;
            }
            
            
            Telerik.Reporting.TypeReportSource typeReportSource = new Telerik.Reporting.TypeReportSource();
            typeReportSource.TypeName = typeof(SlipPrintPage).AssemblyQualifiedName;

            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("SlipId", SlipId));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("LangId", LangId));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("TimeZone", TimeZone));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("TerminalId", TerminalId));
            
            // Shares slipReportViewer with StartSlipTempReport; each call replaces the source that
            // the previous print left there.
            this.slipReportViewer.ReportSource = typeReportSource;

            Telerik.Reporting.Processing.ReportProcessor reportProcessor = new Telerik.Reporting.Processing.ReportProcessor();
            System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
            System.Drawing.Printing.PrintController customPrintController = new System.Drawing.Printing.StandardPrintController();
            reportProcessor.PrintController = customPrintController;
            reportProcessor.PrintReport(this.slipReportViewer.ReportSource, printerSettings);
        }
        /// <summary>
        /// Prints the testtable layout with three string parameters; unlike the other print
        /// methods, it writes no log line and takes no terminal id.
        /// </summary>
        public void StartTestTableReport(string SlipId, string LangId, string TimeZone)
        {
            Telerik.Reporting.TypeReportSource typeReportSource = new Telerik.Reporting.TypeReportSource();
            typeReportSource.TypeName = typeof(testtable).AssemblyQualifiedName;

            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("SlipId", SlipId));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("LangId", LangId));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("TimeZone", TimeZone));
            this.testTableReportViewer.ReportSource = typeReportSource;

            Telerik.Reporting.Processing.ReportProcessor reportProcessor = new Telerik.Reporting.Processing.ReportProcessor();
            System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
            System.Drawing.Printing.PrintController customPrintController = new System.Drawing.Printing.StandardPrintController();
            reportProcessor.PrintController = customPrintController;
            reportProcessor.PrintReport(this.testTableReportViewer.ReportSource, printerSettings);
        }
        /// <summary>
        /// Logs the payout request with the token masked, then prints PayoutPrintPage through
        /// payoutReportViewer's source.
        /// </summary>
        public void StartPayoutReport(string Amount, string Token, string TerminalId, string Username, string CurrencyId, int LangId, string CurrencyCode, string ParentBranchId, int TimeZone, long CustomerId)
        {
            try
            {
                StreamWriter sw;
                if (!File.Exists("logfile.txt"))
                {
                    sw = new StreamWriter("logfile.txt");
                }
                else
                {
                    sw = File.AppendText("logfile.txt");
                }
                sw.WriteLine("Amaunt:" + Amount + "Token:***" + "TerminalId:" + TerminalId + "Username:" + Username + "CurrencyId:" + CurrencyId + "LangId:" +
                    LangId.ToString() + "CurrencyCode:" + CurrencyCode + "ParentBranchId:" + ParentBranchId 
                    + "TimeZone:" + TimeZone.ToString() + "CustomerId:" + CustomerId.ToString());
                sw.Close();
            }
            catch (Exception)
            {
                throw;
            }

            Telerik.Reporting.TypeReportSource typeReportSource = new Telerik.Reporting.TypeReportSource();
            typeReportSource.TypeName = typeof(PayoutPrintPage).AssemblyQualifiedName;
            
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("Amount", Amount));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("Token", Token));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("TerminalId", TerminalId));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("Username", Username));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("CurrencyId", CurrencyId));
            // LangId, TimeZone and CustomerId are passed as int and long values here, while the
            // slip reports receive their numbers as strings.
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("LangId", LangId));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("CurrencyCode", CurrencyCode));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("ParentBranchId", ParentBranchId));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("TimeZone", TimeZone));
            typeReportSource.Parameters.Add(new Telerik.Reporting.Parameter("CustomerId", CustomerId));
            this.payoutReportViewer.ReportSource = typeReportSource;

            Telerik.Reporting.Processing.ReportProcessor reportProcessor = new Telerik.Reporting.Processing.ReportProcessor();
            System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
            System.Drawing.Printing.PrintController customPrintController = new System.Drawing.Printing.StandardPrintController();
            reportProcessor.PrintController = customPrintController;
            reportProcessor.PrintReport(this.payoutReportViewer.ReportSource, printerSettings);
        }
        /// <summary>
        /// Loads the slip texts once at start-up. A failed download is thrown, as the reports
        /// can't print without the texts.
        /// </summary>
        private void DownloadLangPack()
        {
            // The URL comes from the SlipTextUrl app setting and is used exactly as given.
            using (WebClient client = new WebClient())
            {
                string html = string.Empty;
                client.Encoding = System.Text.Encoding.UTF8;
                try
                {
                    html = client.DownloadString(System.Configuration.ConfigurationManager.AppSettings["SlipTextUrl"]);
                }
                catch (Exception)
                {
                    throw;
                }
                // One deserialized SlipText is shared by the three report classes through their
                // static fields, so all of them see the same texts for the life of the process.
                SlipText slptxt = JsonConvert.DeserializeObject<SlipText>(html);
                SlipPrintPage.slptxt = slptxt;
                SlipTempPrint.slptxt = slptxt;
                PayoutPrintPage.slptxt = slptxt;
            }
        }        
    }
}
