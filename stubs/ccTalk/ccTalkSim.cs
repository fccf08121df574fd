// Stand-in for the kiosk's ccTalk coin acceptor (address 2) and bill acceptor (address 40),
// which share one serial line. It plays both devices on standard input and output, which
// start.sh joins to a pseudo-terminal: every byte received is echoed as on the single-wire
// bus, and each frame with a good 8-bit checksum addressed to 2 or 40 is answered, at the
// pace of a 9600-baud line.
// Usage: mono ccTalkSim.exe INSERTIONS
// Each line appended to INSERTIONS ("coin EU200A", "bill EU0010A") is one insertion.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

class Acceptor
{
    public readonly byte Address;
    readonly string productCode;
    readonly string[] channelIds;
    readonly byte result;
    bool accepting;
    ushort channelsEnabled;
    byte counter;
    List<byte> events;

    public Acceptor(byte address, string productCode, byte result, params string[] channelIds)
    {
        Address = address;
        this.productCode = productCode;
        this.result = result;
        this.channelIds = channelIds;
        Reset();
    }

    // After a reset the device holds no events; it starts inhibited, with no channel enabled.
    void Reset()
    {
        counter = 0;
        events = new List<byte>(new byte[10]);
    }

    /// <summary>The reply's data for one command, or null for a header it does not know.</summary>
    public byte[] Answer(byte header, byte[] data)
    {
        switch (header)
        {
            case 254: // simple poll
            case 153: // modify bill operating mode
                return new byte[0];
            case 1: // reset device
                Reset();
                return new byte[0];
            case 244: // request product code
                return Encoding.ASCII.GetBytes(productCode);
            case 184: // request coin id
            case 157: // request bill id
                return data.Length == 1 && data[0] >= 1 && data[0] <= channelIds.Length
                    ? Encoding.ASCII.GetBytes(channelIds[data[0] - 1]) : new byte[0];
            case 231: // modify inhibit status
                channelsEnabled = (ushort)(data[0] | data[1] << 8);
                return new byte[0];
            case 228: // modify master inhibit status
                accepting = (data[0] & 1) != 0;
                return new byte[0];
            case 229: // read buffered credit or error codes
            case 159: // read buffered bill events
                return new[] { counter }.Concat(events).ToArray();
        }
        return null;
    }

    /// <summary>Counts an inserted coin or bill as an event, or returns it when it is not accepted.</summary>
    public bool Insert(string id)
    {
        int channel = Array.IndexOf(channelIds, id) + 1;
        if (channel == 0 || !accepting || (channelsEnabled & 1 << channel - 1) == 0)
            return false;

        counter = (byte)(counter == 255 ? 1 : counter + 1);
        events.InsertRange(0, new[] { (byte)channel, result });
        events.RemoveRange(10, 2);
        return true;
    }
}

static class ccTalkSim
{
    // the coin's result is its sorter path; a bill's 0 means stacked
    static readonly Acceptor coin = new Acceptor(2, "COIN", 1, "EU005A", "EU010A", "EU020A", "EU050A", "EU100A", "EU200A");
    static readonly Acceptor bill = new Acceptor(40, "NV0200", 0, "EU0005A", "EU0010A", "EU0020A", "EU0050A", "EU0100A", "EU0200A", "EU0500A");
    static readonly Stream line = Console.OpenStandardOutput();

    static void Main(string[] args)
    {
        new Thread(() => Follow(args[0])) { IsBackground = true }.Start();

        Stream input = Console.OpenStandardInput();
        var received = new List<byte>();
        var buffer = new byte[256];
        DateTime last = DateTime.Now;
        int n;
        while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
        {
            // a pause between bytes ends a partial frame, as on the bus
            if ((DateTime.Now - last).TotalMilliseconds > 50)
                received.Clear();
            last = DateTime.Now;
            received.AddRange(buffer.Take(n));

            while (received.Count >= 2 && received.Count >= received[1] + 5)
            {
                byte[] frame = received.Take(received[1] + 5).ToArray();
                received.RemoveRange(0, frame.Length);
                Transmit(frame);
                byte[] reply = Answer(frame);
                if (reply != null)
                    Transmit(reply);
            }
        }
    }

    static byte[] Answer(byte[] frame)
    {
        Acceptor device = frame[0] == coin.Address ? coin : frame[0] == bill.Address ? bill : null;
        if (device == null || frame.Sum(b => b) % 256 != 0)
            return null;

        byte[] data;
        lock (device)
            data = device.Answer(frame[3], frame.Skip(4).Take(frame[1]).ToArray());
        if (data == null)
            return null;

        var reply = new List<byte> { 1, (byte)data.Length, device.Address, 0 };
        reply.AddRange(data);
        reply.Add((byte)(256 - reply.Sum(b => b) % 256));
        return reply.ToArray();
    }

    // ten bits a byte at 9600 baud
    static void Transmit(byte[] bytes)
    {
        Thread.Sleep(bytes.Length * 10 * 1000 / 9600 + 1);
        line.Write(bytes, 0, bytes.Length);
        line.Flush();
    }

    static void Follow(string path)
    {
        long done = File.Exists(path) ? new FileInfo(path).Length : 0;
        while (true)
        {
            Thread.Sleep(100);
            if (!File.Exists(path))
                continue;
            string text;
            using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                if (file.Length < done)
                    done = 0;
                file.Position = done;
                text = new StreamReader(file).ReadToEnd();
            }
            int end = text.LastIndexOf('\n') + 1;
            done += Encoding.UTF8.GetByteCount(text.Substring(0, end));
            foreach (string insertion in text.Substring(0, end).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] words = insertion.Trim().Split(' ');
                Acceptor device = words[0] == "coin" ? coin : bill;
                bool counted;
                lock (device)
                    counted = words.Length == 2 && device.Insert(words[1]);
                Console.Error.WriteLine(insertion.Trim() + (counted ? ": counted" : ": returned"));
            }
        }
    }
}
