/*
 * Wires the ccTalk worker to the stdio bridge and starts the bridge's background loop. It then
 * runs a message loop with no main form, so the process keeps running after the workers end.
 */
using System;
using System.Windows.Forms;

namespace MeldeNia
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            ccTalkBgWorker ccTalk = new ccTalkBgWorker();
            ChromeCommBgWorker Chrome = new ChromeCommBgWorker(ccTalk);

            Chrome.Start();

            Form1 form = new Form1();
            Application.Run();
        }
    }
}
