using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENDENIA.Tests
{
    // The service stand-in on a free loopback port, with ALICE registered and BOB blocked
    public class Service : IDisposable
    {
        public const string AppKey = @"Software\PelleRia TALNENIX\ZENDENIA direct\"; // as WelleVik's Reg names it: Mono keeps one cache a spelling
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string Url;
        readonly Process process;

        public Service() : this("--blocked BOB")
        {
        }

        internal Service(string options)
        {
            Url = "http://127.0.0.1:" + FreePort();
            process = Start("ZendeniaService.exe", Url.Substring(Url.LastIndexOf(':') + 1) + " ALICE " + options);
            // Polls for up to about 10 s, 100 tries 100 ms apart, and goes on even if the service
            // never answers.
            for (int i = 0; i < 100; i++)
            {
                try { new WebClient().DownloadString(Url + "/submit"); break; }
                catch (WebException) { Thread.Sleep(100); }
            }
            Install();
        }

        // Points the programs straight at this service with the default size limit
        public void Install()
        {
            SetLocal("CSRS-PPPurl", Url);
            SetLocal("MaxSize", 300);
            SetUser("UseProxy", 0);
        }

        public void Dispose()
        {
            process.Kill();
        }

        /// <summary>
        /// The port is released before returning. Callers either bind it later or use it as an
        /// address that nobody listens on.
        /// </summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static Process Start(string exe, string args)
        {
            // The exe path is quoted so that a Bin folder with spaces still reaches mono as one
            // argument.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\" " + args)
            {
                UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Bin
            };
            return Process.Start(psi);
        }

        // Runs a program to its end, pressing Return on the window titled closeWindow when it opens
        public static int Run(string exe, string args, out string output, string closeWindow = null)
        {
            Process p = Start(exe, args);
            string text = null;
            // Standard output is drained on its own thread so the child cannot block on a full
            // pipe while this thread polls for its exit.
            Thread reader = new Thread(() => text = p.StandardOutput.ReadToEnd());
            reader.Start();
            DateTime end = DateTime.Now.AddSeconds(90);
            while (!p.WaitForExit(500))
            {
                // Return is sent on every 500 ms poll until the program ends, so a box that opens
                // late is still closed.
                if (closeWindow != null) Xdotool("search --name \"" + closeWindow + "\" key Return");
                // After 90 s the program is killed, and the exit code returned is that of the
                // killed process.
                if (DateTime.Now > end) { p.Kill(); break; }
            }
            reader.Join();
            output = text;
            return (sbyte)p.ExitCode; // the exit status is a byte: -2 comes back as 254
        }

        static void Xdotool(string args)
        {
            using (Process x = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardError = true }))
            {
                x.WaitForExit();
            }
        }

        static void Set(RegistryKey root, string path, string name, object value)
        {
            using (RegistryKey k = root.CreateSubKey(path))
            {
                k.SetValue(name, value);
                // Flush writes the value out now, so a program started right after this reads it.
                k.Flush();
            }
        }

        public static void SetLocal(string name, object value)
        {
            Set(Registry.LocalMachine, AppKey, name, value);
        }

        public static void SetUser(string name, object value)
        {
            Set(Registry.CurrentUser, AppKey, name, value);
        }

        // A configuration as ZENDENIA direct saves it
        public static string SaveConfig(string name, string user, bool wantFile)
        {
            string folder = Path.Combine(Path.GetTempPath(), "zendenia-tests", "results-" + name);
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            Set(Registry.CurrentUser, AppKey + name, "user_name", user);
            Set(Registry.CurrentUser, AppKey + name, "WantFile", wantFile ? "True" : "False");
            Set(Registry.CurrentUser, AppKey + name, "WantMail", wantFile ? "False" : "True");
            Set(Registry.CurrentUser, AppKey + name, "return_email", "alice@example.org");
            Set(Registry.CurrentUser, AppKey + name, "DownloadFolder", folder);
            return folder;
        }

        public static string Rinex(string name, string text = "     2.11           OBSERVATION DATA    G (GPS)             RINEX VERSION / TYPE\n")
        {
            // This expects the zendenia-tests folder to exist already. SaveConfig creates it as
            // the parent of its results folder.
            string path = Path.Combine(Path.GetTempPath(), "zendenia-tests", name);
            File.WriteAllText(path, text);
            return path;
        }
    }

    // A forward proxy on a free loopback port: 407 until a request carries user and password, then the request goes on to the service.
    // The programs name the service zendenia.test, so that .NET does not leave the proxy out for a loopback address.
    public class ForwardProxy : IDisposable
    {
        public readonly int Port;
        public readonly List<string> Passed = new List<string>(); // method and path of each request let through
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly string credentials;

        public ForwardProxy(Service service, string user, string password)
        {
            credentials = "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password));
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(() =>
            {
                try { while (true) { TcpClient c = listener.AcceptTcpClient(); new Thread(() => { try { Serve(c); } catch (Exception) { } }) { IsBackground = true }.Start(); } }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
            Service.SetLocal("CSRS-PPPurl", service.Url.Replace("127.0.0.1", "zendenia.test"));
        }

        public void Dispose()
        {
            listener.Stop();
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream down = client.GetStream())
            {
                string[] lines;
                while (true) // a refused request leaves the connection open for the next one, as proxies do
                {
                    StringBuilder head = new StringBuilder();
                    // The header is read one byte at a time up to the blank line. A closed client
                    // makes ReadByte give -1 and ends the connection.
                    for (int b; !head.ToString().EndsWith("\r\n\r\n"); head.Append((char)b))
                        if ((b = down.ReadByte()) < 0) return;
                    lines = head.ToString().TrimEnd().Split(new[] { "\r\n" }, StringSplitOptions.None);
                    if (lines.Contains(credentials)) break;
                    string length = lines.FirstOrDefault(l => l.StartsWith("Content-Length:"));
                    // A client that sent Expect: waits before sending its body, so the body is
                    // skipped only without it. Substring(15) drops "Content-Length:", and
                    // int.Parse accepts the space that is left.
                    if (length != null && !lines.Any(l => l.StartsWith("Expect:")))
                        for (int n = int.Parse(length.Substring(15)); n > 0; n--) down.ReadByte();
                    byte[] refused = Encoding.ASCII.GetBytes("HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"proxy\"\r\nContent-Length: 0\r\n\r\n");
                    down.Write(refused, 0, refused.Length);
                }
                string[] request = lines[0].Split(' ');
                Uri target = new Uri(request[1]);
                lock (Passed) Passed.Add(request[0] + " " + target.PathAndQuery);
                using (TcpClient server = new TcpClient("127.0.0.1", target.Port))
                using (NetworkStream up = server.GetStream())
                {
                    // The request is rewritten to path form with a loopback Host. Connection:
                    // close makes the server end the stream, so up.CopyTo(down) returns.
                    byte[] sent = Encoding.ASCII.GetBytes(request[0] + " " + target.PathAndQuery + " HTTP/1.1\r\n"
                        + string.Concat(lines.Skip(1).Where(l => !l.StartsWith("Proxy-") && !l.StartsWith("Connection:") && !l.StartsWith("Host:")).Select(l => l + "\r\n"))
                        + "Host: 127.0.0.1:" + target.Port + "\r\nConnection: close\r\n\r\n");
                    up.Write(sent, 0, sent.Length);
                    new Thread(() => { try { down.CopyTo(up); } catch (Exception) { } }) { IsBackground = true }.Start();
                    up.CopyTo(down);
                }
            }
        }
    }

    /// <summary>
    /// All three test classes share one Service. The assembly-wide serial run keeps them from
    /// racing on the same registry keys.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<Service>
    {
    }
}
