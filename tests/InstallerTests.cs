using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Runs the built installer as a user does, under Mono, with HOME pointed at a new folder that is
// also the current folder, where the shortcut files land.
public class InstallerTests : IDisposable
{
    static readonly string Installer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BundleInstaller.exe");
    readonly string home = Path.Combine(Path.GetTempPath(), "installer-test-" + Guid.NewGuid().ToString("N"));
    string Root => Path.Combine(home, ".local", "share", "TordaTra", "desktop-preview", "0.3.0.1-d273660aaa68dc8c");

    public InstallerTests() { Directory.CreateDirectory(home); }

    public void Dispose() { Directory.Delete(home, true); }

    int Run(string args, out string output)
    {
        ProcessStartInfo start = new ProcessStartInfo(Installer, args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = home };
        start.EnvironmentVariables["HOME"] = home;
        start.EnvironmentVariables.Remove("XDG_DATA_HOME");
        using (Process p = Process.Start(start))
        {
            output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode;
        }
    }

    [Fact]
    public void SelfTestCatchesTampering()
    {
        Assert.Equal(0, Run("--self-test", out _));
    }

    [Fact]
    public void InstallExtractsWritesShortcutsAndStartsChat()
    {
        Assert.Equal(0, Run("", out string output));
        foreach (string[] item in BundleFiles.Items) Assert.True(File.Exists(Path.Combine(Root, item[0])), item[0]);
        Assert.Equal(new[] { Path.Combine(Root, "TordaTra-Chat.exe"), Root }, File.ReadAllLines(Path.Combine(home, "TordaTra Chat Preview.lnk")));
        Assert.Equal(new[] { Path.Combine(Root, "TordaTra-Worker.exe"), Root }, File.ReadAllLines(Path.Combine(home, "TordaTra Compute Preview.lnk")));
        Assert.Contains("TordaTra-Chat.exe started in " + Root, output);
        Assert.Equal(0, Run("", out _));
    }

    [Fact]
    public void InstallWaitsUntilParentExits()
    {
        using (Process parent = Process.Start("sleep", "2"))
        {
            Assert.Equal(0, Run("--wait-for-parent=" + parent.Id + " --parent-start-ticks=" + parent.StartTime.ToUniversalTime().Ticks, out _));
            Assert.True(parent.HasExited);
        }
        Assert.True(File.Exists(Path.Combine(Root, "TordaTra-Chat.exe")));
    }

    [Fact]
    public void MalformedWaitArgumentsExit3AndInstallNothing()
    {
        Assert.Equal(3, Run("--wait-for-parent=abc --parent-start-ticks=1", out _));
        Assert.False(Directory.Exists(Path.Combine(home, ".local")));
    }

    [Fact]
    public void WaitForParentOutcomes()
    {
        using (Process parent = Process.Start("sleep", "5"))
        {
            string[] args = { "--wait-for-parent=" + parent.Id, "--parent-start-ticks=" + parent.StartTime.ToUniversalTime().Ticks };
            // A live parent that outlasts the timeout fails the wait.
            Assert.False(BundleInstaller.WaitForParent(args, 100));
            // Other start ticks mean the id now names another process: nothing to wait for.
            Assert.True(BundleInstaller.WaitForParent(new[] { args[0], "--parent-start-ticks=1" }, 100));
            Assert.False(parent.HasExited);
            // A timeout outside 0 to 60000 ms, or the installer's own id, rejects the run.
            Assert.False(BundleInstaller.WaitForParent(args, 60001));
            Assert.False(BundleInstaller.WaitForParent(new[] { "--wait-for-parent=" + Process.GetCurrentProcess().Id, args[1] }, 100));
            parent.Kill();
            parent.WaitForExit();
            // A parent that is gone already has exited.
            Assert.True(BundleInstaller.WaitForParent(args, 100));
        }
    }
}
