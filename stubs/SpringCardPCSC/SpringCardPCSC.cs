// Stand-in for SpringCard's PC/SC library (namespace SpringCardPCSC), which no registry serves.
// It holds only the members that cardreader calls and plays one reader with one MIFARE DESFire
// card. The card is a JSON file, named by the environment variable DESFIRE_CARD, else card.json
// in the working folder; it is in the reader while the file exists. The file holds the card's
// 7-byte UID and its memory, and every change is saved back. A new card is a file with only
// a UID, such as {"Uid":"04A1B2C3D4E5F6"}; its keys are all zero.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;

namespace SpringCardPCSC
{
    public delegate void ReaderStatusChangeCallback(SCardReader reader, int readerState, CardBuffer cardAtr);

    public static class SCARD
    {
        internal const int STATE_EMPTY = 0x0010;
        internal const int STATE_PRESENT = 0x0020;
        internal const int STATE_INUSE = 0x0100;

        static readonly string[] stateNames = { "IGNORE", "CHANGED", "UNKNOWN", "UNAVAILABLE", "EMPTY", "PRESENT", "ATRMATCH", "EXCLUSIVE", "INUSE", "MUTE", "UNPOWERED" };

        /// <summary>The names of the set state bits, in rising order, joined with ','.</summary>
        public static string ReaderStatusToString(int state)
        {
            return string.Join(",", stateNames.Where((name, bit) => (state & 1 << bit) != 0));
        }
    }

    public class CardBuffer
    {
        readonly byte[] bytes;

        public CardBuffer(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public string AsString()
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }

    public class SCardReader
    {
        static readonly byte[] DesfireAtr = { 0x3B, 0x81, 0x80, 0x01, 0x80, 0x80 };
        internal int connections;
        Thread monitor;
        volatile bool monitoring;

        public static string[] Readers
        {
            // This stub always returns one fixed reader name, whereas the real library lists the
            // readers that PC/SC reports on the machine.
            get { return new[] { "PC/SC DESFire Reader 0" }; }
        }

        public SCardReader(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal static string CardPath
        {
            get { return Environment.GetEnvironmentVariable("DESFIRE_CARD") ?? "card.json"; }
        }

        int State
        {
            get
            {
                if (!File.Exists(CardPath))
                    return SCARD.STATE_EMPTY;
                return connections > 0 ? SCARD.STATE_PRESENT | SCARD.STATE_INUSE : SCARD.STATE_PRESENT;
            }
        }

        /// <summary>Reports the state at start, then each change of it, on a thread of its own.</summary>
        public void StartMonitor(ReaderStatusChangeCallback callback)
        {
            monitoring = true;
            monitor = new Thread(() =>
            {
                int reported = -1;
                while (monitoring)
                {
                    int state = State;
                    if (state != reported)
                    {
                        reported = state;
                        callback(this, state, state == SCARD.STATE_EMPTY ? null : new CardBuffer(DesfireAtr));
                    }
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            monitor.Start();
        }

        public void StopMonitor()
        {
            monitoring = false;
        }
    }

    public class DF_VERSION_INFO
    {
        internal byte[] uid = new byte[7];

        public string Uid()
        {
            return BitConverter.ToString(uid).Replace("-", "");
        }
    }

    /// <summary>A MIFARE DESFire card in the reader, worked on by the card's rules. Each command
    /// returns 0 or a DESFire status code.</summary>
    public class DesfireCard
    {
        const int OPERATION_OK = 0x00;
        const int NO_SUCH_KEY = 0x40;
        const int PERMISSION_DENIED = 0x9D;
        const int APPLICATION_NOT_FOUND = 0xA0;
        const int AUTHENTICATION_ERROR = 0xAE;
        const int BOUNDARY_ERROR = 0xBE;
        const int DUPLICATE_ERROR = 0xDE;
        const int FILE_NOT_FOUND = 0xF0;
        const int CARD_REMOVED = unchecked((int)0x80100069);

        static readonly Dictionary<int, string> messages = new Dictionary<int, string>
        {
            { OPERATION_OK, "Operation OK" },
            { NO_SUCH_KEY, "No such key" },
            { PERMISSION_DENIED, "Permission denied" },
            { APPLICATION_NOT_FOUND, "Application not found" },
            { AUTHENTICATION_ERROR, "Authentication error" },
            { BOUNDARY_ERROR, "Boundary error" },
            { DUPLICATE_ERROR, "Duplicate error" },
            { FILE_NOT_FOUND, "File not found" },
            { CARD_REMOVED, "The card has been removed" },
        };

        class DataFile
        {
            public byte CommMode;
            public ushort AccessRights;
            public byte[] Data;
        }

        class Application
        {
            public byte KeySettings = 0x0F;
            public List<byte[]> Keys = new List<byte[]>();
            public Dictionary<byte, DataFile> Files = new Dictionary<byte, DataFile>();
        }

        class Memory
        {
            public string Uid;
            public Dictionary<uint, Application> Applications;
        }

        readonly SCardReader reader;
        uint selected;
        int? authenticated;

        public DesfireCard(SCardReader reader)
        {
            this.reader = reader;
        }

        public bool Connected { get; private set; }

        public bool Connect()
        {
            if (!Connected && File.Exists(SCardReader.CardPath))
            {
                Connected = true;
                selected = 0;
                authenticated = null;
                reader.connections++;
            }
            return Connected;
        }

        public void Disconnect()
        {
            if (Connected)
                reader.connections--;
            Connected = false;
        }

        public static string GetErrorMessage(int? code)
        {
            string message;
            return code != null && messages.TryGetValue(code.Value, out message) ? message : "Unknown status " + code;
        }

        /// <summary>Loads the card's memory, runs one command on it and saves it back if the
        /// command succeeded and changed it. The PICC is application 0, with the master key.</summary>
        int Run(Func<Memory, Application, int> command, bool changes = false)
        {
            string path = SCardReader.CardPath;
            if (!Connected || !File.Exists(path))
                return CARD_REMOVED;

            var memory = JsonConvert.DeserializeObject<Memory>(File.ReadAllText(path));
            if (memory.Applications == null)
                memory.Applications = new Dictionary<uint, Application> { { 0, new Application { Keys = { new byte[16] } } } };

            Application application;
            memory.Applications.TryGetValue(selected, out application);
            int status = command(memory, application);
            if (status == OPERATION_OK && changes)
                File.WriteAllText(path, JsonConvert.SerializeObject(memory, Formatting.Indented));
            return status;
        }

        public int SelectApplication(uint aid)
        {
            authenticated = null;
            return Run((memory, current) =>
            {
                if (!memory.Applications.ContainsKey(aid))
                    return APPLICATION_NOT_FOUND;
                selected = aid;
                return OPERATION_OK;
            });
        }

        public int GetVersion(DF_VERSION_INFO info)
        {
            return Run((memory, current) =>
            {
                info.uid = Enumerable.Range(0, 7).Select(i => Convert.ToByte(memory.Uid.Substring(2 * i, 2), 16)).ToArray();
                return OPERATION_OK;
            });
        }

        /// <summary>
        /// In this stub the given key is compared byte for byte with the stored one. A real DESFire
        /// card instead runs a mutual challenge-response with a session key, so the key itself is
        /// never sent.
        /// </summary>
        public int Authenticate(byte keyNo, byte[] key)
        {
            authenticated = null;
            return Run((memory, application) =>
            {
                if (keyNo >= application.Keys.Count)
                    return NO_SUCH_KEY;
                if (!application.Keys[keyNo].SequenceEqual(key))
                    return AUTHENTICATION_ERROR;
                authenticated = keyNo;
                return OPERATION_OK;
            });
        }

        /// <summary>Erases every application; needs the master key's authentication.</summary>
        public int FormatPICC()
        {
            return Run((memory, picc) =>
            {
                if (selected != 0 || authenticated == null)
                    return PERMISSION_DENIED;
                memory.Applications = memory.Applications.Where(a => a.Key == 0).ToDictionary(a => a.Key, a => a.Value);
                return OPERATION_OK;
            }, true);
        }

        public int GetKeySettings(ref byte keySettings, ref byte keyCount)
        {
            byte settings = 0, count = 0;
            int status = Run((memory, application) =>
            {
                settings = application.KeySettings;
                count = (byte)application.Keys.Count;
                return OPERATION_OK;
            });
            keySettings = settings;
            keyCount = count;
            return status;
        }

        public int ChangeKeySettings(byte keySettings)
        {
            return Run((memory, application) =>
            {
                // Any authenticated key is accepted here. A real card needs the selected
                // application's master key for this command.
                if (authenticated == null)
                    return PERMISSION_DENIED;
                application.KeySettings = keySettings;
                return OPERATION_OK;
            }, true);
        }

        /// <summary>Changing the key that was authenticated ends the authentication.</summary>
        public int ChangeKey(byte keyNo, byte[] newKey, byte[] oldKey)
        {
            return Run((memory, application) =>
            {
                // Any authenticated key is accepted and oldKey is ignored in this stub. On a real
                // card the key settings decide which key may change which. When the key being
                // changed is not the authenticated one, its old value also goes into the
                // cryptogram.
                if (authenticated == null)
                    return PERMISSION_DENIED;
                if (keyNo >= application.Keys.Count)
                    return NO_SUCH_KEY;
                application.Keys[keyNo] = newKey;
                if (authenticated == keyNo)
                    authenticated = null;
                return OPERATION_OK;
            }, true);
        }

        public int CreateApplication(uint aid, byte keySettings, byte keyCount)
        {
            return Run((memory, picc) =>
            {
                if (selected != 0)
                    return PERMISSION_DENIED;
                if (memory.Applications.ContainsKey(aid))
                    return DUPLICATE_ERROR;
                var application = new Application { KeySettings = keySettings };
                for (int i = 0; i < keyCount; i++)
                    application.Keys.Add(new byte[16]);
                memory.Applications.Add(aid, application);
                return OPERATION_OK;
            }, true);
        }

        public int CreateStdDataFile(byte fileNo, byte commMode, ushort accessRights, uint size)
        {
            return Run((memory, application) =>
            {
                if (selected == 0)
                    return PERMISSION_DENIED;
                if (application.Files.ContainsKey(fileNo))
                    return DUPLICATE_ERROR;
                application.Files.Add(fileNo, new DataFile { CommMode = commMode, AccessRights = accessRights, Data = new byte[size] });
                return OPERATION_OK;
            }, true);
        }

        public int GetFileSettings(byte fileNo, ref byte fileType, ref byte commMode, ref ushort accessRights, byte[] additionalSettings)
        {
            DataFile file = null;
            int status = Run((memory, application) =>
                application.Files.TryGetValue(fileNo, out file) ? OPERATION_OK : FILE_NOT_FOUND);
            if (file != null)
            {
                fileType = 0; // standard data file
                commMode = file.CommMode;
                accessRights = file.AccessRights;
            }
            return status;
        }

        /// <summary>Writes the first length bytes of data at offset.</summary>
        public int WriteData(byte fileNo, byte commMode, uint offset, uint length, byte[] data)
        {
            return Run((memory, application) =>
            {
                DataFile file;
                int status = Access(application, fileNo, offset + length, out file);
                if (status == OPERATION_OK)
                    for (uint i = 0; i < length; i++)
                        file.Data[offset + i] = data[i];
                return status;
            }, true);
        }

        public int ReadData(byte fileNo, uint count, byte[] buffer, ref uint done)
        {
            uint read = 0;
            int status = Run((memory, application) =>
            {
                DataFile file;
                int access = Access(application, fileNo, count, out file);
                if (access == OPERATION_OK)
                {
                    Array.Copy(file.Data, buffer, count);
                    read = count;
                }
                return access;
            });
            done = read;
            return status;
        }

        int Access(Application application, byte fileNo, uint end, out DataFile file)
        {
            file = null;
            // This stub ignores the file's AccessRights and CommMode, so any authenticated key may
            // read and write. A real card checks the key numbers named in the access rights and
            // allows free access, with no authentication, where they permit it.
            if (selected == 0 || authenticated == null)
                return AUTHENTICATION_ERROR;
            if (!application.Files.TryGetValue(fileNo, out file))
                return FILE_NOT_FOUND;
            return end > file.Data.Length ? BOUNDARY_ERROR : OPERATION_OK;
        }

        // Standard data files are written at once, so there is nothing to commit or undo.
        public int CommitTransaction()
        {
            return Run((memory, application) => OPERATION_OK);
        }

        public int AbortTransaction()
        {
            return Run((memory, application) => OPERATION_OK);
        }
    }
}
