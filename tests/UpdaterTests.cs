/*
 * Drives the updater end to end, with a folder under the system temp path acting as the server
 * through a file URI. Each test writes a local UpdateList.xml beside the test binary plus a server
 * copy, then runs CheckUpdate, the update window or the assembly entry point and checks the files
 * on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bit.Common.Win.AutoUpdater;
using Xunit;

public class UpdaterTests
{
    static readonly string Server = Path.Combine(Path.GetTempPath(), "AutoUpdaterTestServer");
    /// <summary>
    /// The trailing slash is needed because the updater appends file names directly to Location.
    /// </summary>
    static readonly string ServerUrl = new Uri(Server).AbsoluteUri + "/";

    public UpdaterTests()
    {
        // Hosts without a Temp variable get one, since CheckUpdate builds its folder from it.
        if (Environment.GetEnvironmentVariable("Temp") == null)
            Environment.SetEnvironmentVariable("Temp", Path.GetTempPath());
        // Each test starts from an empty server folder.
        if (Directory.Exists(Server))
            Directory.Delete(Server, true);
        Directory.CreateDirectory(Server);
    }

    static string UpdateList(string version, string location, string entryPoint, params string[] files)
    {
        return "<AutoUpdater><Application applicationId=\"UpdaterTest\"><Title>T</Title><Version>" + version
            + "</Version><Location>" + location + "</Location></Application><EntryPoint>" + entryPoint + "</EntryPoint><Files>"
            + string.Concat(files.Select(f => "<File>" + f + "</File>")) + "</Files></AutoUpdater>";
    }

    static void WriteLists(string localVersion, string serverVersion, string location, string entryPoint = "", params string[] files)
    {
        File.WriteAllText(Path.Combine(Application.StartupPath, "UpdateList.xml"), UpdateList(localVersion, location, entryPoint, files));
        // The server copy always points at ServerUrl, while the local location can be changed to
        // simulate an unreachable server.
        File.WriteAllText(Path.Combine(Server, "UpdateList.xml"), UpdateList(serverVersion, ServerUrl, entryPoint, files));
    }

    [Fact]
    public void MainStartsPresentEntryProgramsAndClearsUpdateFolder()
    {
        string script = Path.Combine(Application.StartupPath, "mark.sh"), mark = script + ".ran";
        File.Delete(mark);
        File.WriteAllText(script, "#!/bin/sh\ntouch \"$0.ran\"\n");
        Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
        // Two entry programs separated by a bar; the test expects absent.exe to be skipped and
        // mark.sh to run, creating mark.sh.ran.
        WriteLists("1.0.0", "1.0.0", ServerUrl, "absent.exe|mark.sh");
        // Matches the temp folder derived from applicationId UpdaterTest, which the entry point is
        // expected to delete.
        string leftover = Path.Combine(Environment.GetEnvironmentVariable("Temp"), "_UpdaterTest__", "old.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(leftover));
        File.WriteAllText(leftover, "old");

        typeof(frmMain).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });

        Assert.False(File.Exists(leftover));
        // Waits up to 50 × 100 ms for the started script to leave its mark.
        for (int i = 0; i < 50 && !File.Exists(mark); i++)
            System.Threading.Thread.Sleep(100);
        Assert.True(File.Exists(mark));
    }

    [Fact]
    public void CheckUpdateComparesVersionsAndToleratesAnUnreachableServer()
    {
        WriteLists("1.9.0", "1.10.0", ServerUrl);
        Assert.True(AppUpdater.CheckUpdate());
        WriteLists("1.9.0", "1.9.0", ServerUrl);
        Assert.False(AppUpdater.CheckUpdate());
        // The local list points at a folder that does not exist, so the download fails and the
        // result is false despite the newer 2.0.0.
        WriteLists("1.9.0", "2.0.0", new Uri(Path.Combine(Server, "nobody")).AbsoluteUri + "/");
        Assert.False(AppUpdater.CheckUpdate());
    }

    [Fact]
    public void IsDirectoryWritableProbesTheFolder()
    {
        string missing = Path.Combine(Server, "missing");
        Assert.True(Program.IsDirectoryWritable(Server));
        Assert.False(Program.IsDirectoryWritable(missing));
        // With the second argument true, a missing folder is expected to throw instead of
        // returning false.
        Assert.ThrowsAny<IOException>(() => Program.IsDirectoryWritable(missing, true));
    }

    static string Update()
    {
        // This must succeed first so TempPath is set and the server list is in the temp folder
        // that LoadFromLocal reuses.
        Assert.True(AppUpdater.CheckUpdate());
        // DoUpdate writes lblStatus from its worker thread.
        Control.CheckForIllegalCrossThreadCalls = false;
        using (frmMain form = new frmMain())
        {
            form.LoadFromLocal = true;
            form.Show();
            ((Button)form.Controls.Find("btnUpdate", true)[0]).PerformClick();
            Control status = form.Controls.Find("lblStatus", true)[0];
            // Both final messages begin with 升级, while the in-progress 正在下载 does not; polling
            // stops after at most ten seconds.
            for (int i = 0; i < 100 && !status.Text.StartsWith("升级"); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            return status.Text;
        }
    }

    [Fact]
    public void UpdateWindowBringsAllFilesOrNone()
    {
        string local = Path.Combine(Application.StartupPath, "app.txt"), nested = Path.Combine(Application.StartupPath, "sub", "lib.txt");
        File.WriteAllText(local, "old");
        File.WriteAllText(Path.Combine(Server, "app.txt"), "new");
        // missing.txt is absent on the server, so the second download fails after app.txt was
        // already fetched.
        WriteLists("1.0.0", "1.1.0", ServerUrl, "", "app.txt", "missing.txt");

        Assert.StartsWith("升级失败", Update());
        // Downloading everything before copying keeps the old file in place.
        Assert.Equal("old", File.ReadAllText(local));

        Directory.CreateDirectory(Path.Combine(Server, "sub"));
        File.WriteAllText(Path.Combine(Server, "sub", "lib.txt"), "lib");
        // The nested entry checks that the sub folder is created in both the temp and program
        // folders.
        WriteLists("1.0.0", "1.1.0", ServerUrl, "", "app.txt", "sub/lib.txt");

        Assert.Equal("升级完成", Update());
        Assert.Equal("new", File.ReadAllText(local));
        Assert.Equal("lib", File.ReadAllText(nested));
        // The saved server list now serves as the local list.
        Assert.Equal("1.1.0", new XmlFiles(Path.Combine(Application.StartupPath, "UpdateList.xml")).GetNodeValue("//Version"));
    }
}
