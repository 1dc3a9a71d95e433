/*
 * Decides whether a newer release exists by downloading the server's UpdateList.xml into a
 * per-application temp folder and comparing its Version with the local list beside the program.
 * The folder path stays in the static TempPath, which the update window later reuses, so
 * CheckUpdate must run in the process first.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Bit.Common.Win.AutoUpdater
{
    public static class AppUpdater
    {
        /// <summary>
        /// 升级临时目录
        /// </summary>
        public static string TempPath { get; private set; }

        /// <summary>
        /// 从服务器下载的升级文件列表
        /// </summary>
        public static string ServerXmlFile
        {
            get { return Path.Combine(TempPath, "UpdateList.xml"); }
        }

        /// <summary>
        /// 检查服务器上是否有新版本
        /// </summary>
        public static bool CheckUpdate()
        {
            XmlFiles localXml = new XmlFiles(Path.Combine(Application.StartupPath, "UpdateList.xml"));
            // The folder name wraps the applicationId attribute, so applicationId UpdaterTest
            // gives Temp\_UpdaterTest__.
            TempPath = Path.Combine(Environment.GetEnvironmentVariable("Temp"),
                "_" + localXml.FindNode("//Application").Attributes["applicationId"].Value + "__");
            Directory.CreateDirectory(TempPath);
            // Only WebException is caught; a malformed local list still throws to the caller.
            try
            {
                using (WebClient client = new WebClient())
                {
                    // Location is joined by plain concatenation, so it must end with a slash.
                    client.DownloadFile(localXml.GetNodeValue("//Application//Location") + "UpdateList.xml", ServerXmlFile);
                }
            }
            catch (WebException)
            {
                //无法连接服务器，不升级
                return false;
            }
            XmlFiles serverXml = new XmlFiles(ServerXmlFile);
            // Version compares part by part, so 1.10.0 counts as newer than 1.9.0.
            return new Version(serverXml.GetNodeValue("//Application//Version")) > new Version(localXml.GetNodeValue("//Application//Version"));
        }
    }
}
