/*
 * Runs the uploader. Main loads shared settings from the registry, parses the command line and may
 * show the Options dialog. It then checks the file count, probes the web service and sends the
 * files, returning 0 or a negative error code. Most state lives in static fields shared with
 * PPPmode, MultiPartWebRequest and the dialogs: the server URL, proxy settings, language and
 * errCode. SendFiles zips the inputs when needed and shows a tray icon whose text carries progress
 * from UpdateIcon. Settings go back to the registry only after the Options dialog is accepted, and
 * the proxy password is stored through the Windows data protection API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using System.Threading;
using System.Net;
using System.Globalization;
using System.Reflection;
using Microsoft.Win32;
using System.IO.Compression;
using System.Security.Cryptography;

namespace WelleVik
{
    static class Program
    {
    	/// <summary>
    	/// Holds the last failure code recorded by UserError; Main returns it when SendFiles fails.
    	/// </summary>
    	public static int errCode = 0;
        public static string SubKey = "";
        public static String User = "";
        public static String Email = "";
        public static String zendeniaURL = "";
        public static bool ValidatedUser = false;
        public static PPPmode Mode = null;
        /// <summary>
        /// Upload size limit in megabytes, which the registry can override.
        /// </summary>
        public static int MaxSize = 300;
        static TaskBar taskBar = null;
        public static bool quiet = false;
        public static bool overWrite = false;
        public static String outputPath = null;

        static String KeyLang = "LanguageID";
        static String KeyUser = "User";
        static String KeyValidated = "Validated";
        static String KeyEmail = "Email";
        static String KeyURL = "CSRS-PPPurl";
        static String KeySize = "MaxSize";

        public static bool UseProxy = false;
        public static String ProxyAddr = "";
        public static String ProxyPort = "";
        public static String ProxyUser = "";
        public static String ProxyPw = null;

        public static ResourceManager Messages = new ResourceManager("WelleVik.WelleVikres", System.Reflection.Assembly.GetExecutingAssembly());
        public static String French = "fr-CA";
        public static Bitmap PelleRia = WelleVik.Properties.Resources.pelleria_e;
        public static String Language = "en";

        public static string[] Names;
        [STAThread]
        static int Main()
        {
            List<string> filesArgs = new List<string>();
            LoadOptions();

            Mode = new PPPmode(SubKey, User, Email);

            // args[0] is the program path and args[1] the profile name. Later entries are flags or
            // files, and -o takes the following entry as the output path.
            String[] args = System.Environment.GetCommandLineArgs();
            String modeName = (args.Length > 1) ? args[1] : null;

            for (int a = 2; a < args.Length; a++)
            {
                String arg = args[a];
                if ("-quiet".Equals(arg)) quiet = true;
                else if ("-overwrite".Equals(arg)) overWrite = true;
                else if ("-o".Equals(arg)) outputPath = (a + 1 < args.Length) ? args[++a] : null;
                else filesArgs.Add(arg);
            }

            // Loaded after argument parsing, so the profile's User and Email replace those given
            // to the constructor.
            Mode.Load(modeName);
            bool openDialog = (Mode.WantMail && String.IsNullOrEmpty(Email));

            // The dialog opens when no files were given, the user is not validated, or mail is
            // wanted but no address is stored. Cancel exits with 0.
            if ((filesArgs.Count == 0 || !ValidatedUser) | openDialog)
            {
                Options dlg = new Options(zendeniaURL);
                if (dlg.ShowDialog() == DialogResult.Cancel)
                {
                    return 0;
                }
                Mode.Save();
                SaveOptions();
            }

            // Exit codes: -1 means no files, -7 too many files and -2 an unreachable web service.
            // Otherwise Main returns the code set while sending.
            if (filesArgs.Count == 0)
            {
                return -1;
            }

            if (Mode.WantFile && !TestNbrFiles(filesArgs.ToArray()))
            {
                return -7;
            }
            if (!TestWebService())
            {
                return -2;
            }
            if (!SendFiles(filesArgs.ToArray()))
            {
                return errCode;
            }
            return 0;
        }

        /// <summary>
        /// Counts each file inside a zip and each loose file; zip entries with an empty Name are
        /// folders and are skipped. A zip of three files plus one more file gives 4 and passes,
        /// while 5 is refused.
        /// </summary>
        static bool TestNbrFiles(String[] files)
        {
        	int nbr = 0;
            foreach (string file in files)
            {
                FileInfo fi = new FileInfo(file);
                if (fi.Extension.ToUpper() == ".ZIP")
                {
                    using (var archive = ZipFile.Open(file, ZipArchiveMode.Read))
                    {
                        foreach(ZipArchiveEntry entry in archive.Entries)
                        {
                            if(!String.IsNullOrEmpty(entry.Name)) nbr++;
                        }
                    }
                }
                else nbr++;
            }
            if (nbr < 5) return true;

            MessageBox.Show(ResourceText("TooManyFilesMsg"), ResourceText("TooManyFilesTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        static bool SendFiles(String[] files)
        {
        	ShowIcon();
            FileInfo source = new FileInfo(files[0]);
            String name = source.Name;

            String tempZipPath = null;
            // A single .zip is sent as it is. Anything else is packed into a temporary zip named
            // after the first file, so obs.24o becomes obs.zip, and each entry keeps only its file
            // name.
            if (files.Length > 1 || source.Extension.ToUpper() != ".ZIP")
            {
                tempZipPath = Path.GetTempFileName();

                try
                {
                    using (var archive = ZipFile.Open(tempZipPath, ZipArchiveMode.Update))
                    {
                        foreach (string file in files)
                        {
                            archive.CreateEntryFromFile(file, Path.GetFileName(file));
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    File.Delete(tempZipPath);
                    HideIcon();
                    return UserError(-1);
                }
                source = new FileInfo(tempZipPath);
                name = Path.GetFileNameWithoutExtension(name) + ".zip";
            }

            // With MaxSize 300 the limit is 314,572,800 bytes. Message 40 is for an oversize zip
            // given by the user, 41 for the packed one.
            if (source.Length > MaxSize * 1024 * 1024)
            {
            	MessageBox.Show(String.Format(ResourceText((tempZipPath == null) ? 40 : 41), MaxSize), 
                		source.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (tempZipPath != null) source.Delete();
                HideIcon();
                return UserError(-5);
            }

            bool sent = Mode.Send(source.FullName, name, zendeniaURL);

            // The temporary zip is deleted whether or not sending succeeded, and the icon is
            // hidden only after the acknowledgement.
            if (tempZipPath != null) source.Delete();
            if (sent) ShowAcknowledgement(Path.GetFileNameWithoutExtension(name), Mode.WantFile);
            HideIcon();
            return sent;
        }

        /// <summary>
        /// Returns false, so a caller can record the code and fail in one statement.
        /// </summary>
        public static Boolean UserError(int code)
        {
            errCode = code;
        	return false;
	    }

        /// <summary>
        /// Any response other than the literal text "error" counts as reachable; WSrequest returns
        /// that text on every WebException.
        /// </summary>
        public static Boolean TestWebService()
        {
            // test path
            string response = WSrequest("/submit");
            if (!"error".Equals(response)) return true;

        	MessageBox.Show(Program.ResourceText("WSfailed"), Program.ResourceText("WSfailedTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
        static void ShowIcon()
        {
            if (taskBar == null)
            {
                taskBar = new TaskBar();
        	    taskBar.notifyIcon1.Text = Application.ProductName;
            }
        }

        /// <summary>
        /// Does nothing while the icon is hidden, so status updates outside SendFiles are dropped.
        /// </summary>
        public static void UpdateIcon(String status)
        {
            if (taskBar != null)
            {
                taskBar.notifyIcon1.Text = Application.ProductName + " - " + status ;
            }
        }

        static void HideIcon()
        {
            if (taskBar != null)
            {
                taskBar.notifyIcon1.Dispose();
                taskBar.Dispose();
                taskBar = null;
            }
        }

        /// <summary>
        /// Needs the icon that ShowIcon created. The five-second sleep keeps the balloon visible
        /// before HideIcon disposes of it.
        /// </summary>
        static void ShowAcknowledgement(String file, bool downloaded = false)
        {
            taskBar.notifyIcon1.Text = Application.ProductName;
            if (downloaded)
            {
                taskBar.notifyIcon1.BalloonTipTitle = String.Format("{0} {1}", Application.ProductName, ResourceText("Processed"));
                taskBar.notifyIcon1.BalloonTipText = String.Format(ResourceText("Done"), file);
            }
            else
            {
                taskBar.notifyIcon1.BalloonTipTitle = String.Format("{0} {1} ({2})", Application.ProductName, ResourceText(44), file);
                taskBar.notifyIcon1.BalloonTipText = String.Format("{0}: {1}", ResourceText(45), Email);
            }
            taskBar.notifyIcon1.ShowBalloonTip(5000);

            Thread.Sleep(5000);
        }

        static void LoadOptions()
        {
            zendeniaURL = (String)Reg.GetLocal(KeyURL, "");
            MaxSize = (int)Reg.GetLocal(KeySize, MaxSize);
            SetLanguage((int)Reg.Get(KeyLang, 0x0409));//US English
            User = (String)Reg.Get(KeyUser, "");
            ValidatedUser = "true".Equals(Reg.Get(KeyValidated, "false"));
            Email = (String)Reg.Get(KeyEmail, "");
            UseProxy = (int)Reg.Get("UseProxy", 0) == 1;
            ProxyAddr = (String)Reg.Get("ProxyAddr", "");
            ProxyPort = (String)Reg.Get("ProxyPort", "");
            ProxyUser = (String)Reg.Get("ProxyUser", "");
            // A stored password that cannot be decrypted, for example under another Windows user,
            // loads as null.
            ProxyPw = Unprotect((byte[])Reg.Get("ProxyPw", null));

            Names = Reg.GetAppSubKeys();
        }

        static void SaveOptions()
        {
            // Stores the UI culture's LCID. The invariant culture saves 127, which SetLanguage
            // maps back to English.
            Reg.Set(KeyLang, Thread.CurrentThread.CurrentUICulture.LCID);
            Reg.Set(KeyUser, User);
            Reg.Set(KeyValidated, ValidatedUser ? "true" : "false");
            Reg.Set(KeyEmail, Email);
            Reg.Set("UseProxy", UseProxy ? 1 : 0);
            Reg.Set("ProxyAddr", ProxyAddr);
            Reg.Set("ProxyPort", ProxyPort);
            Reg.Set("ProxyUser", ProxyUser);
            // An empty password leaves any previously stored one unchanged.
            if (!String.IsNullOrEmpty(ProxyPw)) Reg.Set("ProxyPw", Protect(ProxyPw));
        }

        public static string WSrequest(String path)
        {
            try
            {
            	// These settings apply to the whole process, so running this before Post also
            	// makes the upload use TLS 1.2.
            	ServicePointManager.Expect100Continue = true;
            	ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            	
                using (WebClient client = new WebClient())
                {
                	client.Proxy = GetProxy();
                    return client.DownloadString(zendeniaURL + path);
                }
            }
            catch (WebException we)
            {
            	if (we.Response != null) MessageBox.Show(we.Response.ContentType);
                return "error";
            }

        }

        public static WebProxy GetProxy()
        {
            if (!UseProxy) return null;
            return new WebProxy()
            {
                Address = new Uri("http://" + ProxyAddr + ":" + ProxyPort),
                Credentials = new NetworkCredential(ProxyUser, ProxyPw)
            };
        }

        /// <summary>
        /// A positive LCID picks French when its language is French, and the invariant culture
        /// otherwise. Zero or less switches away from the current UI language. Language becomes
        /// "fr" or "en", because the invariant culture's two-letter name is "iv".
        /// </summary>
        public static void SetLanguage(int code)
        {
            CultureInfo language = new CultureInfo("");
            if (code > 0)
            {
                language = (new CultureInfo(code).TwoLetterISOLanguageName.Equals("fr")
                        ? new CultureInfo(French)
                        : new CultureInfo(""));
            }
            else
            {
                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("fr"))
                    language = new CultureInfo("");
                else
                    language = new CultureInfo(French);
            }
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(language.Name);
            Language = language.TwoLetterISOLanguageName.Equals("fr") ? "fr" : "en";
            PelleRia = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("fr") ? WelleVik.Properties.Resources.pelleria_f : WelleVik.Properties.Resources.pelleria_e;
        }

        public static string ResourceText(String key)
        {
            return Messages.GetString(key) ?? "";
        }

        /// <summary>
        /// Turns a number into a two-digit key, so 5 becomes STR_05 and 32 becomes STR_32. A
        /// missing key gives an empty string.
        /// </summary>
        public static string ResourceText(int code)
        {
            return ResourceText("STR_" + String.Format("{0:D2}", code));
        }

        /// <summary>
        /// Extra entropy mixed into the data protection calls; Unprotect needs the same bytes.
        /// </summary>
        static byte[] s_aditionalEntropy = Encoding.ASCII.GetBytes("ENTROPY_PLACEHOLDER");

        /// <summary>
        /// Encodes as ASCII, so characters outside it are stored as '?'. The data is bound to the
        /// current Windows user, and any failure returns null.
        /// </summary>
        public static byte[] Protect(string str)
        {
            if (String.IsNullOrEmpty(str)) return null;
            byte[] bytes = new ASCIIEncoding().GetBytes(str);
            try
            {
                return ProtectedData.Protect(bytes, s_aditionalEntropy, DataProtectionScope.CurrentUser);
            }
            catch
            {
                return null;
            }
        }

        public static string Unprotect(byte[] bytes)
        {
            if (bytes == null) return null;
            try
            {
                bytes = ProtectedData.Unprotect(bytes, s_aditionalEntropy, DataProtectionScope.CurrentUser);
            }
            catch
            {
                return null;
            }
            return  Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Behaves like ResourceText(string) and returns an empty string for a missing or empty
        /// entry.
        /// </summary>
        public static string RscStr(String str)
        {
            str = Messages.GetString(str);
            if (!String.IsNullOrEmpty(str))
            {
                return str;
            }
            return "";
        }
    }
}
