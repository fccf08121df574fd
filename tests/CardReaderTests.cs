using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.sylavel.DesfireWrapper;
using com.sylavel.DesfireWrapper.Card;
using SpringCardPCSC;
using Xunit;

namespace Tests
{
    // One class, so that its tests run one after another: each cardreader ends any other.
    public class CardReaderTests
    {
        const uint App = 343434;
        const string Uid = "04A1B2C3D4E5F6";

        static string NewCard()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            File.WriteAllText(path, "{\"Uid\":\"" + Uid + "\"}");
            Environment.SetEnvironmentVariable("DESFIRE_CARD", path);
            return path;
        }

        [Fact]
        public void SavesTheNumberAndReportsTheCardComingAndGoing()
        {
            string card = NewCard();
            using (var host = new Host("cardreader cardreader.exe", ("DESFIRE_CARD", card)))
            {
                // a new card holds no number yet
                Assert.Equal(Host.Reply("cardinserted", "removed"), host.Next());
                // two messages at once, the first over 500 ms after the start, the second within
                // 500 ms of the first: each is answered once
                Thread.Sleep(600);
                host.Send("{\"command\":\"savetocardreader\",\"cid\":\"123456789\"}\n{\"command\":\"savetocardreader\",\"cid\":\"12345\"}");
                Assert.Equal(Host.Reply("cardreaderresponse", "Success"), host.Next());
                Assert.Equal(Host.Reply("cardreaderresponse", "Success"), host.Next());

                File.Move(card, card + ".out");
                Assert.Equal(Host.Reply("cardinserted", "removed"), host.Next());
                Assert.Equal(Host.Reply("cardinserted", "removed"), host.Next());

                File.Move(card + ".out", card);
                string inserted = host.Next();
                Assert.StartsWith("{\"method\":\"cardinserted\"", inserted);
                Assert.Equal("12345", Host.Decrypt(inserted));

                File.Delete(card);
                Assert.Equal(Host.Reply("cardinserted", "removed"), host.Next());
                Assert.Equal(Host.Reply("cardinserted", "removed"), host.Next());
                host.Send("{\"command\":\"savetocardreader\",\"cid\":\"12345\"}");
                Assert.Equal(Host.Reply("cardreaderresponse", "removed"), host.Next());
                // a newer cardreader ends this one
                using (new Host("cardreader cardreader.exe", ("DESFIRE_CARD", card)))
                    Assert.True(host.Ends(20));
            }
        }

        [DllImport("libc")]
        static extern int dup(int fd);

        [DllImport("libc")]
        static extern int dup2(int fd, int fd2);

        [DllImport("libc")]
        static extern int pipe(int[] fds);

        [DllImport("libc")]
        static extern int close(int fd);

        static T Field<T>(object form, string name) => (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        static void Click(Button button) => typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });

        [Fact]
        public void FormButtonsSaveAndReadTheNumber()
        {
            File.Delete(NewCard());
            // Chrome keeps the connection open and sends nothing
            int stdin = dup(0);
            var chrome = new int[2];
            pipe(chrome);
            dup2(chrome[0], 0);
            try
            {
                var made = Task.Run(() => new TestDesfireWrapper());
                Assert.True(made.Wait(20000), "the form is made while Chrome's connection is open");
                TestDesfireWrapper form = made.Result;
                NewCard();
                for (int i = 0; i < 50 && Field<object>(form, "insertedCard") == null; i++)
                    Thread.Sleep(100);
                Assert.Equal(SCardReader.Readers[0], Field<TextBox>(form, "TextBoxReader").Text);
                Assert.Equal("3B8180018080", Field<TextBox>(form, "TextBoxATR").Text);
                Assert.Equal(Uid, Field<TextBox>(form, "TextBoxUID").Text);
                Field<TextBox>(form, "TextBoxCustomerNumber").Text = "777";
                Click(Field<Button>(form, "SaveData"));
                Click(Field<Button>(form, "ReadData"));
                Assert.Equal("777", Field<RichTextBox>(form, "RichTextBoxReadData").Text);
                Field<TextBox>(form, "TextBoxCustomerNumber").Text = "31";
                Click(Field<Button>(form, "ButtonSelectApp"));
                Click(Field<Button>(form, "ReadData"));
                // Read Data adds what it reads to the box
                Assert.Equal("777" + "31", Field<RichTextBox>(form, "RichTextBoxReadData").Text);
            }
            finally
            {
                // Chrome's input ends, and with it the form's message loop
                close(chrome[1]);
                close(chrome[0]);
                Thread.Sleep(500);
                dup2(stdin, 0);
                CardReader.StopPoll();
                foreach (string handler in new[] { "OnCardChange", "OnReaderStatusChange", "OnError" })
                    typeof(CardReader).GetField(handler, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
        }

        static byte[] Key(string setting) => SoapHexBinary.Parse(ConfigurationManager.AppSettings[setting]).Value;

        [Fact]
        public void CardWritesOverAWrittenNumberAndReadsItBack()
        {
            NewCard();
            var card = new Card(new SCardReader(SCardReader.Readers[0]));
            card.Connect();
            Assert.Equal("Error", card.ReadData(App));
            Assert.Equal("Success", card.SelectApplication(App, Encoding.UTF8.GetBytes("123456789")));
            Assert.Equal("Success", card.SelectApplication(App, Encoding.UTF8.GetBytes("12345")));
            Assert.Equal("12345" + new string('\0', 15), card.ReadData(App));
            // the card takes the keys of the settings
            var channel = new DesfireCard(card.Reader);
            channel.Connect();
            Assert.Equal(0, channel.Authenticate(0, Key("CardMasterKey")));
            channel.SelectApplication(App);
            Assert.Equal(0, channel.Authenticate(0, Key("CardKey")));
            channel.Disconnect();
            card.Disconnect();
            Assert.Equal("", card.ReadData(App));
        }

        [Fact]
        public void OnlyAPresentPoweredCardOfTheCurrentReaderIsTaken()
        {
            NewCard();
            var changes = new List<string>();
            CardChangeHandler record = card => changes.Add(card == null ? "none" : card.UID);
            CardReader.OnCardChange += record;
            var status = typeof(CardReader).GetMethod("OnStatusChange", BindingFlags.Static | BindingFlags.NonPublic);
            var reader = new SCardReader(SCardReader.Readers[0]);
            Action<SCardReader, int> report = (from, state) => status.Invoke(null, new object[] { from, state, null });
            try
            {
                report(reader, 0x10);
                changes.Clear();
                report(reader, 0x220); // mute
                report(reader, 0x420); // unpowered
                report(reader, 0x120); // in use
                report(reader, 0x20);
                report(new SCardReader("another reader"), 0x10);
                report(reader, 0x10);
                Assert.Equal(new[] { Uid, "none" }, changes);
            }
            finally
            {
                CardReader.OnCardChange -= record;
            }
        }
    }
}
