/*
 * Holds one named submission profile read from the per-user registry and uses it to send a file to
 * the remote service and optionally fetch the result. The constructor loads each setting from a
 * subkey named after the profile, falling back to the passed values or fixed defaults. Send turns
 * the stored indices into codes from the fixed arrays, fills a MultiPartWebRequest and returns the
 * server's reply text. Program passes that reply to DownloadFile as the key. DownloadFile polls
 * the results address every ten seconds until the Status header reads done, then saves the body to
 * disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Microsoft.Win32;

namespace ToZENDENIA
{
    class PPPmode
    {
        /// <summary>
        /// Sent as the User-Agent header of the upload.
        /// </summary>
        private const string userAgent = "CSRS-ZENDENIA access via Perl-CGI Browser Emulator";

        // And to be used for regisry entries SubKeys ...

        private const string KeyUser = "user_name";
        /// <summary>
        /// These names serve both as registry value names under the profile subkey and as form
        /// field names in Send.
        /// </summary>
        private const string KeySys = "sysref";
        private const string KeyEpoch = "nad83_epoch";
        private const string KeyEmail = "return_email";
        private const string KeyWantMail = "WantMail";
        private const string KeyWantFile = "WantFile";
        private const string KeyDownloadFolder = "DownloadFolder";
        private const string KeyType = "process_type";
        private const string KeyLang = "language";
        private const string KeyCmd = "cmd_process_type";
        private const string KeyAccess = "zendenia_access";
        private const string KeyVDatum = "v_datum";

        public string Name;
        public string User;
        public string Email;
        public int ProcessID;
        public int SysRefID;
        public string NAD83epoch;
        public string VDatum;
        public bool WantMail;
        public bool WantFile;
        public string DownloadFolder;

        // Codes from CSRS-ZENDENIA seb page
        public string[] Epoch = { "CURR", "19970101", "20020101", "20100101" , ""}; 
        /// <summary>
        /// SysRefID indexes SysRef and ProcessID indexes Process. A stored value outside 0..1 makes
        /// Send throw IndexOutOfRangeException.
        /// </summary>
        private string[] SysRef = { "NAD83", "ITRF" };
        private string[] Process = { "Static", "Kinematic" };
        private string[] Lang = { "en", "fr" };
        private string[] Datum = { "cgvd28", "cgvd2013" };

        public PPPmode(string name, string user, string email)
        {
            // A null profile name becomes "default", which is the subkey read below.
            Name = name ?? "default";

            // GetApp returns the passed value when the profile subkey or value is missing, so the
            // program-wide User and Email act as defaults.
            User = (string)Reg.GetApp(Name, KeyUser, user) ;
            Email = (string)Reg.GetApp(Name, KeyEmail, email);
            // These flags are stored as strings, and only the exact text "True" counts. Mail
            // therefore defaults on and file download defaults off.
            WantMail = "True".Equals(Reg.GetApp(Name, KeyWantMail, "True"));
            WantFile = "True".Equals(Reg.GetApp(Name, KeyWantFile, "False"));
            // The casts need the stored value to be a registry DWORD; a string value would throw
            // InvalidCastException.
            SysRefID = (int)Reg.GetApp(Name, KeySys, 0);
            ProcessID = (int)Reg.GetApp(Name, KeyType, 0);
            NAD83epoch= (string)Reg.GetApp(Name, KeyEpoch, Epoch[0]);
            VDatum = (string)Reg.GetApp(Name, KeyVDatum, Datum[0]);
            // The fallback folder is read from the user's Explorer Shell Folders entry under that
            // GUID name, or is empty when that value is absent.
            DownloadFolder = (string)Reg.GetApp(Name, KeyDownloadFolder, Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "{374DE290-123F-4565-9164-39C4925E467B}", string.Empty).ToString());
        }

      
        /// <summary>
        /// Send file to CSRS-ZENDENIA
        /// </summary>
        /// <param name="FilePath">full path of the file to submit</param>
        /// <param name="fileName">name of the submitted file</param>
        /// <param name="zendeniaURL">CSRS-ZENDENIA service address</param>
        /// <returns></returns>
        public string Send(string FilePath, string fileName, string zendeniaURL)
        {
             // Set fields from saved mode (PPPmode) infos
            MultiPartWebRequest reqPost = new MultiPartWebRequest(Program.GetProxy());

            // Parts appear in the body in the order they are added here; AddFile appends the file
            // part last.
            reqPost.AddValue(KeyAccess, "ms_window_dd" );
            reqPost.AddValue(KeyCmd, "std" );
            reqPost.AddValue(KeySys, SysRef[SysRefID] );
            reqPost.AddValue(KeyEpoch, NAD83epoch );
            reqPost.AddValue(KeyType, Process[ProcessID]);
            reqPost.AddValue(KeyLang, Program.Language);
            reqPost.AddValue(KeyUser, User );
            // When mail is not wanted, a fixed placeholder address is sent instead of the user's.
            reqPost.AddValue(KeyEmail, WantMail ? Email : "dummy_email");
            reqPost.AddValue(KeyVDatum, VDatum);

            // add File ...
            reqPost.AddFile("rfile_upload", FilePath, fileName);

            if (Program.Verbose)
            {
                Console.Out.WriteLine("Uploading {0}", fileName);
            }

            // Submit file ...
            return reqPost.Post(zendeniaURL, userAgent);
        }


        public void DownloadFile(string fileName, string zendeniaURL, string key)
        {
            // With key "abc" and language "fr", the address ends in
            // "/results/file?id=abc&lang=fr".
            string path = string.Format("{0}/results/file?id={1}&lang={2}", zendeniaURL, key, Program.Language);

            Stream response = null;
            DateTime startDate = DateTime.Now;

            if (Program.Verbose)
            {
                Console.Out.WriteLine("Waiting for full_output");
            }

            try
            {
                WebClient wc = new WebClient();
                wc.Proxy = Program.GetProxy();
                              
                // The loop has no attempt limit. It ends only when Status is "done", or when an
                // exception, such as a missing Status header, is caught below with code -4.
                while (true) // Wait for ZENDENIA to be completed ...
                {
                    response = wc.OpenRead(path);

                    // Each poll opens a new stream. Streams that are not done are closed before
                    // the sleep; the done one stays in response for copying.
                    if ("done".Equals(wc.ResponseHeaders["Status"].ToLower()))
                    {
                        break;
                    }

                    if (Program.Verbose)
                    {
                        Console.Out.WriteLine("Checking status {0} seconds", DateTime.Now.Subtract(startDate).TotalSeconds);
                    }

                    response.Close();
                    Thread.Sleep(10000); // Wait ten seconds
                }

                // Check the Content-Disposition in the header
                // Content-Disposition: attachment; filename="11051627A.19O_10mn_static-neu_csrs.zip"

                if (!string.IsNullOrEmpty(wc.ResponseHeaders["Content-Disposition"]))
                {
                    // Takes the text after "filename=", removes the quotes and keeps only the
                    // file-name part. For example, attachment; filename="r.zip" gives r.zip.
                    string serverFileName = Path.GetFileName(wc.ResponseHeaders["Content-Disposition"].Substring(wc.ResponseHeaders["Content-Disposition"].IndexOf("filename=") + 9).Replace("\"", ""));
                    // For example, local file "site.19O" and server name "r.zip" give "site_r.zip"
                    // inside DownloadFolder.
                    string destination = Path.Combine(DownloadFolder, Path.GetFileNameWithoutExtension(fileName) + "_" + serverFileName);

                    if (!string.IsNullOrEmpty(Program.outputPath))
                    {
                          // An explicit -o path replaces the derived name entirely.
                          destination = Program.outputPath;
                    }
                    // If file already exist, rename it ...
                    if(File.Exists(destination) && !Program.overWrite)
                    {
                          // Without -overwrite, an existing target gets a numbered name. With it,
                          // File.Create truncates the existing file.
                          destination = RenameIfExist(destination, 1);
                    }

                    using (FileStream fileStream = File.Create(destination))
                    {
                      int readCount;
                            byte[] buffer = new byte[4096];
    
                            while ((readCount = response.Read(buffer, 0, buffer.Length)) != 0)
                            {
                                fileStream.Write(buffer, 0, readCount);
                            }

                    fileStream.Close();
                    }
                    response.Close();

                    if (Program.Verbose)
                    {
                        Console.Out.WriteLine("Downloaded {0}", destination);
                    }
                }
                else
                {
                    if (Program.Verbose)
                    {
                        Console.Out.WriteLine("No file returned by CSRS-ZENDENIA!");
                    }
                }

              }
            catch (Exception)
            {
                if (Program.Verbose)
                {
                    Console.Out.WriteLine("Failed!");
                }
                // Any failure while polling or saving sets exit code -4. The finally block closes
                // the stream on every path.
                Program.errCode = -4;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        // Renames file if already existt
        public string RenameIfExist(string path, int index)
        {
            // For example, "out.zip" with index 1 gives "out(1).zip"; if that exists, recursion
            // tries "out(2).zip" and so on. Each name is built from the original path, so suffixes
            // do not stack.
            string fileName = string.Format("{0}({1}){2}", Path.GetFileNameWithoutExtension(path), index, Path.GetExtension(path));
            string fileDestination = Path.Combine(Path.GetDirectoryName(path), fileName);
            if (File.Exists(fileDestination))
            {
                fileDestination = RenameIfExist(path, index + 1);
            }

            return fileDestination;
        }
    }
}
