/*
 * Builds a multipart/form-data POST and streams its body, so the file is never held whole in
 * memory. Callers add text fields with AddValue and then a file part with AddFile. Both append to
 * a shared header string. The file part must come last, because Post writes the file bytes
 * straight after that header and then the footer. Post reports progress through
 * Program.UpdateIcon, keeps the server's reply in jobKey, and turns bad replies into dialogs and
 * Program.UserError codes.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace WelleVik
{
    class MultiPartWebRequest
    {
        string boundary;
        string header;
        string footer;
        string filepath;
        WebProxy proxy;
        public static Encoding encoding = Encoding.UTF8;
        static String NewLine = Environment.NewLine;
        public String jobKey = "";

        public MultiPartWebRequest(WebProxy proxy)
        {
            this.proxy = proxy;
            // The boundary is the tick count in hex behind "--". Delimiter lines add another "--",
            // so they start with four dashes, and the footer adds the closing "--".
            boundary = "--" + DateTime.Now.Ticks.ToString("x");
     	    footer = NewLine + "--" + boundary + "--" + NewLine;
        }

        /// <summary>
        /// Each field becomes one part: a delimiter line, the field name, a blank line, the value
        /// and CRLF. The first call appends to a null header, which concatenation treats as empty.
        /// </summary>
        public void AddValue(string key, string value)
        {
            header += string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, key, value);
        }

        /// <summary>
        /// Only the part headers are stored here. Post reads the file from path later and writes
        /// its bytes after this part's blank line.
        /// </summary>
        public void AddFile(string key, string path, string name)
        {
            header += string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\n", boundary, key, name);
            header += "Content-Type: application/octet-stream\r\n\r\n";
            filepath = path;
        }
        public string GetStatus2(string url)
        {
        WebClient c = new WebClient();
        c.Proxy = null;
        return c.DownloadString(url);
        }
        public void Test()
        {
        }
        public string DownloadText(string url)
        {
            Program.UpdateIcon("Checking status 1");
            HttpWebRequest r = (HttpWebRequest)WebRequest.Create(url);
            r.Proxy = null;
            r.CookieContainer = new CookieContainer();
            Program.UpdateIcon("Checking status 2");
            HttpWebResponse res = (HttpWebResponse)r.GetResponse();
            Program.UpdateIcon("Checking status 3");
            using (var sr = new StreamReader(res.GetResponseStream()))
            {
                return sr.ReadToEnd();
            }
        }
        public bool Post(string url, string userAgent)
        {
             ServicePointManager.UseNagleAlgorithm = false;

            Program.UpdateIcon(Program.ResourceText("Contacting"));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "/submit");
            request.Proxy = Program.GetProxy();
            request.Method = "POST";
            request.Accept = "text/plain";
            request.ServicePoint.Expect100Continue = false;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.UserAgent = userAgent;
            request.Timeout = 1000 * 60 * 10; // 10 min
            request.CookieContainer = new CookieContainer();

            long fileLength = new FileInfo(filepath).Length;
            byte[] headerBytes = encoding.GetBytes(header);
            // This must equal the bytes written: the header as UTF-8, the raw file and the footer.
            // The footer holds only ASCII, so its character count equals its byte count.
            request.ContentLength = headerBytes.Length + fileLength + footer.Length;

            // This becomes true only once the whole body is written and the stream closed. The
            // catch then treats a failure while reading the reply as success.
            bool sent = false;
            string result = "Empty";


            string uploadStatus = Program.ResourceText("Uploading") + " {0}%";

            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {

                requestStream.Write(headerBytes, 0, headerBytes.Length);
                requestStream.Flush();

                byte[] buffer = new byte[4096];
                int bytesRead = 0;
                
                long totalBytesRead = 0;

                Program.UpdateIcon(string.Format(uploadStatus, 0));
                using (FileStream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                {

                // An empty file never enters the loop, so the percentage never divides by zero.
                // For example, 2048 of 8192 bytes shows 25%.
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    requestStream.Write(buffer, 0, bytesRead);
                    requestStream.Flush();
                    totalBytesRead += bytesRead;
                    Program.UpdateIcon(string.Format(uploadStatus, (int)((totalBytesRead * 100) / fileLength)));
                }

                fileStream.Close();
                }
                requestStream.Write(encoding.GetBytes(footer), 0, footer.Length);
                requestStream.Close();
                }
                sent = true;

                request.Timeout = 1000 * 10; // 10sec


                // Get the response

                HttpWebResponse res = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(res.GetResponseStream(), System.Text.Encoding.UTF8);

                // PPPmode.DownloadFile sends this whole reply body as the id parameter when it
                // fetches results.
                jobKey = result = sr.ReadToEnd();

                sr.Close();
                res.Close();

                request.KeepAlive = false;

                // "ERROR [002]" shows the block message and then still falls through to the error
                // dialog, returning false with code -3.
                if (result.Contains("ERROR [002]"))
                {
                    MessageBox.Show(Program.ResourceText("BlockUser"));
                }
                else if (!result.ToLower().Contains("error") && !result.ToLower().Contains("erreur") )
                    {
                    // A reply counts as success only when it contains neither "error" nor "erreur"
                    // in any letter case.
                    return true;
                     }

                        CommError dlg = new CommError();
                        dlg.Text = Program.ResourceText(32);//"Communication Error"
                        dlg.Parent = null;
                        dlg.webBrowser1.DocumentText = result;
                        dlg.ShowDialog();
                        return Program.UserError(-3);
            }
            catch (WebException e)
            {
                // A failure before the body was fully sent gets a dialog and code -3. A failure
                // after that counts as a completed upload.
                if (!sent) MessageBox.Show(e.Message, Program.ResourceText(31), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return sent || Program.UserError(-3);
            }

        }
    }
}
