// Stand-in for the Windows Script Host COM interop (IWshRuntimeLibrary): only the members that
// ZENDENIA direct calls. A shortcut is kept as a plain text file of "name=value" lines.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string Description { get; set; }
        void Save();
    }

    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink.Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    class WshShortcut : IWshShortcut
    {
        readonly string path;

        public string TargetPath { get; set; } = "";
        public string Arguments { get; set; } = "";
        public string Description { get; set; } = "";

        public WshShortcut(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                string value = line.Substring(eq + 1);
                switch (line.Substring(0, eq))
                {
                    case "TargetPath": TargetPath = value; break;
                    case "Arguments": Arguments = value; break;
                    case "Description": Description = value; break;
                }
            }
        }

        /// <summary>
        /// Save here writes these as name=value text lines, where the Windows Script Host writes a
        /// binary shell link file.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, new[] { "TargetPath=" + TargetPath, "Arguments=" + Arguments, "Description=" + Description });
        }
    }
}
