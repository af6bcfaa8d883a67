using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
            for (int i = 0; i < 100; i++)
            {
                try { new WebClient().DownloadString(Url + "/submit"); break; }
                catch (WebException) { Thread.Sleep(100); }
            }
            Install();
        }

        // Points the programs at this service with the default size limit, as the installer would
        public void Install()
        {
            SetLocal("CSRS-PPPurl", Url);
            SetLocal("MaxSize", 300);
        }

        public void Dispose()
        {
            process.Kill();
        }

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
            Thread reader = new Thread(() => text = p.StandardOutput.ReadToEnd());
            reader.Start();
            DateTime end = DateTime.Now.AddSeconds(90);
            while (!p.WaitForExit(500))
            {
                if (closeWindow != null) Xdotool("search --name \"" + closeWindow + "\" key Return");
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
            string path = Path.Combine(Path.GetTempPath(), "zendenia-tests", name);
            File.WriteAllText(path, text);
            return path;
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<Service>
    {
    }
}
