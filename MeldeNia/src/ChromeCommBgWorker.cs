/*
 * Bridges the browser-side controller and the ccTalk worker over standard input and output. A
 * background loop reads length-prefixed UTF-8 JSON commands and maps run, halt, start and reset
 * onto calls on the ccTalk worker. It echoes most commands back. The ccTalk worker reports
 * credited amounts by calling Write through the callback registered in the constructor. Write
 * AES-encrypts and Base64-encodes those amounts before framing them the same way. Every received
 * message is logged to log-chrome.txt.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MeldeNia
{
    class ChromeCommBgWorker : BackgroundWorker
    {
        /// <summary>
        /// File.CreateText overwrites any earlier log each time an instance is built, and every log
        /// call flushes immediately.
        /// </summary>
        StreamWriter logFile = File.CreateText("log-chrome.txt");
        ccTalkBgWorker ccTalk;
        public ChromeCommBgWorker(ccTalkBgWorker worker)
        {
            ccTalk = worker;
            // From here on, Write is also invoked on the ccTalk worker's thread whenever a credit
            // is parsed there.
            ccTalk.SetWriteCallback(this.Write);
        }

        public void Start()
        {
            // Start must be called only once: each call adds another MainLoop handler, and
            // RunWorkerAsync throws while the worker is busy.
            this.DoWork += new DoWorkEventHandler(MainLoop);
            RunWorkerAsync();
        }

        public void MainLoop(object sender, DoWorkEventArgs e)
        {
            log("Startup Chrome");
            // Announces readiness to the other end before any command is read.
            Write("system", "launch");
            // Remembers whether the ccTalk loop was started, so repeated run commands re-enable
            // acceptance without starting a second loop.
            bool run = false;

            JObject obj;
            // Loops until Read yields null or an exit command arrives.
            while ((obj = Read()) != null)
            {
                string text = obj["text"].Value<string>();
                switch (text)
                {
                    case "exit":
                        return;

                    // The first run starts the ccTalk loop, then enables acceptance; AcceptMoney
                    // blocks until ccTalk startup has finished, so this loop waits with it.
                    case "run":
                        if (!run)
                            ccTalk.Start();

                        run = true;
                        ccTalk.AcceptMoney(true);

                        break;

                    case "halt":
                        ccTalk.AcceptMoney(false);
                        break;

                    // halt2 behaves exactly like start and re-enables acceptance.
                    case "halt2":
                    case "start":
                        ccTalk.AcceptMoney(true);
                        break;

                    case "reset":
                        ccTalk.ResetDevices();
                        break;

                    default:
                        break;
                }

                // Every command except run is echoed back under method system, unknown ones
                // included.
                if (text != "run")
                    Write("system", text);
            }
        }

        /// <summary>
        /// Reads one message: a four-byte length in the machine's byte order, then that many bytes
        /// of UTF-8 JSON; on a little-endian machine 0E 00 00 00 announces a 14-byte body such as
        /// {"text":"run"}.
        /// </summary>
        private JObject Read()
        {
            var stdin = Console.OpenStandardInput();
            byte[] length = new byte[4];
            stdin.Read(length, 0, 4);
            int num = BitConverter.ToInt32(length, 0);
            // exactly num bytes, so that the next message stays in the stream
            byte[] buffer = new BinaryReader(stdin).ReadBytes(num);

            string text = Encoding.UTF8.GetString(buffer);
            log("[recv] " + text);

            return JsonConvert.DeserializeObject<JObject>(text);
        }

        private void Write(string key, string value)
        {
            try
            {
                // Only money values are encrypted; system messages go out as plain text.
                if (key == "money")
                    value = Convert.ToBase64String(Aes_Encrypt(value));

                var jsonObject = new JObject();
                jsonObject["method"] = key;
                jsonObject["value"] = value;

                // The length prefix is taken from these UTF-8 bytes, not from the string length,
                // so non-ASCII text is counted correctly.
                var bytes = Encoding.UTF8.GetBytes(jsonObject.ToString(Newtonsoft.Json.Formatting.None));
                var stdout = Console.OpenStandardOutput();
                // The length is written little-endian byte by byte; for example 300 becomes 2C 01
                // 00 00.
                stdout.WriteByte((byte)((bytes.Length >> 0) & 0xFF));
                stdout.WriteByte((byte)((bytes.Length >> 8) & 0xFF));
                stdout.WriteByte((byte)((bytes.Length >> 16) & 0xFF));
                stdout.WriteByte((byte)((bytes.Length >> 24) & 0xFF));
                stdout.Write(bytes, 0, bytes.Length);
                // Flushing after each message lets the reader receive it at once.
                stdout.Flush();
            }
            catch(Exception e)
            {
                // Write failures are only logged, so a failed send never throws into the ccTalk
                // polling loop that calls this.
                log("Chrome Write : " + e.Message);
            }
        }

        /// <summary>
        /// Encrypts the text with AES-CBC and PKCS7 padding. It returns the IV bytes followed by
        /// the ciphertext, so the receiver can split off the IV first.
        /// </summary>
        public byte[] Aes_Encrypt(string plainText)
        {
            byte[] encrypted;
            string _aeskey = "KEY_PLACEHOLDER_";
            byte[] _aeskeyByte = Encoding.Default.GetBytes(_aeskey);
            string _iv = "IV_PLACEHOLDER__";
            byte[] _ivByte = Encoding.Default.GetBytes(_iv);

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = _aeskeyByte;
                aesAlg.IV = _ivByte;
                aesAlg.Mode = CipherMode.CBC;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        // ToArray is read after the StreamWriter is disposed, because disposing it
                        // closes the CryptoStream and writes the final padded block; reading
                        // earlier would miss that block.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Padding rounds the ciphertext up to whole 16-byte blocks, so the 4-byte value 0,50
            // yields 16 cipher bytes after the IV.
            byte[] resultArray = new byte[_ivByte.Length + encrypted.Length];
            Array.Copy(_ivByte, 0, resultArray, 0, _ivByte.Length);
            Array.Copy(encrypted, 0, resultArray, _ivByte.Length, encrypted.Length);

            return resultArray;
        }

        /// <summary>
        /// Logging errors are ignored so a broken log file cannot stop message handling.
        /// </summary>
        private void log(string msg)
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
