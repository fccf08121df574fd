/*
 * Bridges a card reader to a browser app that speaks length-prefixed JSON over standard input and
 * output. A background thread reads each request with ReadChromeApp and answers through
 * WriteChromeApp, using the card last reported by the CardReader OnCardChange event. Reader status
 * events push an encrypted card identifier when a card is in use, and "removed" when it leaves.
 * CardInserted and insertedCard are shared between that thread, the UI thread and a
 * BackgroundWorker, and chromeLock keeps each outgoing frame whole. The form is borderless,
 * zero-sized and kept out of the taskbar, and its buttons make the same card calls by hand.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using com.sylavel.DesfireWrapper.Card;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.sylavel.DesfireWrapper
{
	public class TestDesfireWrapper : Form
	{
        /// <summary>
        /// Shared by the stdin thread, the UI thread and the BackgroundWorker; a removal message is
        /// sent only after this was set by a reported insertion or card response.
        /// </summary>
        volatile bool CardInserted = false;
        /// <summary>
        /// Serializes writes to standard output so that another thread's message never splits a
        /// length prefix from its body.
        /// </summary>
        readonly object chromeLock = new object();
		/// <summary>
		/// Last card reported by OnCardChange, assigned on the UI thread and read by the stdin
		/// thread; null when no card is present.
		/// </summary>
		Card.Card insertedCard;
        private IContainer components;
        private Label LabelReader;
        private Label LabelReaderStatus;
        private Label LabelUID;
        private Label LabelNumber;
        private Label LabelExpire;
        private TextBox TextBoxReader;
        private TextBox TextBoxStatus;
        private TextBox TextBoxUID;
        private TextBox TextBoxNumber;
        private TextBox TextBoxExpirationDate;
        private TextBox TextBoxDetail;
        private Label LabelMessages;
        private Label LabelBalance;
        private TextBox TextBoxBalance;
        private TextBox TextBoxATR;
        private Label LabelATR;
        private SplitContainer SplitContainterMainPanel;
        private Button ButtonSelectApp;
        private TextBox TextBoxCustomerNumber;
        private Button SaveData;
        private Label LabelCustomerNumber;
        private Button ReadData;
        private RichTextBox RichTextBoxReadData;

        public TestDesfireWrapper ()
		{
            // Start of the 500 ms spacing for savetocardreader commands; the stdin thread resets
            // it after each accepted one.
            DateTime time = DateTime.Now;

            Process proc1 = Process.GetCurrentProcess();
            // Ends every other process named cardreader, leaving only the current instance
            // running.
            foreach (Process p1 in Process.GetProcesses())
            {
                if(p1.Id != proc1.Id && p1.ProcessName == "cardreader")
                {
                    p1.Kill();
                }
            }

            // The controls must exist before the handlers below are attached, because those
            // handlers write to the text boxes.
            InitializeComponent ();

            Application.ApplicationExit += OnApplicationExit;
            CardReader.OnCardChange += OnCardChange;
            CardReader.OnReaderStatusChange += OnCardReaderStatusChange;
            CardReader.OnError += OnError;
            // Polling begins only after all three handlers are attached, so the events it raises
            // reach them.
            CardReader.Poll ();

            JObject readObj;
            

            // Chrome's messages are read on a thread of their own, so the form starts and
            // card events reach it while Chrome keeps the connection open.
            new Thread(() =>
            {
                // Handles one framed request per pass; the loop ends when ReadChromeApp returns
                // null.
                while ((readObj = ReadChromeApp()) != null)
                {
                    try
                    {
                        DateTime CurrentTime = DateTime.Now;
                        double SpanMilliseconds = CurrentTime.Subtract(time).TotalMilliseconds;

                        // A savetocardreader command is accepted only if more than 500 ms have
                        // passed since the last accepted one or since construction. For example,
                        // with two commands 300 ms apart, the second falls through to the branches
                        // below, which still select the application when a card is present.
                        if(readObj["command"].Value<string>() == "savetocardreader" && SpanMilliseconds > 500)
                        {
                            if (insertedCard != null)
                            {
                                string cid = readObj["cid"].Value<string>();
                                Card.Card.CardForm = this;
                                CardInserted = true;
                                // Selects application 343434 with the UTF-8 bytes of the request's
                                // cid and returns the result as cardreaderresponse.
                                WriteChromeApp("cardreaderresponse", insertedCard.SelectApplication(343434, Encoding.UTF8.GetBytes(cid)));
                            }
                            else
                            {
                                // Without a card it replies removed, but it still restarts the 500
                                // ms window.
                                WriteChromeApp("cardreaderresponse", "removed");
                            }
                            time = CurrentTime;
                        }
                        else if (insertedCard != null)
                        {
                            // Any other request, or a savetocardreader that arrives too soon,
                            // makes the same selection without the timing check.
                            string cid = readObj["cid"].Value<string>();
                            Card.Card.CardForm = this;
                            CardInserted = true;
                            WriteChromeApp("cardreaderresponse", insertedCard.SelectApplication(343434, Encoding.UTF8.GetBytes(cid)));
                        }
                        else if (CardInserted == true)
                        {
                            CardInserted = false;
                            WriteChromeApp("cardreaderresponse", "removed");
                        }

                    }
                    catch (Exception)
                    {
                        // Any exception is answered with Error, and the loop keeps reading.
                        WriteChromeApp("cardreaderresponse", "Error");
                    }
                
                }
            }) { IsBackground = true }.Start();

        }

        void OnApplicationExit (object sender, EventArgs e)
		{
			// Stops reader polling as the application shuts down.
			CardReader.StopPoll ();
		}

		void OnError (Exception e)
		{
			// The first pass from another thread re-posts to the UI thread and returns. The
			// UI-thread pass appends the exception text followed by a blank line, and ignores
			// null.
			if (this.BeginInvokeIfRequired (new CardExceptionHandler (this.OnError), e))
				return;

			if (e != null)
				TextBoxDetail.Text += e.ToString () + Environment.NewLine + Environment.NewLine;
		}

		void OnCardReaderStatusChange (string reader, string status, string atr)
		{
			// Same marshalling pattern. The UI-thread pass shows the reader, status and ATR, then
			// reports insertion or removal to the browser app.
			if (this.BeginInvokeIfRequired (new CardReaderChangeHandler (this.OnCardReaderStatusChange), reader, status, atr))
				return;

			TextBoxReader.Text = reader;
			TextBoxStatus.Text = status;
            TextBoxATR.Text = atr;
            // Only the exact status text PRESENT,INUSE counts as a card in use; every other status
            // takes the removal path.
            if (status == "PRESENT,INUSE")
            {   
                try
                {
                    // Needs both a card object and a UID already shown; while the UID box is
                    // empty, nothing is sent.
                    if(insertedCard != null && TextBoxUID.Text != "")
                    {
                        Card.Card.CardForm = this;
                        var Data = insertedCard.ReadData(343434);

                        var strData = ((JToken)Data).ToString(Formatting.None);
                        var cid = strData.Substring(1, strData.IndexOf("u")-2);

                        // The identifier goes out as Base64 of the IV followed by the ciphertext,
                        // as built by Aes_Encrypt.
                        var base64cid = Convert.ToBase64String(Aes_Encrypt(cid));
                        // This runs on the UI thread, so the form is blocked for one second before
                        // the message is written.
                        Thread.Sleep(1000);
                        CardInserted = true;
                        WriteChromeApp("cardinserted", base64cid);
                    }

                }
                catch (System.Exception)
                {
                    
                    // Any read, parse or encryption failure is reported to the browser app as a
                    // removal.
                    WriteChromeApp("cardinserted", "removed");
                    CardInserted = false;
                }
            }
            else
            {
                // Removal is reported only after a reported insertion, and the worker sends it
                // again two seconds later if no new insertion has been reported by then.
                if (CardInserted == true)
                {
                    WriteChromeApp("cardinserted", "removed");
                    CardInserted = false;

                    BackgroundWorker bwremoved = new BackgroundWorker();
                    bwremoved.DoWork += Bwremoved_DoWork;
                    bwremoved.RunWorkerAsync();

                    
                }
            }

            
        }

        private void Bwremoved_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(2000);
            // The lock is held across the check and the write so that no other frame goes out
            // between them. WriteChromeApp takes the same lock again, which Monitor allows on the
            // thread that already owns it.
            lock (chromeLock)
            if (CardInserted == false)
            {
                WriteChromeApp("cardinserted", "removed");
                CardInserted = false;
            }
           
        }

        void OnCardChange (Card.Card card)
		{
            try
            {
                // Marshals to the UI thread first; exceptions in either pass are swallowed,
                // leaving whatever was already set.
                if (this.BeginInvokeIfRequired(new CardChangeHandler(this.OnCardChange), card))
                    return;

                // The stdin thread and the status handler read this card later; null means the
                // card has left.
                insertedCard = card;

                TextBoxUID.Text = card == null ? "" : card.UID;
                TextBoxNumber.Text = card == null ? "" : card.PAN;
                // Each box is cleared for a null card and otherwise filled from the card's
                // properties.
                TextBoxExpirationDate.Text = card == null ? "" : card.ExpirationDate.ToString();
            }
            catch(Exception)
            {

            }
			
		}

        private void SelectApp(object sender, EventArgs e)
        {
            // The Select App button does exactly what Save Data does.
            SaveData_Click(sender, e);
        }

        private void SaveData_Click(object sender, EventArgs e)
        {
            Card.Card.CardForm = this;

            // The UTF-8 bytes of the typed customer number become the second argument to
            // SelectApplication for 343434; without a card, nothing happens.
            byte[] key = Encoding.UTF8.GetBytes(TextBoxCustomerNumber.Text);

            if (insertedCard != null)
            {
                insertedCard.SelectApplication(343434, key);
            }
        }

        private void ReadData_Click(object sender, EventArgs e)
        {
            if (insertedCard != null)
                ReadDataValue(insertedCard.ReadData(343434).TrimEnd('\0'));
        }

        public string Aes_Decrypt(byte[] cipherTextCombined)
        {
            // The key bytes come from this string through Encoding.Default and must match those in
            // Aes_Encrypt, or decryption fails.
            string mykey = "KEY_PLACEHOLDER_";

            byte[] key = System.Text.Encoding.Default.GetBytes(mykey);

            string plaintext = null;

            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = key;

                // The first BlockSize/8 bytes (16 for AES) are the IV that Aes_Encrypt prepended,
                // and the rest is ciphertext. Input shorter than 16 bytes gives a negative array
                // size and throws.
                byte[] IV = new byte[aesAlg.BlockSize / 8];
                byte[] cipherText = new byte[cipherTextCombined.Length - IV.Length];

                Array.Copy(cipherTextCombined, IV, IV.Length);
                Array.Copy(cipherTextCombined, IV.Length, cipherText, 0, cipherText.Length);

                aesAlg.IV = IV;
                // CBC mode and the default PKCS7 padding must match those used by Aes_Encrypt.
                aesAlg.Mode = CipherMode.CBC;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }

            }

            return plaintext;
        }


        public void WriteData(string value)
        {
            // Appends rather than replaces, so repeated calls accumulate text.
            TextBoxCustomerNumber.Text += value;
        }
        public void ReadDataValue(string value)
        {
            RichTextBoxReadData.Text += value;
        }

        /// <summary>
        /// Sends one JSON object {method, value} as a 4-byte little-endian length followed by the
        /// UTF-8 body; for example, a 300-byte body is preceded by 2C 01 00 00.
        /// </summary>
        public void WriteChromeApp(JToken data, JToken value)
        {
            var jsonObj = new JObject();
            jsonObj["method"] = data;
            jsonObj["value"] = value;

            string responseStr = jsonObj.ToString(Formatting.None);

            byte[] buffer = Encoding.UTF8.GetBytes(responseStr);
            // The lock covers both prefix and body, because the UI thread, the stdin thread and
            // the BackgroundWorker all write here.
            lock (chromeLock)
            {
                Stream stdout = Console.OpenStandardOutput();

                // Write the message length first.
                stdout.WriteByte((byte)((buffer.Length >> 0) & 0xFF));
                stdout.WriteByte((byte)((buffer.Length >> 8) & 0xFF));
                stdout.WriteByte((byte)((buffer.Length >> 16) & 0xFF));
                stdout.WriteByte((byte)((buffer.Length >> 24) & 0xFF));


                // Write the contents of the message.
                stdout.Write(buffer, 0, buffer.Length);
                stdout.Flush();
            }
        }

        public JObject ReadChromeApp()
        {
            
            Stream stdin = Console.OpenStandardInput();
            byte[] buffer;
            byte[] bytes = new byte[4];

            // Read the incoming message length.
            stdin.Read(bytes, 0, 4);
            // BitConverter uses the machine's byte order, which matches the little-endian prefix
            // on little-endian hosts.
            int LENGTH = BitConverter.ToInt32(bytes, 0);

            //Main message: exactly LENGTH bytes, so that the next message stays in the stream
            buffer = new BinaryReader(stdin).ReadBytes(LENGTH);

            string message = Encoding.UTF8.GetString(buffer);

            // Returns the parsed request; the caller's loop stops when this yields null.
            return JsonConvert.DeserializeObject<JObject>(message);
        }

        public byte[] Aes_Encrypt(string plainText)
        {

            string mykey = "KEY_PLACEHOLDER_";

            byte[] key = System.Text.Encoding.Default.GetBytes(mykey);
            byte[] iv;

            byte[] cipherText;

            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                // A fresh random IV on each call means the same text encrypts differently each
                // time; the IV is prepended to the result so Aes_Decrypt can split it off.
                aesAlg.GenerateIV();
                iv = aesAlg.IV;
                aesAlg.Mode = CipherMode.CBC;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // Read after the StreamWriter is disposed, which closes the CryptoStream
                        // and writes the final padded block; ToArray still works on the closed
                        // MemoryStream.
                        cipherText = msEncrypt.ToArray();
                    }
                }
            }

            // The result is the IV followed by the ciphertext. For example, a 4-character ASCII
            // cid pads to one 16-byte block, giving 16 + 16 = 32 bytes, which is 44 Base64
            // characters.
            byte[] combinedIvCt = new byte[iv.Length + cipherText.Length];
            Array.Copy(iv, 0, combinedIvCt, 0, iv.Length);
            Array.Copy(cipherText, 0, combinedIvCt, iv.Length, cipherText.Length);

            return combinedIvCt;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only the base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.LabelReader = new System.Windows.Forms.Label();
            this.LabelReaderStatus = new System.Windows.Forms.Label();
            this.LabelUID = new System.Windows.Forms.Label();
            this.LabelNumber = new System.Windows.Forms.Label();
            this.LabelExpire = new System.Windows.Forms.Label();
            this.TextBoxReader = new System.Windows.Forms.TextBox();
            this.TextBoxStatus = new System.Windows.Forms.TextBox();
            this.TextBoxUID = new System.Windows.Forms.TextBox();
            this.TextBoxNumber = new System.Windows.Forms.TextBox();
            this.TextBoxExpirationDate = new System.Windows.Forms.TextBox();
            this.TextBoxDetail = new System.Windows.Forms.TextBox();
            this.LabelMessages = new System.Windows.Forms.Label();
            this.LabelBalance = new System.Windows.Forms.Label();
            this.TextBoxBalance = new System.Windows.Forms.TextBox();
            this.TextBoxATR = new System.Windows.Forms.TextBox();
            this.LabelATR = new System.Windows.Forms.Label();
            this.SplitContainterMainPanel = new System.Windows.Forms.SplitContainer();
            this.ButtonSelectApp = new System.Windows.Forms.Button();
            this.TextBoxCustomerNumber = new System.Windows.Forms.TextBox();
            this.SaveData = new System.Windows.Forms.Button();
            this.LabelCustomerNumber = new System.Windows.Forms.Label();
            this.ReadData = new System.Windows.Forms.Button();
            this.RichTextBoxReadData = new System.Windows.Forms.RichTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainterMainPanel)).BeginInit();
            this.SplitContainterMainPanel.Panel1.SuspendLayout();
            this.SplitContainterMainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelReader
            // 
            this.LabelReader.AutoSize = true;
            this.LabelReader.Location = new System.Drawing.Point(14, 49);
            this.LabelReader.Name = "LabelReader";
            this.LabelReader.Size = new System.Drawing.Size(82, 25);
            this.LabelReader.TabIndex = 1;
            this.LabelReader.Text = "Reader";
            // 
            // LabelReaderStatus
            // 
            this.LabelReaderStatus.AutoSize = true;
            this.LabelReaderStatus.Location = new System.Drawing.Point(14, 71);
            this.LabelReaderStatus.Name = "LabelReaderStatus";
            this.LabelReaderStatus.Size = new System.Drawing.Size(149, 25);
            this.LabelReaderStatus.TabIndex = 2;
            this.LabelReaderStatus.Text = "Reader Status";
            // 
            // LabelUID
            // 
            this.LabelUID.AutoSize = true;
            this.LabelUID.Location = new System.Drawing.Point(14, 137);
            this.LabelUID.Name = "LabelUID";
            this.LabelUID.Size = new System.Drawing.Size(99, 25);
            this.LabelUID.TabIndex = 3;
            this.LabelUID.Text = "Card UID";
            // 
            // LabelNumber
            // 
            this.LabelNumber.AutoSize = true;
            this.LabelNumber.Location = new System.Drawing.Point(14, 159);
            this.LabelNumber.Name = "LabelNumber";
            this.LabelNumber.Size = new System.Drawing.Size(139, 25);
            this.LabelNumber.TabIndex = 4;
            this.LabelNumber.Text = "Card Number";
            // 
            // LabelExpire
            // 
            this.LabelExpire.AutoSize = true;
            this.LabelExpire.Location = new System.Drawing.Point(258, 159);
            this.LabelExpire.Name = "LabelExpire";
            this.LabelExpire.Size = new System.Drawing.Size(124, 25);
            this.LabelExpire.TabIndex = 4;
            this.LabelExpire.Text = "Expire Date";
            // 
            // TextBoxReader
            // 
            this.TextBoxReader.Location = new System.Drawing.Point(113, 46);
            this.TextBoxReader.Name = "TextBoxReader";
            this.TextBoxReader.ReadOnly = true;
            this.TextBoxReader.Size = new System.Drawing.Size(287, 31);
            this.TextBoxReader.TabIndex = 5;
            // 
            // TextBoxStatus
            // 
            this.TextBoxStatus.Location = new System.Drawing.Point(113, 68);
            this.TextBoxStatus.Name = "TextBoxStatus";
            this.TextBoxStatus.ReadOnly = true;
            this.TextBoxStatus.Size = new System.Drawing.Size(287, 31);
            this.TextBoxStatus.TabIndex = 6;
            // 
            // TextBoxUID
            // 
            this.TextBoxUID.Location = new System.Drawing.Point(113, 134);
            this.TextBoxUID.Name = "TextBoxUID";
            this.TextBoxUID.ReadOnly = true;
            this.TextBoxUID.Size = new System.Drawing.Size(287, 31);
            this.TextBoxUID.TabIndex = 7;
            // 
            // TextBoxNumber
            // 
            this.TextBoxNumber.Location = new System.Drawing.Point(113, 156);
            this.TextBoxNumber.Name = "TextBoxNumber";
            this.TextBoxNumber.ReadOnly = true;
            this.TextBoxNumber.Size = new System.Drawing.Size(135, 31);
            this.TextBoxNumber.TabIndex = 8;
            // 
            // TextBoxExpirationDate
            // 
            this.TextBoxExpirationDate.Location = new System.Drawing.Point(335, 156);
            this.TextBoxExpirationDate.Name = "TextBoxExpirationDate";
            this.TextBoxExpirationDate.ReadOnly = true;
            this.TextBoxExpirationDate.Size = new System.Drawing.Size(65, 31);
            this.TextBoxExpirationDate.TabIndex = 8;
            // 
            // TextBoxDetail
            // 
            this.TextBoxDetail.Location = new System.Drawing.Point(17, 237);
            this.TextBoxDetail.Multiline = true;
            this.TextBoxDetail.Name = "TextBoxDetail";
            this.TextBoxDetail.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TextBoxDetail.Size = new System.Drawing.Size(449, 193);
            this.TextBoxDetail.TabIndex = 17;
            this.TextBoxDetail.WordWrap = false;
            // 
            // LabelMessages
            // 
            this.LabelMessages.AutoSize = true;
            this.LabelMessages.Location = new System.Drawing.Point(17, 218);
            this.LabelMessages.Name = "LabelMessages";
            this.LabelMessages.Size = new System.Drawing.Size(167, 25);
            this.LabelMessages.TabIndex = 18;
            this.LabelMessages.Text = "Operation Detail";
            // 
            // LabelBalance
            // 
            this.LabelBalance.AutoSize = true;
            this.LabelBalance.Location = new System.Drawing.Point(14, 182);
            this.LabelBalance.Name = "LabelBalance";
            this.LabelBalance.Size = new System.Drawing.Size(67, 25);
            this.LabelBalance.TabIndex = 26;
            this.LabelBalance.Text = "Saldo";
            // 
            // TextBoxBalance
            // 
            this.TextBoxBalance.Location = new System.Drawing.Point(113, 182);
            this.TextBoxBalance.Name = "TextBoxBalance";
            this.TextBoxBalance.ReadOnly = true;
            this.TextBoxBalance.Size = new System.Drawing.Size(135, 31);
            this.TextBoxBalance.TabIndex = 27;
            // 
            // TextBoxATR
            // 
            this.TextBoxATR.Location = new System.Drawing.Point(113, 90);
            this.TextBoxATR.Name = "TextBoxATR";
            this.TextBoxATR.ReadOnly = true;
            this.TextBoxATR.Size = new System.Drawing.Size(287, 31);
            this.TextBoxATR.TabIndex = 44;
            // 
            // LabelATR
            // 
            this.LabelATR.AutoSize = true;
            this.LabelATR.Location = new System.Drawing.Point(15, 92);
            this.LabelATR.Name = "LabelATR";
            this.LabelATR.Size = new System.Drawing.Size(54, 25);
            this.LabelATR.TabIndex = 43;
            this.LabelATR.Text = "ATR";
            // 
            // SplitContainterMainPanel
            // 
            this.SplitContainterMainPanel.Location = new System.Drawing.Point(12, 9);
            this.SplitContainterMainPanel.Name = "SplitContainterMainPanel";
            // 
            // SplitContainterMainPanel.Panel1
            // 
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.ButtonSelectApp);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxBalance);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxATR);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelATR);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelReader);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelReaderStatus);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelUID);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelNumber);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelExpire);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxReader);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxStatus);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxUID);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxNumber);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxExpirationDate);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelBalance);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxDetail);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelMessages);
            this.SplitContainterMainPanel.Panel2Collapsed = true;
            this.SplitContainterMainPanel.Size = new System.Drawing.Size(477, 452);
            this.SplitContainterMainPanel.SplitterDistance = 452;
            this.SplitContainterMainPanel.TabIndex = 46;
            // 
            // ButtonSelectApp
            // 
            this.ButtonSelectApp.Location = new System.Drawing.Point(298, 182);
            this.ButtonSelectApp.Name = "ButtonSelectApp";
            this.ButtonSelectApp.Size = new System.Drawing.Size(102, 20);
            this.ButtonSelectApp.TabIndex = 47;
            this.ButtonSelectApp.Text = "Select App";
            this.ButtonSelectApp.UseVisualStyleBackColor = true;
            this.ButtonSelectApp.Click += new System.EventHandler(this.SelectApp);
            // 
            // TextBoxCustomerNumber
            // 
            this.TextBoxCustomerNumber.Location = new System.Drawing.Point(594, 40);
            this.TextBoxCustomerNumber.Name = "TextBoxCustomerNumber";
            this.TextBoxCustomerNumber.Size = new System.Drawing.Size(168, 31);
            this.TextBoxCustomerNumber.TabIndex = 47;
            // 
            // SaveData
            // 
            this.SaveData.Location = new System.Drawing.Point(768, 40);
            this.SaveData.Name = "SaveData";
            this.SaveData.Size = new System.Drawing.Size(75, 20);
            this.SaveData.TabIndex = 48;
            this.SaveData.Text = "Save Data";
            this.SaveData.UseVisualStyleBackColor = true;
            this.SaveData.Click += new System.EventHandler(this.SaveData_Click);
            // 
            // LabelCustomerNumber
            // 
            this.LabelCustomerNumber.AutoSize = true;
            this.LabelCustomerNumber.Location = new System.Drawing.Point(496, 45);
            this.LabelCustomerNumber.Name = "LabelCustomerNumber";
            this.LabelCustomerNumber.Size = new System.Drawing.Size(191, 25);
            this.LabelCustomerNumber.TabIndex = 49;
            this.LabelCustomerNumber.Text = "Customer Number:";
            // 
            // ReadData
            // 
            this.ReadData.Location = new System.Drawing.Point(768, 80);
            this.ReadData.Name = "ReadData";
            this.ReadData.Size = new System.Drawing.Size(75, 23);
            this.ReadData.TabIndex = 50;
            this.ReadData.Text = "Read Data";
            this.ReadData.UseVisualStyleBackColor = true;
            this.ReadData.Click += new System.EventHandler(this.ReadData_Click);
            // 
            // RichTextBoxReadData
            // 
            this.RichTextBoxReadData.Location = new System.Drawing.Point(594, 66);
            this.RichTextBoxReadData.Name = "RichTextBoxReadData";
            this.RichTextBoxReadData.Size = new System.Drawing.Size(166, 36);
            this.RichTextBoxReadData.TabIndex = 51;
            this.RichTextBoxReadData.Text = "";
            // 
            // TestDesfireWrapper
            // 
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.ControlBox = false;
            this.Controls.Add(this.RichTextBoxReadData);
            this.Controls.Add(this.ReadData);
            this.Controls.Add(this.LabelCustomerNumber);
            this.Controls.Add(this.SaveData);
            this.Controls.Add(this.TextBoxCustomerNumber);
            this.Controls.Add(this.SplitContainterMainPanel);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TestDesfireWrapper";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = global::System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Desfire Card Test";
            this.SplitContainterMainPanel.Panel1.ResumeLayout(false);
            this.SplitContainterMainPanel.Panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainterMainPanel)).EndInit();
            this.SplitContainterMainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
