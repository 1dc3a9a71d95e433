/*
 * Window that shows the files named in the server's update list and installs them on a worker
 * thread when the button is clicked. On load it either refreshes the list through
 * AppUpdater.CheckUpdate or reuses the one already downloaded, depending on LoadFromLocal, and
 * relies on AppUpdater.TempPath being set either way. Installing downloads every file into the
 * temp folder first, copies them into the program folder only after all downloads succeed, then
 * saves the server list as the new local list.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Bit.Common.Win.AutoUpdater
{
    public partial class frmMain : Form
    {
        private XmlFiles serverXml;

        /// <summary>
        /// 是否加载检查更新时已下载的升级文件列表
        /// </summary>
        public bool LoadFromLocal { get; set; }

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            //重新从服务器获取升级文件列表
            if (!LoadFromLocal)
            {
                // The result is ignored; the call is made to set TempPath and fetch a fresh list.
                AppUpdater.CheckUpdate();
            }
            serverXml = new XmlFiles(AppUpdater.ServerXmlFile);
            lblVersion.Text = "新版本：" + serverXml.GetNodeValue("//Application//Version");
            foreach (XmlNode node in serverXml.GetNodeList("//Files"))
            {
                lstFiles.Items.Add(node.InnerText);
            }
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // The button stays disabled after the run, whether it succeeds or fails.
            btnUpdate.Enabled = false;
            new Thread(DoUpdate).Start();
        }

        /// <summary>
        /// 下载全部文件到升级临时目录，成功后再复制到程序目录
        /// </summary>
        private void DoUpdate()
        {
            try
            {
                string location = serverXml.GetNodeValue("//Application//Location");
                using (WebClient client = new WebClient())
                {
                    foreach (string file in lstFiles.Items)
                    {
                        lblStatus.Text = "正在下载：" + file;
                        client.DownloadFile(location + file, CreateFolderFor(Path.Combine(AppUpdater.TempPath, file)));
                    }
                }
                // This loop is reached only if every download succeeded, so a failed download
                // leaves the program folder unchanged.
                foreach (string file in lstFiles.Items)
                {
                    File.Copy(Path.Combine(AppUpdater.TempPath, file), CreateFolderFor(Path.Combine(Application.StartupPath, file)), true);
                }
                // Saved last so the local version only advances once all files are in place.
                serverXml.Save(Path.Combine(Application.StartupPath, "UpdateList.xml"));
                lblStatus.Text = "升级完成";
            }
            catch (Exception ex)
            {
                lblStatus.Text = "升级失败：" + ex.Message;
            }
        }

        /// <summary>
        /// 创建文件所在的目录
        /// </summary>
        private static string CreateFolderFor(string file)
        {
            // Creates nested folders for entries such as sub/lib.txt and returns the path
            // unchanged, so calls can be written inline.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return file;
        }
    }
}
