/*
 * Finds and drives the coin and bill acceptors on a background thread. After a fixed delay it
 * probes every serial port for each device, resets the devices and records their current event
 * counters. It then maps channels to amounts and sets inhibits and the bill operating mode. From
 * then on it polls both event buffers every 200 ms and reports each credit through the callback
 * set by SetWriteCallback. AcceptMoney and ResetDevices run on the stdio worker's thread against
 * the same device objects.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.ComponentModel;

namespace MeldeNia
{
    class ccTalkBgWorker : BackgroundWorker
    {
        StreamWriter logFile = File.CreateText("log-cctalk.txt");
        ccTalkIo port;
        public delegate void _ChromeWriter(string key, string value);
        _ChromeWriter ChromeWriter;
        ccTalkDevice coin, bill;
        /// <summary>
        /// Set only once the devices are configured; AcceptMoney waits on it while this loop is
        /// still running.
        /// </summary>
        bool startupFinished = false;
        /// <summary>
        /// Last seen event counter of each device, the first byte of a buffered-event reply, which
        /// ParseEvents compares against to find new events.
        /// </summary>
        byte LastCoinEventCounter, LastBillEventCounter;

        public void Start()
        {
            this.DoWork += new DoWorkEventHandler(MainLoop);
            RunWorkerAsync();
        }

        public void SetWriteCallback(_ChromeWriter arg)
        {
            ChromeWriter = arg;
        }

        private void MainLoop(object sender, DoWorkEventArgs e)
        {
            try {
                
                // Waits 30 seconds before touching the ports, giving the devices time to come up.
                Thread.Sleep(30000);
                log("Startup ccTalk");
                
                try
                {
                    string[] ports = SerialPort.GetPortNames();

                    // Each port is tried for whichever device is still missing, so one port can
                    // serve both addresses; the search stops once both are found.
                    foreach (string p in ports)
                    {
                        log("Trying " + p);
                        port = new ccTalkIo(p);
                        if (!port.Connect())
                            continue;

                        if (coin == null)
                        {
                            // are we on a coin acceptor port?
                            ccTalkDevice d = new ccTalkDevice(port, log, ccAddress.CoinAcceptor);
                            if (d.SearchForDevice())
                                coin = d;
                        }
                        if (bill == null)
                        {
                            // are we on a bill acceptor port?
                            ccTalkDevice d = new ccTalkDevice(port, log, ccAddress.BillAcceptor);
                            if (d.SearchForDevice())
                                bill = d;
                        }
                        if (coin != null && bill != null)
                            break;
                        // A port stays open only if a found device uses it; otherwise it is closed
                        // before the next one is tried.
                        if (coin?.io != port && bill?.io != port)
                            port.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    log(ex.Message);
                }

                // With neither device the worker returns with startupFinished still false, so
                // AcceptMoney stops waiting as soon as IsBusy turns false.
                if (coin == null && bill == null)
                {
                    log("No devices found!");
                    return;
                }

                // On an IOException the port of the bill device, or else the coin device, is
                // reopened up to ten times at 500 ms intervals; the reset itself is not repeated.
                try
                {
                    ResetDevices();
                }
                catch (System.IO.IOException)
                {
                    // sometimes the port actually goes missing for a bit; just wait and use it again
                    for (int i = 0; i < 10; i++)
                    {
                        Thread.Sleep(500);
                        if ((bill ?? coin).io.Connect())
                            break;
                    }
                }

                // Reading the counters now means events buffered before startup are never
                // credited; an absent device leaves its counter at 0.
                LastCoinEventCounter = coin?.ccReadBufferedCreditOrError()[0] ?? 0;
                LastBillEventCounter = bill?.ccReadBufferedBillEvents()[0] ?? 0;

                // Must run before the coin inhibit mask is built, because it fills
                // channel_inhibits with one bit per recognised channel.
                coin?.SetupChannelAmounts();
                bill?.SetupChannelAmounts();

                // enable all coin inhibits
                coin?.ccModifyInhibitStatus(new byte[] { (byte)(coin.channel_inhibits & 0xff), (byte)((coin.channel_inhibits >> 8) & 0xff) });
                // enable the new NV200 bill inhibit (IMO it's default)
                if ((bill?.ccRequestProductCode() ?? "") == "NV0200")
                {
                    // NV0200 units get bill channels 1 to 6 enabled.
                    bill?.ccModifyInhibitStatus(new byte[] { 0b00111111, 0x00 });
                }
                else
                {
                    // Other bill acceptors get channels 1 to 5 enabled; the second byte, channels
                    // 9 to 16, stays zero.
                    bill?.ccModifyInhibitStatus(new byte[] { 0b00011111, 0x00 });
                }
                // stacker only, no escrow
                bill?.ccModifyBillOperatingMode(false, true);

                startupFinished = true;

                while (true)
                {
                    // ParseEvents ignores an absent device or a null reply. Any exception,
                    // including the one thrown on lost events, leaves this loop through the outer
                    // catch, and polling stops for good.
                    ParseEvents(coin?.ccReadBufferedCreditOrError(), ref LastCoinEventCounter, coin);
                    ParseEvents(bill?.ccReadBufferedBillEvents(), ref LastBillEventCounter, bill);
                    Thread.Sleep(200);
                }
            }
            catch(Exception ex) {
                log(ex.Message);
            }
        }

        /// <summary>
        /// Sends a reset to each present device, then polls until it answers; this blocks for as
        /// long as the device stays silent.
        /// </summary>
        public void ResetDevices()
        {
            // reset and drain

            if (coin != null)
            {
                coin.ccReset(); while (!coin.ccSimplePoll()) { };
            }
            if (bill != null)
            {
                bill.ccReset(); while (!bill.ccSimplePoll()) { };
            }
        }

        /// <summary>
        /// Sets the master inhibit on both devices, true enabling acceptance. The wait ends when
        /// startup finishes or the loop stops; with no devices found nothing is sent.
        /// </summary>
        public void AcceptMoney(bool state)
        {
            // startup is now either triggered via department software
            // or sometimes fails due to USB-TTL issues; be safe
            while (!startupFinished && IsBusy)
                Thread.Sleep(100);

            coin?.ccModifyMasterInhibit(state);
            bill?.ccModifyMasterInhibit(state);
        }

        /// <summary>
        /// Credits the events that arrived since lastCounter. events[0] is the device counter and
        /// the pairs after it are (channel, code), newest first. The new pairs are read from oldest
        /// to newest. For example, lastCounter 7 and events[0] 9 give two events: the pair at
        /// indexes 3 and 4, then the pair at 1 and 2.
        /// </summary>
        void ParseEvents(byte[] events, ref byte lastCounter, ccTalkDevice device)
        {
            if (events == null)
                return;

            // a counter of 0 means the device was reset: nothing new to credit
            if (events[0] == 0)
                lastCounter = 0;

            int new_events = events[0] - lastCounter;
            // After the counter wraps past 255 the difference goes negative; for example
            // lastCounter 254 and events[0] 1 give -253 + 255 = 2.
            if (new_events < 0)
                new_events += 255;

            lastCounter = events[0];
            // The reply holds at most five pairs, so a larger gap is logged and thrown, which ends
            // polling.
            if (new_events > 5){
                log("Lost some buffered events, got " + new_events.ToString());
                throw new Exception();
            }

            for (int i = new_events - 1; i >= 0; i--)
            {
                byte Channel = events[i * 2 + 1];
                byte ErrorCode = events[i * 2 + 2];

                // Channel 0 marks an error or status entry whose code is only logged.
                if (Channel == 0)
                {
                    log("[    " + device.shortName + "] Event no. " + (i + 1).ToString() + ": Code " + ErrorCode.ToString());
                }
                else if ((device.shortName == "bill" && ErrorCode == 0) || device.shortName == "coin")
                {
                    // Coins credit on any code, bills only on code 0; the amount goes to the stdio
                    // side, where Write encrypts it.
                    string Amount = device.ChannelToAmount(Channel);
                    ChromeWriter("money", Amount);
                    log("[    " + device.shortName + "] Event no. " + (i + 1).ToString() + ": Credited " + Amount);
                }
            }
        }

        void log(string msg)
        {
            try
            {
                logFile.WriteLine("{0}: {1}", DateTime.Now, msg);
                logFile.Flush();
            }
            catch
            {
            }
        }
    }
}
