/*
 * Wraps a DESFire channel on one PC/SC reader as a card object: the constructor opens the channel,
 * Connect links it, and UID reads version info from application 0 to identify the card.
 * SelectApplication provisions a card by replacing its master key, formatting it, creating an
 * application with one standard data file, replacing key 0 and writing the bytes. ReadData later
 * selects that application, authenticates with the configured key and reads file 4. A static named
 * semaphore serializes the card command sequences that take it, so they do not interleave on the
 * card. Keys come from app settings as hex text.
 */
using System;
using System.Security.Cryptography;
using SpringCardPCSC;
using System.Threading;
using Newtonsoft.Json;
using com.sylavel.DesfireWrapper.Card;
using System.Security.Policy;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Configuration;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace com.sylavel.DesfireWrapper
{
    namespace Card
    {
        public class Card
        {

            public static TestDesfireWrapper CardForm;
            /// <summary>
            /// A card command that returns the channel's status code; Exec, ExecInTx and ExecTx run
            /// these.
            /// </summary>
            public delegate int CardCommandDelegate();

            /// <summary>
            /// Variant for commands whose result is written into an argument, as GetVersion fills
            /// versionInfo.
            /// </summary>
            public delegate void CardVoidDelegate();


            private DesfireCard channel;
            /// <summary>
            /// Application id 0. It is selected before the card-level commands GetVersion and
            /// FormatPICC.
            /// </summary>
            private const int APPLICATION_MASTER = 0x000000;
            public SCardReader Reader { get; set; }

            private string pan;
            private DateTime expirationDate;
            private string uid = null;
            /// <summary>
            /// Initial and maximum count 1 make this a mutual-exclusion lock shared by every Card,
            /// and the name shares it with any process opening the same name. It is not reentrant,
            /// so ChangeKey does not take it and relies on its caller holding it.
            /// </summary>
            private static Semaphore cardLock = new Semaphore(1, 1, "DesfireCard_Lock");

            /// <summary>
            /// A null reader leaves channel null, so Connect returns false and UID stays null.
            /// </summary>
            internal Card(SCardReader reader)
            {

                if (reader != null)
                {
                    this.channel = new DesfireCard(reader);
                }
                this.Reader = reader;
            }


            /// <summary>
            /// Returns true without reconnecting when already connected, and false when there is no
            /// channel.
            /// </summary>
            internal virtual bool Connect()
            {
                if (channel == null)
                {
                    return false;
                }

                if (channel.Connected)
                {
                    return true;
                }

                return channel.Connect();
            }

            /// <summary>
            /// Also requires a UID, so the first read may take the lock and send SelectApplication
            /// and GetVersion to the card.
            /// </summary>
            public virtual bool Connected
            {
                get
                {
                    return (channel != null && channel.Connected) && UID != null;
                }
            }

            /// <summary>
            /// Clears channel and reader too, so this object cannot reconnect; CardReader creates a
            /// new Card on the next insertion.
            /// </summary>
            internal virtual void Disconnect()
            {
                if (channel != null && channel.Connected)
                {
                    channel.Disconnect();
                }
                channel = null;
                Reader = null;
                uid = null;
                pan = null;
            }


            /// <summary>
            /// Cached after the first read, so the lock is taken only while pan is null; no card
            /// command is sent.
            /// </summary>
            public virtual string PAN
            {
                get
                {
                    if (pan == null)
                    {
                        cardLock.WaitOne();
                        try
                        {
                            pan = "0000000000000000";

                        }
                        finally
                        {
                            cardLock.Release();
                        }
                    }
                    return pan;
                }
            }

            /// <summary>
            /// Takes the lock on every read and always yields DateTime.MinValue without talking to
            /// the card.
            /// </summary>
            public virtual DateTime ExpirationDate
            {
                get
                {
                    cardLock.WaitOne();
                    try
                    {
                        expirationDate = DateTime.MinValue;
                    }
                    finally
                    {
                        cardLock.Release();
                    }
                    return expirationDate;
                }
            }

            /// <summary>
            /// Computed once per channel and cached; callers must not already hold cardLock, or the
            /// WaitOne blocks.
            /// </summary>
            public virtual string UID
            {
                get
                {
                    if (uid == null && channel != null)
                    {
                        cardLock.WaitOne();

                        try
                        {
                            DF_VERSION_INFO versionInfo = new DF_VERSION_INFO();

                            // Application 0 is selected first, then GetVersion fills versionInfo,
                            // which the lambda captures.
                            CardCommandDelegate selectApplication = () => channel.SelectApplication(APPLICATION_MASTER);
                            CardVoidDelegate getVersion = () =>
                            {
                                channel.GetVersion(versionInfo);
                            };
                            Exec(selectApplication);
                            ExecVoid(getVersion);
                            var version = versionInfo.Uid();
                            // A fourteen-zero UID leaves uid null, so Connected reports false and
                            // the next read repeats both commands.
                            uid = version == "00000000000000" ? null : version;
                        }
                        finally
                        {
                            cardLock.Release();
                        }
                    }
                    return uid;
                }
            }

            /// <summary>
            /// Sets the master key of a new card (ChangeKey), formats the card, creates the
            /// application and a 100-byte standard file, changes key 0, then writes the data.
            /// Formatting erases every application on the card, so any data already there is lost.
            /// </summary>
            public string SelectApplication(uint appid, byte[] writedata)
            {
                // The lock covers the whole sequence, including ChangeKey, which does not take it
                // itself.
                cardLock.WaitOne();
                try
                {
                    // Runs first, so by the Authenticate below the master key should equal the
                    // CardMasterKey setting.
                    ChangeKey();

                    //Creating Keys
                    byte[] DES_KEY = new byte[]{
                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                    byte[] DES_NEWKEY = CardKey("CardKey");
                    byte[] DES_MASTERKEY = CardKey("CardMasterKey");

                    channel.SelectApplication(APPLICATION_MASTER);

                    // Authenticating as key 0 of application 0 comes before FormatPICC.
                    channel.Authenticate(0, DES_MASTERKEY);

                    channel.FormatPICC();

                    Byte keyAndConfig = new Byte();
                    Byte keyCount = new Byte();
                    channel.GetKeySettings(ref keyAndConfig, ref keyCount);

                    channel.ChangeKeySettings(0x0);

                    channel.CreateApplication(appid, 15, 1);
                    channel.SelectApplication(appid);

                    //Creating standard File
                    Byte FileId = 4;
                    // CommMode and AccessRights are passed by ref to GetFileSettings, so any
                    // values it returns are the ones WriteData uses.
                    Byte CommMode = 3;
                    UInt16 AccessRights = 0x0000;
                    // writedata must fit these 100 bytes, since WriteData writes its full length
                    // from offset 0.
                    channel.CreateStdDataFile(FileId, CommMode, AccessRights, 100);

                    var fileType = new Byte();
                    channel.GetFileSettings(FileId,ref fileType, ref CommMode, ref AccessRights, null);


                    //Changing Key...
                    channel.Authenticate(0, DES_KEY);
                    channel.ChangeKey(0, DES_NEWKEY, null);

                    channel.Authenticate(0, DES_NEWKEY);


                    // Status 0 gives "Success"; any other code, or an exception in any step above,
                    // gives "Error".
                    var numcode = channel.WriteData(FileId, CommMode, 0, (UInt32)writedata.Length, writedata);

                    if (numcode == 0)
                        return "Success";
                    else
                        return "Error";
                } catch (Exception)
                {
                    return "Error";
                } finally
                {
                    cardLock.Release();
                }
            }

            /// <summary>
            /// Reads back what SelectApplication wrote: selects appid, authenticates key 0 with
            /// CardKey and reads file 4. Returns "" without a channel, and "Error" on a nonzero
            /// status or an exception.
            /// </summary>
            public string ReadData(uint appid)
            {
                cardLock.WaitOne();
                try
                {
                    if (channel != null)
                    {


                        byte[] DES_KEY = new byte[]{
                            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                        byte[] DES_NEWKEY = CardKey("CardKey");

                        channel.SelectApplication(appid);

                        channel.Authenticate(0, DES_NEWKEY);

                        Byte[] carddata = new Byte[20];
                        UInt32 count = 0;

                        int numcode = channel.ReadData(4, 0x0f, carddata, ref count);

                        // Decodes the whole 20-byte buffer regardless of count, so bytes that were
                        // not filled come out as NUL characters.
                        string str = System.Text.Encoding.UTF8.GetString(carddata);
                        if (numcode == 0)
                            return str;
                        else
                            return "Error";
                    }
                    return "";
                } catch (Exception)
                {
                    return "Error";
                }    finally
                {
                    cardLock.Release();
                }
            }

            /// <summary>
            /// Acts on whichever application is currently selected. Only when authenticating key 0
            /// with DES_KEY returns 0 is that key replaced by CardMasterKey; otherwise the card is
            /// left unchanged. Always returns "".
            /// </summary>
            public string ChangeKey()
            {
                Byte[] DES_KEY = new byte[]{
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                byte[] DES_NEWKEY = CardKey("CardMasterKey");


                var keyholding = channel.Authenticate(0, DES_KEY);

                if (keyholding == 0)
                {
                    channel.ChangeKey(0, DES_NEWKEY, null);
                }




                return "";
            }



            /// <summary>
            /// A key of the card, kept as hex in the program's settings.
            /// </summary>
            static byte[] CardKey(string setting)
            {
                // A parse failure throws, and SelectApplication and ReadData turn that into
                // "Error".
                return SoapHexBinary.Parse(ConfigurationManager.AppSettings[setting]).Value;
            }

            void ExecVoid(CardVoidDelegate d)
            {
                // Exec and ExecVoid run the command directly with no added handling.
                d();
            }

            int Exec(CardCommandDelegate d)
            {
                return d();
            }

            /// <summary>
            /// Any exception aborts the channel's transaction and is then rethrown.
            /// </summary>
            int ExecInTx(CardCommandDelegate d)
            {
                try
                {
                    return Exec(d);
                }
                catch (Exception)
                {
                    channel.AbortTransaction();
                    throw;
                }
            }

            /// <summary>
            /// Commits only after the command returns. On failure ExecInTx has already aborted, and
            /// the exception propagates.
            /// </summary>
            int ExecTx(CardCommandDelegate d)
            {
                try
                {
                    int res = ExecInTx(d);
                    channel.CommitTransaction();
                    return res;
                }
                catch (Exception)
                {
                    throw;
                }
            }

            /// <summary>
            /// Code 12 gets its own text; other codes, including null, go to
            /// DesfireCard.GetErrorMessage.
            /// </summary>
            public static string GetMessage(int? code)
            {
                if (code == 12)
                    return "CardDevice : No changes done ";
                return DesfireCard.GetErrorMessage(code);
            }
        }

    }
}
