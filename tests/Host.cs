using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Tests
{
    /// <summary>One program started through the Chrome stand-in, in a fresh working folder.</summary>
    sealed class Host : IDisposable
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly Process process;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        /// <param name="program">the program and its arguments, files of the test's output folder</param>
        public Host(string program, params (string, string)[] environment)
        {
            Directory.CreateDirectory(Folder);
            var start = new ProcessStartInfo("mono", string.Join(" ", ("ChromeHost.exe " + program).Split(' ').Select(file => Path.Combine(Bin, file))))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Folder
            };
            foreach (var (name, value) in environment)
                start.EnvironmentVariables[name] = value;
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        public void Send(string json)
        {
            process.StandardInput.WriteLine(json);
            process.StandardInput.Flush();
        }

        /// <summary>The next line the program sent, or null when none comes in time.</summary>
        public string Next(int seconds = 20)
        {
            return lines.TryTake(out var line, seconds * 1000) ? line : null;
        }

        /// <summary>A reply as the programs write it.</summary>
        public static string Reply(string method, string value) => "{\"method\":\"" + method + "\",\"value\":\"" + value + "\"}";

        /// <summary>The plain text of a reply's AES value: the IV, then the CBC cipher text.</summary>
        public static string Decrypt(string reply)
        {
            byte[] value = Convert.FromBase64String(JObject.Parse(reply)["value"].Value<string>());
            using (var aes = Aes.Create())
            {
                aes.Key = Encoding.Default.GetBytes("KEY_PLACEHOLDER_");
                aes.IV = value.Take(16).ToArray();
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(value, 16, value.Length - 16));
            }
        }

        public bool Ends(int seconds) => process.WaitForExit(seconds * 1000);

        public void Dispose()
        {
            try { process.StandardInput.Close(); } catch (IOException) { }
            if (!process.WaitForExit(10000))
                process.Kill();
            Directory.Delete(Folder, true);
        }
    }
}
