/*
 * Reads UpdateList.xml next to the executable to get the entry executables and the application
 * title. It starts those executables when run without arguments, then deletes a per-application
 * temp folder. If AppUpdater.CheckUpdate returns true, it picks how to run the update. On NT major
 * version 6 or later, it tests whether the startup folder is writable and checks the administrator
 * role. It then shows the update form, stops with a message, or relaunches itself elevated.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Security.Principal;

namespace Bit.Common.Win.AutoUpdater
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Control.CheckForIllegalCrossThreadCalls = false;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string file = Path.Combine(Application.StartupPath, "UpdateList.xml");
            XmlFiles xmlFile = new XmlFiles(file);
            // EntryPoint may name several executables separated by '|', so "a.exe|b.exe" yields
            // two names, each resolved against the startup folder below.
            string[] entryExeFile = xmlFile.GetNodeValue("//EntryPoint").Split('|'); //返回程序入口
            string appTitle = xmlFile.GetNodeValue("//Application//Title");

            //如果传入参数为空，启动入口文件
            if (args.Length == 0)
            {
                foreach (string exeName in entryExeFile)
                {
                    string name = Path.Combine(Application.StartupPath, exeName);
                    // Names whose file does not exist are skipped without notice.
                    if (File.Exists(name))
                    {
                        Process.Start(name);
                    }
                }
            }

            //清除升级临时目录
            try
            {
                // The folder is "_" + applicationId + "__" under Temp, so an applicationId of "42"
                // gives "_42__". Any failure here, such as a missing folder or attribute, is
                // swallowed so startup continues.
                string tempPath = Path.Combine(Environment.GetEnvironmentVariable("Temp"),
                    "_" + xmlFile.FindNode("//Application").Attributes["applicationId"].Value + "__");
                Directory.Delete(tempPath, true);
            }
            catch
            {
            }

            //获取操作系统版本
            bool isVistaOrLater = Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;

            if(AppUpdater.CheckUpdate())
            {
                bool hasAdmin = true;               
                // On earlier systems hasAdmin stays true and the update form opens directly.
                if (isVistaOrLater)
                {
                    //判断是否有写入的权限
                    if (!IsDirectoryWritable(Application.StartupPath))
                    {
                        WindowsIdentity identity = WindowsIdentity.GetCurrent();  //Create a WindowsIdentity that represents the current Windows User
                        WindowsPrincipal principal = new WindowsPrincipal(identity);  //Create a WindowsPrincipal to allow us to examine User Roles
                        hasAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                        if (hasAdmin)
                        {
                            MessageBox.Show("程序存在更新，但是没有权限升级，请手动重装新版程序。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    } 
                    else
                    {
                        hasAdmin = true;
                    }                  
                }

                if (hasAdmin)
                {
                    frmMain frmUpdate = new frmMain();
                    // LoadFromLocal must be set before Application.Run shows the form.
                    frmUpdate.LoadFromLocal = true;//手动升级时，默认加载本地文件。
                    frmUpdate.Text = appTitle + "自动升级";
                    Application.Run(frmUpdate);
                }
                else
                {
                    MessageBox.Show("程序存在更新，需要以管理员身份运行，请在稍后弹出的提示中允许管理员身份运行【AutoUpdater】程序。",
                        "提示", MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                    // The "update" argument makes args non-empty, so the relaunched instance does
                    // not start the entry executables a second time.
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = Application.ExecutablePath;
                    // The "runas" verb asks Windows to start the process with administrator
                    // rights.
                    info.Verb = "runas";
                    info.Arguments = "update";
                    try
                    {
                        // If the user declines the elevation prompt, Process.Start throws,
                        // Application.Exit is skipped and the catch shows a message instead.
                        Process.Start(info);
                        Application.Exit();                        
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("请允许工程安全监测系统自动升级", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }                
            }
        }

        /// <summary>
        /// Checks if the given path is writable by the current user.
        /// </summary>        
        /// <param name="throwIfFails">If true, the actual exception will be thrown instead of just returning false.</param>
        public static bool IsDirectoryWritable(string dirPath, bool throwIfFails = false)
        {
            try
            {
                // A random file name avoids touching existing files, and DeleteOnClose removes the
                // file when the using block disposes it, so a successful probe leaves nothing
                // behind.
                using (File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                { }
                return true;
            }
            catch 
            {
                // Any exception from the probe means not writable unless throwIfFails asks for it
                // to be rethrown.
                if (throwIfFails)
                    throw;
                else
                    return false;
            }
        }
    }
}
