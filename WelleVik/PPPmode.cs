/*
 * Holds the processing options of one named profile, loads and saves them in the registry through
 * Reg, and submits a file to the server at zendeniaURL. Send posts the options and file through
 * MultiPartWebRequest. When WantFile is set, it then polls the server with the returned job key
 * until the result is ready and writes it into DownloadFolder. Call Load before Save, because only
 * Load sets Name. SysRefID and ProcessID must stay within the arrays they index.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Net;

namespace WelleVik
{
    class PPPmode
    {
        public string Name;
        public string User;
        public string Email;

        /// <summary>
        /// ProcessID indexes Process and SysRefID indexes SysRef, so each must be 0 or 1, or Send
        /// throws.
        /// </summary>
        public int ProcessID;
        public int SysRefID;
        public string NAD83epoch;
        public string VDatum;
        public bool WantMail;
        public bool WantFile;
        public string DownloadFolder;

        public string[] Epoch = new String[] { "CURR", "19970101", "20020101", "20100101", "" };
        string[] SysRef = new String[] { "NAD83", "ITRF" };
        string[] Process = new String[] { "Static", "Kinematic" };
        string[] Datum = new String[] { "cgvd28", "cgvd2013" };

        string SubKey = "";

        const String userAgent = "CSRS-ZENDENIA access via Perl-CGI Browser Emulator";

        const String KeyUser = "user_name";
        const String KeySys = "sysref";
        const String KeyEpoch = "nad83_epoch";
        const String KeyEmail = "return_email";
        const String KeyWantMail = "WantMail";
        const String KeyWantFile = "WantFile";
        const String KeyDownloadFolder = "DownloadFolder";
        const String KeyType = "process_type";
        const String KeyLang = "language";
        const String KeyCmd = "cmd_process_type";
        const String KeyAccess = "zendenia_access";
        const String KeyVDatum = "v_datum";

        public PPPmode(String subkey, String user, String email)
        {
            SubKey = subkey;
            User = user;
            Email = email;
            ProcessID = 0;
            SysRefID = 0;
            NAD83epoch = Epoch[0];
            VDatum = Datum[0];
        }

        /// <summary>
        /// A null name selects the "default" profile. Each value falls back to the given default
        /// when Reg has none. The flags are stored as the strings "True" and "False", so any other
        /// stored text reads as false.
        /// </summary>
        public void Load(String name)
        {
            Name = name;
            if (Name == null) Name = "default";
            User = (String)Reg.GetApp(Name, KeyUser, "");
            Email = (String)Reg.GetApp(Name, KeyEmail, "");
            WantMail = "True".Equals(Reg.GetApp(Name, KeyWantMail, "True"));
            WantFile = "True".Equals(Reg.GetApp(Name, KeyWantFile, "False"));
            SysRefID = (int)Reg.GetApp(Name, KeySys, 0);
            ProcessID = (int)Reg.GetApp(Name, KeyType, 0);
            NAD83epoch = (String)Reg.GetApp(Name, KeyEpoch, Epoch[0]);
            VDatum = (String)Reg.GetApp(Name, KeyVDatum, Datum[0]);
            // When no folder is stored, the default comes from the current user's Explorer Shell
            // Folders key.
            DownloadFolder = (String)Reg.GetApp(Name, KeyDownloadFolder, Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "{374DE290-123F-4565-9164-39C4925E467B}", string.Empty).ToString());
        }

        /// <summary>
        /// Writes under Name, which only Load sets. The flags are written as "True" or "False"
        /// strings so that Load reads them back correctly.
        /// </summary>
        public void Save()
        {
            Reg.SetApp(Name, KeyUser, User);
            Reg.SetApp(Name, KeyEmail, Email);
            Reg.SetApp(Name, KeyWantMail, WantMail ? "True" : "False");
            Reg.SetApp(Name, KeyWantFile, WantFile ? "True" : "False");
            Reg.SetApp(Name, KeySys, SysRefID);
            Reg.SetApp(Name, KeyType, ProcessID);
            Reg.SetApp(Name, KeyEpoch, NAD83epoch);
            Reg.SetApp(Name, KeyVDatum, VDatum);
            Reg.SetApp(Name, KeyDownloadFolder, DownloadFolder);
        }

        /// <summary>
        /// Fields go out in the order of these calls. AddFile must come last, because Post appends
        /// the file bytes right after the header. With WantMail off, the server receives
        /// "dummy_email" instead of the address.
        /// </summary>
        public bool Send(String FilePath, String fileName, String zendeniaURL)
        {
            MultiPartWebRequest req = new MultiPartWebRequest(Program.GetProxy());
            req.AddValue(KeyAccess, "ms_window_dd");
            req.AddValue(KeyCmd, "std");
            req.AddValue(KeySys, SysRef[SysRefID]);
            req.AddValue(KeyEpoch, NAD83epoch);
            req.AddValue(KeyType, Process[ProcessID]);
            req.AddValue(KeyLang, Program.Language);
            req.AddValue(KeyUser, User);
            req.AddValue(KeyEmail, WantMail ? Email : "dummy_email");
            req.AddValue(KeyVDatum, VDatum);
            req.AddFile("rfile_upload", FilePath, fileName);
            bool success = req.Post(zendeniaURL, userAgent);
            // The result file is fetched only after a successful upload, and the download's
            // outcome then replaces the upload's.
            if (WantFile && success)
            {
            	return DownloadFile(fileName, zendeniaURL, req.jobKey); // true/false
            }
        	return success;
        }

        /// <summary>
        /// Polls the results URL with the job key until the server reports the job done, then saves
        /// the response body. A missing key fails at once with code -4.
        /// </summary>
        public bool DownloadFile(string fileName, String zendeniaURL, string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                MessageBox.Show(Program.ResourceText("NoKey"), Program.ResourceText("DownloadFailed"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return Program.UserError(-4);
            }

            // Placeholders: {0} is elapsed seconds, {1} an error note and {2} the file name.
            string processingMsg = Program.ResourceText("Processing") + " {2} {0} sec {1}";

            Program.UpdateIcon(String.Format(processingMsg, 0, "", ""));

            string downloadURL = String.Format("{0}/results/file?id={1}&lang={2}", zendeniaURL, key, Program.Language);

            Stream responseStream = null;

        	DateTime started = DateTime.Now;

	        while (true)
	        {
	            try
	            {
	        		WebClient fileDownloader = new WebClient();
		            fileDownloader.Proxy = Program.GetProxy();
	        		// Reopens the URL every 10 seconds until the Status response header reads
	        		// "done" in any case. If that header is absent, ToLower throws and the general
	        		// catch ends the download with code -4.
	        		while (true)
	        		{
                        fileDownloader.Headers["user-agent"] = "ZENDENIA Direct 2.0";
		        		responseStream = fileDownloader.OpenRead(downloadURL);
	        			if ("done".Equals( fileDownloader.ResponseHeaders["Status"].ToLower())) break;
	        			responseStream.Close();
	                    Program.UpdateIcon(String.Format(processingMsg, (int)(DateTime.Now.Subtract(started)).TotalSeconds, "", fileName));
		                Thread.Sleep(10000);//retry after 10sec
		            }

	                //Get the real name of the downloaded file
		            if (!String.IsNullOrEmpty(fileDownloader.ResponseHeaders["Content-Disposition"]))
		            {
			            // Keeps the text after "filename=" without quotes, so attachment;
			            // filename="site.pos" gives site.pos. Turning '/' into '\' before
			            // GetFileName keeps only the last path segment.
			            string serverFileName = fileDownloader.ResponseHeaders["Content-Disposition"].Substring(fileDownloader.ResponseHeaders["Content-Disposition"].IndexOf("filename=") + 9).Replace("\"", "");
			            serverFileName = Path.GetFileName(serverFileName.Replace('/', '\\'));

			            // For example, upload name site.zip and server name site.pos give
			            // DownloadFolder\site_site.pos, unless -o set a fixed path.
			            string outputFilePath = Path.Combine(DownloadFolder, Path.GetFileNameWithoutExtension(fileName) + "_" + serverFileName);
			            if (!String.IsNullOrEmpty(Program.outputPath)) // from cmd line with -o
                        {
                        	outputFilePath = Program.outputPath;
                        }
			            // Without -overwrite, an existing file is kept and a numbered name is
			            // chosen instead.
			            if (File.Exists(outputFilePath) && !Program.overWrite)
		                {
		                    outputFilePath = RenameIfExist(outputFilePath, 1);
		                }

				        using (FileStream outputStream = File.Create(outputFilePath))
				        {

		                int bufferSize = 4096;
		                byte[] bytes = new byte[bufferSize];
		                int bytesRead = 0;
		                while ((bytesRead = responseStream.Read(bytes, 0, bytes.Length)) != 0)
	                    {
		                    outputStream.Write(bytes, 0, bytesRead);
		                }

		                outputStream.Close();
				        }
		                responseStream.Close();
		            }
					// Also reached when the reply has no Content-Disposition; in that case nothing
					// is written.
					return true;
		        }
	            catch (WebException)
	            {
                    // Any WebException retries the whole request after 10 seconds, with no limit.
                    // Only success or another exception leaves the loop.
                    Program.UpdateIcon(String.Format(processingMsg, (int)(DateTime.Now.Subtract(started)).TotalSeconds, Program.ResourceText("ServerError"), fileName));
	                Thread.Sleep(10000);
	            }
	            catch (Exception e)
	            {
                    MessageBox.Show(e.Message, Program.ResourceText("DownloadFailed"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return Program.UserError(-4);
	            }
	            finally
	            {
                    // Runs on every pass, so a stream left open by an exception is closed before
                    // the next attempt.
                    if (responseStream != null) responseStream.Close();
	            }
	        }
        }

        /// <summary>
        /// Builds the suffix from the original path each time, so a.txt tries a(1).txt, then
        /// a(2).txt, recursing until a free name is found.
        /// </summary>
        public String RenameIfExist(String path, int index)
        {
            String newName = String.Format("{0}({1}){2}", Path.GetFileNameWithoutExtension(path), index, Path.GetExtension(path));
            String newpath = Path.Combine(Path.GetDirectoryName(path), newName);
            if (File.Exists(newpath)) newpath = RenameIfExist(path, index + 1);
            return newpath;
        }
    }
}
