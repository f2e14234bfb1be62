/*
 * Installs a bundled application for the current user. Main waits for an optional parent process
 * to exit, unpacks the embedded files into a versioned folder under local application data, adds
 * two Start menu shortcuts and launches the chat program. Extract checks every file against its
 * digest, whether it was just written or already present, so a rerun over an intact folder changes
 * nothing and an altered file stops the install. Install failures show a message box and return 1,
 * and a failed parent wait returns 3.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;

internal static class BundleInstaller
{
    /// <summary>
    /// Accepts either no arguments or exactly two in fixed order; the parent id must be positive
    /// and not this process, the ticks positive, and the timeout 0 to 60000 ms. Returns true once
    /// the parent is gone, and false on malformed input or timeout.
    /// </summary>
    internal static bool WaitForParent(string[] args, int timeoutMs)
    {
        // No arguments means a plain launch with nothing to wait for.
        if (args.Length == 0) return true;
        int parent;
        long ticks;
        if (args.Length != 2 ||
            !args[0].StartsWith("--wait-for-parent=", StringComparison.Ordinal) ||
            !args[1].StartsWith("--parent-start-ticks=", StringComparison.Ordinal) ||
            !int.TryParse(args[0].Substring("--wait-for-parent=".Length), out parent) ||
            parent <= 0 ||
            parent == Process.GetCurrentProcess().Id ||
            !long.TryParse(args[1].Substring("--parent-start-ticks=".Length), out ticks) ||
            ticks <= 0 ||
            timeoutMs < 0 ||
            timeoutMs > 60000) return false;
        // GetProcessById throws ArgumentException when no process has the id, and an exited
        // process can raise InvalidOperationException; both count as gone, while a Win32Exception
        // fails the wait.
        try
        {
            using (Process p = Process.GetProcessById(parent))
            {
                // A start time more than a second away means the id was reused by another process,
                // so the parent is already gone. Mono derives start times from the uptime clock, so
                // two processes reading the same start time differ by some milliseconds.
                if (Math.Abs(p.StartTime.ToUniversalTime().Ticks - ticks) > TimeSpan.TicksPerSecond) return true;
                // Mono's WaitForExit returns at once for a process that it did not start, so poll
                // HasExited until the timeout runs out.
                Stopwatch waited = Stopwatch.StartNew();
                while (!p.HasExited)
                {
                    // A timeout of 0 fails at once if the parent is still running, and the 60000
                    // ms cap bounds polling in 50 ms steps to about a minute.
                    if (waited.ElapsedMilliseconds >= timeoutMs) return false;
                    System.Threading.Thread.Sleep(50);
                }
                return true;
            }
        }
        catch (ArgumentException) { return true; }
        catch (InvalidOperationException) { return true; }
        catch (System.ComponentModel.Win32Exception) { return false; }
    }

    /// <summary>
    /// Produces lowercase hex with the dashes removed, the same form as the digests in
    /// BundleFiles.Items, so plain string equality compares them.
    /// </summary>
    static string Hash(Stream s)
    {
        using (SHA256 sha = SHA256.Create()) return BitConverter.ToString(sha.ComputeHash(s)).Replace("-", "").ToLowerInvariant();
    }

    /// <summary>
    /// An existing file is never overwritten: a matching one is skipped, and a differing one throws
    /// IOException, leaving files handled earlier in place.
    /// </summary>
    internal static void Extract(string root)
    {
        Directory.CreateDirectory(root);
        foreach (string[] item in BundleFiles.Items)
        {
            string dst = Path.Combine(root, item[0]);
            if (File.Exists(dst))
            {
                using (FileStream f = File.OpenRead(dst)) if (Hash(f) != item[1]) throw new IOException("Existing package file differs: " + item[0]);
                continue;
            }
            // Writing to a uniquely named temporary file and moving it only after its digest
            // matches keeps partial or wrong content from appearing under the final name.
            string tmp = dst + "." + Guid.NewGuid().ToString("N") + ".tmp";
            try
            {
                using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("payload." + item[0]))
                {
                    if (s == null) throw new IOException("Missing embedded file");
                    using (FileStream o = File.Create(tmp)) s.CopyTo(o);
                }
                using (FileStream f = File.OpenRead(tmp)) if (Hash(f) != item[1]) throw new IOException("Package checksum mismatch");
                // File.Move throws if another process created the destination since the existence
                // check, and the finally block then removes the temporary file.
                File.Move(tmp, dst);
            }
            finally
            {
                // After a successful move the temporary file no longer exists, so this only cleans
                // up after a failure.
                if (File.Exists(tmp)) File.Delete(tmp);
            }
        }
    }

    /// <summary>
    /// Creates a .lnk file in the user's Start menu Programs folder through late-bound calls on the
    /// WScript.Shell COM object, sets its target and working directory, and saves it. Both COM
    /// objects are released even when a call throws.
    /// </summary>
    static void Shortcut(string name, string target, string root)
    {
        object shell = Microsoft.VisualBasic.Interaction.CreateObject("WScript.Shell");
        object link = null;
        try
        {
            link = shell.GetType().InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), name + ".lnk") });
            string[][] props = { new[] { "TargetPath", target }, new[] { "WorkingDirectory", root } };
            foreach (string[] p in props) link.GetType().InvokeMember(p[0], BindingFlags.SetProperty, null, link, new object[] { p[1] });
            link.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, link, new object[0]);
        }
        finally
        {
            if (link != null && System.Runtime.InteropServices.Marshal.IsComObject(link)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(link);
            if (System.Runtime.InteropServices.Marshal.IsComObject(shell)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shell);
        }
    }

    [STAThread]
    static int Main(string[] args)
    {
        // Extracts twice into a fresh temporary folder, the second pass over existing files, then
        // alters the first file so a third pass must throw IOException. Returns 0 on that throw
        // and 2 if the change goes unnoticed.
        if (args.Length == 1 && args[0] == "--self-test")
        {
            string root = Path.Combine(Path.GetTempPath(), "TordaTra-bundle-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                Extract(root);
                Extract(root);
                File.AppendAllText(Path.Combine(root, BundleFiles.Items[0][0]), "tamper");
                try { Extract(root); return 2; }
                catch (IOException) { return 0; }
            }
            finally
            {
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }
        if (!WaitForParent(args, 60000)) return 3;
        try
        {
            // Putting version and build id in the path gives each build its own folder.
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TordaTra", "desktop-preview", BundleFiles.Version + "-" + BundleFiles.BuildId);
            Extract(root);
            Shortcut("TordaTra Chat Preview", Path.Combine(root, "TordaTra-Chat.exe"), root);
            Shortcut("TordaTra Compute Preview", Path.Combine(root, "TordaTra-Worker.exe"), root);
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(root, "TordaTra-Chat.exe"));
            // The chat program starts directly with the install folder as its working directory,
            // and Main returns without waiting for it.
            start.UseShellExecute = false; start.WorkingDirectory = root; Process.Start(start);
            return 0;
        }
        catch (Exception ex)
        {
            MessageBox.Show("TordaTra preview installation failed: " + ex.Message, "TordaTra");
            return 1;
        }
    }
}
