// Stand-in for Chrome, whose kiosk app starts these programs as native-messaging hosts.
// Usage: mono ChromeHost.exe PROGRAM [ARGS...]
// Starts PROGRAM, sends each line read from standard input to it as one native message
// (4-byte little-endian length, then the UTF-8 JSON) and prints each message it sends back
// as one line. When its input ends it closes the program's input and, as Chrome does when
// the port closes, ends the program; it ends when the program does.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

static class ChromeHost
{
    static int Main(string[] args)
    {
        // Mono starts a program by its full path only.
        string program = File.Exists(args[0]) ? Path.GetFullPath(args[0]) : args[0];
        var start = new ProcessStartInfo(program, string.Join(" ", args.Skip(1).Select(a => a.Contains(" ") ? "\"" + a + "\"" : a)))
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        var host = Process.Start(start);
        var replies = new Thread(() => PrintReplies(host.StandardOutput.BaseStream));
        replies.Start();

        Stream input = host.StandardInput.BaseStream;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
                continue;
            byte[] body = Encoding.UTF8.GetBytes(line);
            try
            {
                input.Write(BitConverter.GetBytes(body.Length), 0, 4);
                input.Write(body, 0, body.Length);
                input.Flush();
            }
            catch (IOException)
            {
                break;
            }
        }
        try { input.Close(); } catch (IOException) { }

        if (!host.WaitForExit(2000))
            host.Kill();
        replies.Join(2000);
        return 0;
    }

    static void PrintReplies(Stream output)
    {
        var length = new byte[4];
        while (ReadFully(output, length))
        {
            var body = new byte[BitConverter.ToInt32(length, 0)];
            if (!ReadFully(output, body))
                break;
            Console.WriteLine(Encoding.UTF8.GetString(body));
            Console.Out.Flush();
        }
        // the program has ended
        Environment.Exit(0);
    }

    static bool ReadFully(Stream stream, byte[] buffer)
    {
        int done = 0, n;
        while (done < buffer.Length && (n = stream.Read(buffer, done, buffer.Length - done)) > 0)
            done += n;
        return done == buffer.Length;
    }
}
