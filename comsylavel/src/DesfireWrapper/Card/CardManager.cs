/*
 * Watches the PC/SC readers and keeps a single static current card. Poll stops earlier monitors,
 * lists the readers present and starts a monitor on each with OnStatusChange as callback. Each
 * state change is forwarded to OnReaderStatusChange and then used to create, connect or drop the
 * current Card, which is reported through OnCardChange. activeReaderLock serializes these
 * callbacks with Poll and StopPoll. Two helpers also AES-CBC encrypt a string and write a JSON
 * message as a length-prefixed frame on standard output.
 */
using SpringCardPCSC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.sylavel.DesfireWrapper.Card
{
    internal class CardReader
    {

        /// <summary>
        /// Bits of the PC/SC reader state mask tested in OnStatusChange.
        /// </summary>
        private const int READER_STATE_PRESENT = 0x0020;
        private const int READER_STATE_INUSE = 0x0100;
        private const int READER_STATE_MUTE = 0x0200;
        private const int READER_STATE_UNPOWERED = 0x0400;

        private static object activeReaderLock = new object();

        private static IList<SCardReader> readers;

        /// <summary>
        /// Event handler for reader status change event
        /// </summary>
        public static event CardReaderChangeHandler OnReaderStatusChange;

        /// <summary>
        /// Event handler for card insertion event
        /// </summary>
        public static event CardChangeHandler OnCardChange;

        /// <summary>
        /// Event handler for error event
        /// </summary>
        public static event CardExceptionHandler OnError;
        /// <summary>
        /// The one card given to OnCardChange; it is replaced only after removal is seen on its own
        /// reader.
        /// </summary>
        private static Card currentCard = null;

        private CardReader() { }

        /// <summary>
        /// Called by every reader monitor, and the lock handles one change at a time. Exceptions go
        /// to OnError instead of back to the monitor.
        /// </summary>
        private static void OnStatusChange(SCardReader reader, int ReaderState, CardBuffer CardAtr)
        {
            try
            {
                lock (activeReaderLock)
                {
                    if (OnReaderStatusChange != null)
                        OnReaderStatusChange(
                            reader.Name,
                            SCARD.ReaderStatusToString(ReaderState),
                            CardAtr == null ? null : CardAtr.AsString()
                            );

                    // A zero, unpowered or in-use state changes nothing beyond the status event.
                    // Otherwise only the current card's reader, or any reader when there is no
                    // card or reader, is handled, so a second reader cannot take over.
                    if (ReaderState == 0 || (ReaderState & READER_STATE_UNPOWERED) == READER_STATE_UNPOWERED || (ReaderState & READER_STATE_INUSE) == READER_STATE_INUSE) { } 
                    else
                    if (currentCard == null || currentCard.Reader == null || currentCard.Reader.Name == reader.Name)
                    {
                        // Without the present bit the card is removed, so it is disconnected and
                        // null is reported.
                        if ((ReaderState & READER_STATE_PRESENT) == 0)
                        {
                            if (currentCard != null)
                                currentCard.Disconnect();
                            currentCard = null;
                            if (OnCardChange != null)
                                OnCardChange(currentCard);
                        }
                        else if (currentCard == null && (ReaderState & READER_STATE_MUTE) != READER_STATE_MUTE)
                        {
                            Card card = new Card(reader);
                            // card.Connected below checks the channel and reads the UID, and that
                            // decides whether the card is kept.
                            card.Connect();

                            if (card.Connected && OnCardChange != null)
                            {
                                currentCard = card;
                            }
                            else
                            {
                                card.Disconnect();
                                currentCard = null;
                            }
                            if (OnCardChange != null)
                                OnCardChange(currentCard);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (OnError != null)
                    OnError(e);
            }
        }

        /// <summary>
        /// Output is the 16-byte random IV followed by the ciphertext, so a decryptor splits off
        /// the first 16 bytes. With the Aes default PKCS7 padding, a 5-byte text pads to 16 bytes,
        /// giving 32 bytes in all.
        /// </summary>
        public byte[] Aes_Encrypt(string plainText)
        {
            byte[] encrypted;
            string key = "KEY_PLACEHOLDER!";
            // The key bytes come from the literal string through the system default encoding.
            byte[] Key = Encoding.Default.GetBytes(key);
            byte[] IV = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(IV);
            }
            byte[] combined;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                aesAlg.Mode = CipherMode.CBC;
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (var msEncrypt = new MemoryStream())
                {
                    // The CryptoStream is disposed before ToArray, which writes the final padded
                    // block into msEncrypt.
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }
                    encrypted = msEncrypt.ToArray();
                }
            }
            combined = new byte[IV.Length + encrypted.Length];
            Array.Copy(IV, 0, combined, 0, IV.Length);
            Array.Copy(encrypted, 0, combined, IV.Length, encrypted.Length);
            return combined;
        }

        /// <summary>
        /// Writes {"method":data,"value":value} as one-line UTF-8 JSON, preceded by its byte length
        /// as four little-endian bytes. For example, a 300-byte message gets the prefix 2C 01 00
        /// 00.
        /// </summary>
        public void WriteChromeApp(JToken data, JToken value)
        {
            JObject obj = new JObject();
            obj["method"] = data;
            obj["value"] = value;
            byte[] encodedString = Encoding.UTF8.GetBytes(obj.ToString(Formatting.None));
            Stream stdout = System.Console.OpenStandardOutput();
            stdout.WriteByte((byte)((encodedString.Length >> 0) & 0xFF));
            stdout.WriteByte((byte)((encodedString.Length >> 8) & 0xFF));
            stdout.WriteByte((byte)((encodedString.Length >> 16) & 0xFF));
            stdout.WriteByte((byte)((encodedString.Length >> 24) & 0xFF));
            stdout.Write(encodedString, 0, encodedString.Length);
            stdout.Flush();
        }

        /// <summary>
        /// Start polling for insert/remove card events
        /// </summary>
        public static void Poll()
        {
            try
            {
                // Stopping first keeps a repeated Poll from leaving the old monitors running
                // beside the new ones.
                StopPoll();
                lock (activeReaderLock)
                {
                    string[] r = SCardReader.Readers;
                    // The list is a snapshot, so readers attached later are not watched until Poll
                    // runs again.
                    readers = new List<SCardReader>();
                    foreach (string name in r)
                    {
                        SCardReader reader = new SCardReader(name);
                        readers.Add(reader);
                        // Callbacks arriving on other threads wait on activeReaderLock until this
                        // loop finishes.
                        reader.StartMonitor(OnStatusChange);
                    }
                }
            }
            catch (System.Exception e)
            {
                if (OnError != null)
                    OnError(e);
            }
        }

        /// <summary>
        /// Does nothing before the first Poll. It keeps the reader list and currentCard as they
        /// are.
        /// </summary>
        public static void StopPoll()
        {
            lock (activeReaderLock)
            {
                
                if (readers != null)
                {
                    foreach (SCardReader reader in readers)
                    {
                        reader.StopMonitor();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Delegate type for the CardChangeHandler event
    /// </summary>
    public delegate void CardChangeHandler(Card card);

    /// <summary>
    /// Delegate type for the CardExceptionHandler event
    /// </summary>
    public delegate void CardExceptionHandler(Exception e);

    /// <summary>
    /// Delegate type for the CardReaderChangeHandler event
    /// </summary>
    public delegate void CardReaderChangeHandler(string reader, string status, string atr);
}
