/*
 * Command-line entry point that submits one file to the remote service using a stored profile and
 * optionally downloads the result. Main loads settings from the registry, parses arguments, checks
 * that the service answers and rejects oversized files. It then hands off to PPPmode.Send and
 * PPPmode.DownloadFile. Static fields carry settings and the exit code between classes: PPPmode
 * and MultiPartWebRequest read Verbose, Language, outputPath, overWrite and GetProxy, and they
 * write errCode, which Main returns.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ToZENDENIA
{
    class Program
    {
        // Program specific variables ...
        public static int errCode = 0; // Error code returned when the exe quits

        public static string SubKey = ""; 
        public static string[] Names = null;
        public static string User = "";
        public static string Email = "";
        public static string zendeniaURL = "";
        public static bool ValidatedUser = false;

        /// <summary>
        /// Built in Main after the arguments are parsed.
        /// </summary>
        public static PPPmode Mode = null;

        /// <summary>
        /// Limit in megabytes; LoadOptions can override it from the machine registry. Main
        /// multiplies it by 1024*1024 for the byte check.
        /// </summary>
        public static int MaxSize = 300; // CSRS_ZENDENIA quota offered to user is 300 Mb

        public static bool quiet = false;
        public static bool overWrite = false;
        public static string outputPath = null;

        // Proxy Settings
        public static bool UseProxy = false;
        public static string ProxyAddr = "";
        public static string ProxyPort = "";
        public static string ProxyUser = "";
        /// <summary>
        /// Filled by LoadOptions. It stays null when the stored bytes are missing or cannot be
        /// unprotected.
        /// </summary>
        public static string ProxyPw = null;
     
        public static bool Verbose = false;

        // Option Registry Keys
        private static string KeyLang = "LanguageID";
        private static string KeyUser = "User";
        private static string KeyValidated = "Validated";
        private static string KeyEmail = "Email";
        private static string KeyURL = "CSRS-PPPurl";
        private static string KeySize = "MaxSize";

        // Must match the entropy used when the proxy password was stored
        private static byte[] s_aditionalEntropy = Encoding.ASCII.GetBytes("ENTROPY_PLACEHOLDER");

        /// <summary>
        /// Localized message lookups follow the thread UI culture that SetLanguage sets.
        /// </summary>
        public static ResourceManager Messages = 
            new ResourceManager("WelleVik.WelleVikres", System.Reflection.Assembly.GetExecutingAssembly());

        public static string Language = "en";
        /// <summary>
        /// Culture whose resources are used for French.
        /// </summary>
        public static string French = "fr-CA";

        static int Main(string[] args)
        {
            // Must run first, because it sets zendeniaURL, the language and the proxy fields that
            // the service check and the upload use.
            LoadOptions();// Reads Options from regsitry entires (language, user name, ...)

            string filePath = "";
            string arg;
            // The first argument is taken as the profile name only when at least two are given.
            // With one argument, that argument is the file and the "default" profile is used.
            string configName = args.Length > 1 ? args[0] : null;

            for (int i = 0; i < args.Length; i++)
            {
                arg = args[i];

                if ("-overwrite".Equals(arg))
                {
                    overWrite = true;
                    continue;
                }
               else if ("-o".Equals(arg))
                {
                    // -o takes the next argument as the output path. At the end of the list it
                    // leaves outputPath null.
                    outputPath = (i + 1 < args.Length) ? args[++i] : null;
                    continue;
                }
           
                if ("-v".Equals(arg))
                {
                    Verbose = true;
                    continue;
                }

                // -h prints usage and returns 0 at once. Any other argument becomes filePath, so
                // the last plain argument wins, e.g. "cfg data.19O -v" gives data.19O.
                if ("-h".Equals(arg)) // Print help
                {
                    Console.Out.WriteLine("# ------------------------- ToZENDENIA.exe, version 1.0.0 ------------------------- #\n");
                    Console.Out.WriteLine("ToZENDENIA.exe uses the configuration of an installation of ZENDENIA direct to submit\n\tRINEX files to CSRS-ZENDENIA\n");
                    Console.Out.WriteLine("=> ToZENDENIA.exe Configuration RINEX_file -o output_file -overwrite -v");
                    Console.Out.WriteLine("where:");
                    Console.Out.WriteLine("\t* Configuration is the name of the ZENDENIA direct configuration\n\t\tyou want to use (\"default\" by default)");
                    Console.Out.WriteLine("\t* RINEX_file is the path of the RINEX file");
                    Console.Out.WriteLine("\t* output_file is the compressed file you want your results saved as");
                    Console.Out.WriteLine("\t* -overwrite overwrites any existing output_file");
                    Console.Out.WriteLine("\t* -v (\"verbose\") allows you to view the progress of ToZENDENIA.exe\n");
                    Console.Out.WriteLine("The -o and -v arguments are optional.\n");
                    Console.Out.WriteLine("The first argument MUST be the Configuration, and\n\tthe second argument MUST be the RINEX file.\n");
                    Console.Out.WriteLine("\nMinimalist command:");
                    Console.Out.WriteLine("=> ToZENDENIA.exe Configuration RINEX_file");
                    Console.Out.WriteLine("\n# - For questions, contact geodesy.support@service.example - #");
                    return 0;
                }
                else filePath = arg;    
            }

            if (Verbose)
            {
                Console.Out.WriteLine("Config: {0}", configName);
            }

            // If the service does not answer, Main returns -2 before any file is read.
            if (!TestWebService())
            {
                return -2;
            }

            FileInfo FI = new FileInfo(filePath);

            // File too long
            if (FI.Length > (MaxSize * 1024 * 1024))
            {
                // Exit code -5 when the file exceeds MaxSize megabytes. With 300, the limit is
                // 314,572,800 bytes.
                return -5;
            }

            // Get saved file submission parameters (language, file type, ...)
            Mode = new PPPmode(configName, User, Email);
            
            // The reply returned by Send serves as the results key for the download.
            string key = Mode.Send(FI.FullName, FI.Name, zendeniaURL);

            if (Verbose)
            {
                Console.Out.WriteLine("WantFile {0}, Error {1} Key [{2}]", Mode.WantFile, errCode, key);
            }

            // Start Downloading if still connected (errCode = 0)
            if ((errCode == 0) && Mode.WantFile)
            {
                // Downloads only when the upload left errCode at 0 and the profile asks for the
                // file.
                Mode.DownloadFile(FI.Name, zendeniaURL, key);
            }

            if (Verbose)
            {
                Console.Out.WriteLine("Error code {0}", errCode);
            }

            // 0 on success; -3 for upload failures and -4 for download failures, set by the other
            // classes.
            return errCode;
        }

        /// <summary>
        /// From https://msdn.microsoft.com/fr-fr/library/b291ssey%28v=vs.110%29.aspx
        /// Gets the unprotected version of a string using the 
        /// CurrentUser DataProtectionScope.
        /// </summary>
        /// <param name="bytes">The bytes to unprotect.</param>
        /// <returns>A string representation of the decrypted 
        /// byte array.</returns>
        public static string Unprotect(byte[] bytes)
        {
            // With no stored password the input is null, so the result is null.
            if (bytes == null)
            {
                return null;
            }

            try
            {
                // CurrentUser scope decrypts only for the same Windows user, and only with the
                // same entropy bytes used when the data was protected. Any failure returns null.
                bytes = ProtectedData.Unprotect(bytes, s_aditionalEntropy, DataProtectionScope.CurrentUser);
            }
            catch
            {
                return null; // just not valid anymore ...
            }
           
            // The decrypted bytes are read as ASCII.
            return Encoding.ASCII.GetString(bytes);
        }

        // Check English or French and change resource-dependen strings on the fly
        public static void SetLanguage(int code)
        {
            // code is a Windows LCID, with 1033 as the default from LoadOptions. Any French
            // locale, such as 1036, selects fr-CA resources and Language "fr". Anything else uses
            // the invariant culture and "en".
            CultureInfo ci = new CultureInfo(code);
            CultureInfo ResCulture = (ci.TwoLetterISOLanguageName.Equals("fr")) ? new CultureInfo(French) : new CultureInfo("");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(ResCulture.Name);  
            Language = (ResCulture.TwoLetterISOLanguageName.Equals("fr")) ? "fr" : "en" ;
        }

        private static void LoadOptions()
        {
            // The service URL and size limit come from the machine hive, trying the default view
            // and then the 32-bit view.
            zendeniaURL = (string)Reg.GetLocal(KeyURL, "");
            MaxSize = (int)Reg.GetLocal(KeySize, MaxSize);

            // The cast needs a DWORD value; the default 1033 selects English.
            SetLanguage((int)Reg.Get(KeyLang, 1033));
            
            User = (string)Reg.Get(KeyUser, "");
            ValidatedUser = ("true").Equals(Reg.Get(KeyValidated, "false"));
            Email = (string)Reg.Get(KeyEmail, "");

            // An int flag where only 1 enables the proxy.
            UseProxy = ( (int) Reg.Get("UseProxy", 0) == 1);
            ProxyAddr = (string) Reg.Get("ProxyAddr", "");
            ProxyPort = (string)Reg.Get("ProxyPort", "");
            ProxyUser = (string)Reg.Get("ProxyUser", "");
            ProxyPw = Unprotect( (byte []) Reg.Get("ProxyPw", null));

            // Names of the stored profiles.
            Names = Reg.GetAppSubKeys();
        }

        
        public static WebProxy GetProxy()
        {
            if (!UseProxy)
            {
                return null;
            }

            WebProxy myWebProxy = new WebProxy()
            {
                Address = new Uri("http://" + ProxyAddr + ":" + ProxyPort),
                Credentials = new NetworkCredential(ProxyUser, ProxyPw)
            };

            return myWebProxy;
        }

        public static string WSrequest(string path)
        {
            string response = "";
            try
            {
                if (Verbose)
                {
                    Console.Out.WriteLine("Contacting WS {0}", zendeniaURL  + path);
                }

                WebClient wc = new WebClient() { Proxy = Program.GetProxy() };

                // Any WebException is turned into the string "error".
                response = wc.DownloadString(zendeniaURL + path);
            }
            catch (WebException)
            {
                response = "error";
            }
            
            return response;
        }

        // Test CSRS-ZENDENIA (ZENDENIA direct) Web Service Availability 
        public static bool TestWebService()
        {
            // The service counts as available when a GET of "/submit" does not fail with a
            // WebException. The reply content is checked only against the literal "error".
            if (!("error".Equals(WSrequest("/submit"))))
            {
                return true;
            }

            if (Verbose)
            {
                Console.Out.WriteLine("CSRS-ZENDENIA web service not available");
            }
            return false;
        }
      }
}
