// Stand-in for the Windows shell's COM class WScript.Shell, which these machines lack; compiled into
// the installer. Under Mono, Interaction.CreateObject("WScript.Shell") creates this class by its full
// name. It has only what Shortcut calls: Save writes the target and the working folder as text lines.
using System.IO;

namespace WScript
{
    public class Shell
    {
        public object CreateShortcut(string path)
        {
            return new Shortcut { Path = path };
        }
    }

    public class Shortcut
    {
        internal string Path;
        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }

        public void Save()
        {
            File.WriteAllLines(Path, new[] { TargetPath, WorkingDirectory });
        }
    }
}
