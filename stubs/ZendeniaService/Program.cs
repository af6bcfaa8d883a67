// Stands in for the CSRS-ZENDENIA web service that ZENDENIA direct and ToZENDENIA call.
// mono ZendeniaService.exe PORT USER [USER...] [--blocked NAME] [--delay SECONDS]
// Listens on 127.0.0.1:PORT and answers the requests of both programs from what they send.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace ZendeniaService
{
    class Job
    {
        public Dictionary<string, string> Fields;
        public string FileName;
        public byte[] File;
        public DateTime Submitted;
    }

    static class Program
    {
        static readonly HashSet<string> users = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> blocked = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Job> jobs = new Dictionary<string, Job>();
        static double delay = 0;
        static readonly Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ZendeniaService.exe PORT USER [USER...] [--blocked NAME] [--delay SECONDS]");
                return 1;
            }
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--blocked") { blocked.Add(args[++i]); users.Add(args[i]); }
                else if (args[i] == "--delay") delay = double.Parse(args[++i]);
                else users.Add(args[i]);
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.Out.WriteLine("CSRS-ZENDENIA stand-in listening on http://127.0.0.1:{0}", args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest req = context.Request;
            HttpListenerResponse res = context.Response;
            string path = req.Url.AbsolutePath;
            byte[] body;
            try
            {
                if (path == "/submit" && req.HttpMethod == "POST") body = Text(Submit(req));
                else if (path == "/submit") body = Text("CSRS-ZENDENIA submission service");
                else if (path.StartsWith("/client/")) body = Text(users.Contains(Uri.UnescapeDataString(path.Substring(8))) ? "true" : "false");
                else if (path == "/results/file") body = Results(req, res);
                else { res.StatusCode = 404; body = Text("Not found"); }
            }
            catch (Exception e)
            {
                res.StatusCode = 500;
                body = Text(e.Message);
            }
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
            res.Close();
        }

        static byte[] Text(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        // multipart/form-data: fields and the file rfile_upload; answers the job key or an error message
        static string Submit(HttpListenerRequest req)
        {
            MemoryStream ms = new MemoryStream();
            req.InputStream.CopyTo(ms);
            string data = latin1.GetString(ms.ToArray());
            string boundary = "--" + req.ContentType.Substring(req.ContentType.IndexOf("boundary=") + 9);

            Job job = new Job { Fields = new Dictionary<string, string>(), Submitted = DateTime.Now };
            foreach (string part in data.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int end = part.IndexOf("\r\n\r\n");
                if (end < 0) continue;
                string head = part.Substring(0, end);
                string content = part.Substring(end + 4);
                content = content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2)
                        : content.EndsWith("\n") ? content.Substring(0, content.Length - 1) : content;
                string name = Attribute(head, "name");
                string fileName = Attribute(head, "filename");
                if (name == "rfile_upload" && fileName != null)
                {
                    job.FileName = Encoding.UTF8.GetString(latin1.GetBytes(fileName));
                    job.File = latin1.GetBytes(content);
                }
                else if (name != null) job.Fields[name] = Encoding.UTF8.GetString(latin1.GetBytes(content));
            }

            string error = job.Fields.ContainsKey("language") && job.Fields["language"] == "fr" ? "Erreur" : "Error";
            string user;
            job.Fields.TryGetValue("user_name", out user);
            if (user != null && blocked.Contains(user)) return "<html><body>ERROR [002] " + error + ": user " + user + " is blocked</body></html>";
            if (user == null || !users.Contains(user)) return "<html><body>" + error + ": user " + user + " is not registered</body></html>";
            if (job.File == null || job.File.Length == 0) return "<html><body>" + error + ": no file received</body></html>";

            string key = Guid.NewGuid().ToString("N");
            lock (jobs) jobs[key] = job;
            return key;
        }

        static string Attribute(string head, string name)
        {
            string mark = "; " + name + "=\"";
            int start = head.IndexOf(mark);
            if (start < 0) return null;
            start += mark.Length;
            return head.Substring(start, head.IndexOf('"', start) - start);
        }

        // Status: processing while the job is younger than --delay, then the results zip
        static byte[] Results(HttpListenerRequest req, HttpListenerResponse res)
        {
            Job job;
            lock (jobs) jobs.TryGetValue(req.QueryString["id"] ?? "", out job);
            if (job == null)
            {
                res.StatusCode = 404;
                return Text("Unknown job");
            }
            if (DateTime.Now.Subtract(job.Submitted).TotalSeconds < delay)
            {
                res.Headers.Add("Status", "processing");
                return new byte[0];
            }

            string process = job.Fields.ContainsKey("process_type") ? job.Fields["process_type"].ToLower() : "static";
            string zipName = job.FileName + "_" + process + "_csrs.zip";
            StringBuilder summary = new StringBuilder();
            summary.AppendLine("CSRS-ZENDENIA results (" + req.QueryString["lang"] + ")");
            foreach (KeyValuePair<string, string> field in job.Fields) summary.AppendLine(field.Key + ": " + field.Value);
            summary.AppendLine("file: " + job.FileName + " (" + job.File.Length + " bytes)");
            if (job.FileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                using (ZipArchive uploaded = new ZipArchive(new MemoryStream(job.File), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in uploaded.Entries) summary.AppendLine("entry: " + entry.FullName + " (" + entry.Length + " bytes)");
                }
            }

            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                using (StreamWriter w = new StreamWriter(archive.CreateEntry(Path.GetFileNameWithoutExtension(job.FileName) + ".sum").Open()))
                {
                    w.Write(summary.ToString());
                }
            }
            res.Headers.Add("Status", "done");
            res.Headers.Add("Content-Disposition", "attachment; filename=\"" + zipName + "\"");
            res.ContentType = "application/zip";
            return zip.ToArray();
        }
    }
}
