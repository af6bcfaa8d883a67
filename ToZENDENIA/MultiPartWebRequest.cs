/*
 * Builds and sends a multipart/form-data POST that carries text fields plus one file, and returns
 * the server's reply text. Callers add fields with AddValue and the file part with AddFile, and
 * both grow one shared header string. Post then writes that header, streams the file, and ends
 * with a footer built from the same boundary. AddFile must run before Post, because Post reads the
 * length and bytes of the stored file path. A WebException is caught, and upload failure is
 * reported through Program.errCode.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ToZENDENIA
{
    /// <summary>
    /// An HTTP POST Multipart Web Request composed of multiple
    /// name-value pairs and a single file.
    /// </summary>


    internal class MultiPartWebRequest
    {
        /// <summary>
        /// Boundary token made from the current tick count in hex. Each part delimiter adds a
        /// further "--" in front, so delimiters in the body begin with four dashes.
        /// </summary>
        private string boundary;
        /// <summary>
        /// Holds every field part and the file part's headers, written ahead of the file bytes. It
        /// starts null, and string concatenation treats null as empty.
        /// </summary>
        private string header;
        private string footer;
        private string filepath;
        private WebProxy proxy;

        /// <summary>
        /// Encoding for the header and footer bytes. Its byte counts, not character counts, feed
        /// ContentLength.
        /// </summary>
        public static Encoding encoding = Encoding.UTF8;
        static string NewLine = System.Environment.NewLine;

        public MultiPartWebRequest(WebProxy proxy)
        {
            this.proxy = proxy;
            boundary = "--" + DateTime.Now.Ticks.ToString("x");
            // Closing delimiter written after the file bytes: a line break, then "--" + boundary +
            // "--", then another line break.
            footer = NewLine + "--" + boundary + "--" + NewLine;
        }

        public void AddValue(string key, string value)
        {
            header += String.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, key, value);
        }

        public void AddFile(string key, string path, string name)
        {
            // The file part's headers end with a blank line after Content-Type, so the raw file
            // bytes follow them directly in Post. filepath holds a single path, and a later call
            // replaces it.
            header += String.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\n", boundary, key, name);
            header += "Content-Type: application/octet-stream\r\n\r\n";

            filepath = path;
        }

        /// <summary>
        /// Avoid problems with proxy ...
        /// </summary>
        public string GetStatus2(string url)
        {
            // Proxy is set to null, so this request goes without any proxy.
            WebClient wc = new WebClient() { Proxy = null };

            return wc.DownloadString(url);
        }

        public string Post(string url, string userAgent)
        {
            // Disables Nagle process-wide through ServicePointManager, so every later connection
            // is affected, not only this one.
            ServicePointManager.UseNagleAlgorithm = false;

            // Create web request
            HttpWebRequest httpWRequest = (HttpWebRequest)WebRequest.Create(url + "/submit");
            httpWRequest.Proxy = Program.GetProxy();
            httpWRequest.Method = "POST";
            httpWRequest.Accept = "text/plain";
            // Sends the body at once instead of waiting for a 100 Continue reply.
            httpWRequest.ServicePoint.Expect100Continue = false;
            httpWRequest.ContentType = "multipart/form-data; boundary=" + boundary;
            httpWRequest.UserAgent = userAgent;
            httpWRequest.Timeout = 600000; // in ms
            httpWRequest.CookieContainer = new CookieContainer();
            
            // Get file length, and set content length of web request

            long len = new FileInfo(filepath).Length;
            byte[] headerBytes = encoding.GetBytes(header);
            byte[] footerBytes = encoding.GetBytes(footer);
            // Must equal exactly the bytes written below: header bytes + file length + footer
            // bytes. For example, a 300-byte header, a 1,000,000-byte file and a 40-byte footer
            // give 1,000,340.
            httpWRequest.ContentLength = headerBytes.Length + len + footerBytes.Length;

            // Set once the whole body has been written, so a later WebException while waiting for
            // the reply is not counted as an upload failure.
            bool uploaded = false;
            string result = "";
            
            try
            {
                // Get rquest stream
                using (Stream rs = httpWRequest.GetRequestStream())
                {

                // Write header
                rs.Write(headerBytes, 0, headerBytes.Length);
                rs.Flush();

                // Write file contents
                byte[] buffer = new byte[4096];
                using (FileStream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                {
                long bytesWritten = 0;
                int bytesRead;
                long percent;
                long previousPercent = -1;
                while((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    rs.Write(buffer, 0, bytesRead);
                    rs.Flush();

                    bytesWritten += bytesRead;
                    // Integer percent of the file sent so far. For example, 4096 of 40960 bytes
                    // gives 10. It prints only on multiples of 10 that differ from the previous
                    // chunk's value, so each step prints once.
                    percent = bytesWritten * 100 / len;
                    if (Program.Verbose && ((percent % 10) == 0) && (percent != previousPercent))
                    {
                        Console.Out.WriteLine("Upload {0}%", percent);
                    }
                    previousPercent = percent;
                }
                fileStream.Close();
                }

                // Write footer
                rs.Write(footerBytes, 0, footerBytes.Length);
                rs.Close();
                }

                uploaded = true;

                 // Wait for the feedback to come back
                httpWRequest.Timeout = 10000; // Shorten time ... (allow quick network analysis) 

                // Read response
                // httpWRequest not closed -> can change state 
                HttpWebResponse httpWResponse = (HttpWebResponse)httpWRequest.GetResponse();

                // Read response stream
                StreamReader reader = new StreamReader(httpWResponse.GetResponseStream(), Encoding.UTF8);
                result = reader.ReadToEnd();
                reader.Close();

                httpWResponse.Close();
                httpWRequest.KeepAlive = false; // Disconnect ...
               
                // The reply text is scanned for "Error" or "Erreur"; a match sets code -3, but the
                // text is still returned.
                if (result.Contains("Error") || result.Contains("Erreur"))
                {
                    Program.errCode = -3;
                }
            }
            catch (WebException)
            {
                // A WebException before the body finished means the upload failed (-3). A later
                // one, such as a response timeout, leaves errCode unchanged and returns an empty
                // result.
                if (!uploaded)
                {
                    Program.errCode = -3;
                }
             
                // Does not matter (timeout for example) fin later ...
            }
           
            return result;     
        }
    }
}
