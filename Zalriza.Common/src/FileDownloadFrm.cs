/*
 * Updates program files from a web server. On load, the form reads the base address and the
 * project entries from conf.config, adds a check box for each project and fetches each project's
 * file list. The start button queues the files of the checked projects, kills processes named
 * after those projects, and downloads the queue one file at a time through a single WebClient.
 * Each completion moves the file from the FileDownload folder into the startup folder and starts
 * the next download. The handlers share static counters and the current file and project names, so
 * one download must finish before the next begins.
 */
using System;
using System.Collections;
using System.Net;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using System.Globalization;

namespace Zalriza.Common
{
    public class FileDownloadFrm : System.Windows.Forms.Form
    {
        //程序升级目录
        private static string dirPath = null;

        /// <summary>
        /// Every download goes through this client, and its event handlers fire for each file, so
        /// handlers attached a second time would run twice. UpdaterManyProjectStart replaces the
        /// client with a fresh one before attaching its own handlers.
        /// </summary>
        private System.Net.WebClient downWebClient = new WebClient();

        //下载目标数据量
        private static long size;
        //文件个数
        private static int count;
        //下载文件集
        private static string[] fileNames;
        //下载到第几个文件
        private static int num;

        //已下载数据量
        private static long upsize;
        //正在下载的文件名
        private static string fileName;
        /// <summary>
        /// Before exiting, UpdaterClose starts this program from the startup folder when it exists
        /// there.
        /// </summary>
        private static string SetupFileName = "ZyPdfSignSetup.exe";

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.Button btn_down;
        private System.Windows.Forms.Button btn_close;
        private System.Windows.Forms.Label label2;

        //正在下载的项目
        private static string projectName;
        /// <summary>
        /// The project key names the subfolder both on the server and under the local FileDownload
        /// folder.
        /// </summary>
        private static string projectKey;

        /// <summary>
        /// Holds the last total size reported for the current file; the completion handler adds it
        /// to upsize.
        /// </summary>
        private static long filesize;
        /// <summary>
        /// cbList and arrayProject are filled together on load; a check box named "cb_" plus a
        /// project's key ties the two lists together.
        /// </summary>
        private ArrayList cbList;
        private ArrayList arrayProject;
        /// <summary>
        /// The flattened download queue, with one entry per file, indexed by num.
        /// </summary>
        private ArrayList arrayDownFiles;

        public FileDownloadFrm()
        {
            InitializeComponent();
        }

        private void ComCirUpdate_Load(object sender, EventArgs e)
        {                       
            dirPath = GetConfigValue("conf.config", "Url");
            XmlTextReader reader = new XmlTextReader("conf.config");
            int idx = 0;
            cbList = new ArrayList();
            arrayProject = new ArrayList();
            // Parse the file and display each of the nodes.
            while (reader.Read())
            {
                // The reader also stops on end tags, where attributes read as null, so each
                // project must be written as a self-closing element.
                if (reader.Name == "project")
                {
                    string name = reader.GetAttribute("name");
                    string key = reader.GetAttribute("key");
                    string lastdate = reader.GetAttribute("lastUpdateDate");
                    string updateXml = reader.GetAttribute("updateXml");
                    CheckBox cb = new CheckBox();
                    cb.Name = "cb_" + key;
                    cb.Text = name;
                    // Check boxes stack 16 pixels apart starting at y = 30, so the third project
                    // (idx 2) sits at y = 62.
                    cb.Location = new Point(36, (30 + idx * 16));
                    cb.Size = new Size(90, 16);
                    this.Controls.Add(cb);
                    cbList.Add(cb);

                    ProjectInfo projectinfo = new ProjectInfo();
                    projectinfo.key = key;
                    projectinfo.name = name;
                    projectinfo.lastUpdateDate = lastdate;
                    projectinfo.updateXml = updateXml;
                    projectinfo.isDown = false;

                    // Each list is fetched synchronously while the form loads, one request per
                    // project; a list that cannot be fetched is stored as null. The call also
                    // overwrites count, which btn_down_Click sets again later.
                    projectinfo.fileNames = GetProjectUpdateList(key);
                    arrayProject.Add(projectinfo);

                    idx++;
                }

            }

            // Close the XmlReader object.
            reader.Close();
        }

        //升级前准备
        private void UpdaterOneProjectStart()
        {
            float tempf;
            //当前下载进度改变时的操作
            this.downWebClient.DownloadProgressChanged += (wcsender, ex) =>
            {
                label2.Text = string.Format(CultureInfo.InvariantCulture,"正在下载:{0}  [ {1}/{2} ]", fileName, ConvertSize(ex.BytesReceived), ConvertSize(ex.TotalBytesToReceive));
                filesize = ex.TotalBytesToReceive;
                // Overall progress is measured in bytes. With upsize 300000, 200000 bytes received
                // and size 1000000, tempf is 0.5 and the bar shows 50. size must cover all files,
                // because a value above 100 makes the ProgressBar setter throw.
                tempf = (float)(upsize + ex.BytesReceived) / (float)size;
                progressBar1.Value = System.Convert.ToInt32(tempf * 100);
                progressBar2.Value = ex.ProgressPercentage;
            };

            //下载完成操作
            this.downWebClient.DownloadFileCompleted += (wcsender, ex) =>
            {
                //判断是否正常下载完成
                if (ex.Error != null)
                {
                    // On an error, the chain stops here and the next file is not started.
                    MeBox(ex.Error.Message);
                    return;
                }

                //下来的文件替换旧程序
                if (File.Exists(Application.StartupPath + "\\" + fileName))
                {
                    // File.Move fails when the target already exists, so the older copy is deleted
                    // first.
                    File.Delete(Application.StartupPath + "\\" + fileName);
                }
                File.Move(Application.StartupPath + "\\FileDownload\\" + fileName, Application.StartupPath + "\\" + fileName);

                upsize += filesize;
                // num was already raised when this download began, so it is the index of the next
                // file. With three files, num is 3 after the third completes, the test fails and
                // the update finishes.
                if (fileNames.Length > num)
                {
                    //下载下一个文件
                    this.DownloadFile(num);
                }
                else
                {
                    // The server's UpdateTime date becomes the UpDate setting.
                    SetConfigValue("conf.config", "UpDate", GetTheLastUpdateTime(dirPath));
                    //目标文件下载完成执行安装程序
                    UpdaterClose();
                }
            };

            // Reads the Size attribute of the first UpdateSize element; the result is 0 when there
            // is no such element or the request fails.
            size = GetUpdateSize(dirPath + "UpdateSize.ashx");
            // When the server reports no bytes, UpdaterClose starts the setup program if it is
            // present and exits the application.
            if (size == 0)
            {
                UpdaterClose();
            }

            //定义要更新文件数量
            num = 0;
            // Both counters restart before the first download, because DownloadFile raises num.
            upsize = 0;
            //获取文件列表
            UpdateList();

            // fileNames is null when no list has been read.
            if (fileNames != null)
            {
                //下载第一个文件
                this.DownloadFile(0);
            }
        }

        //获得目标下载量
        static long GetUpdateSize(string filePath)
        {
            long size = 0;
            try
            {
                WebClient wc = new WebClient();
                Stream stream = wc.OpenRead(filePath);
                XmlTextReader reader = new XmlTextReader(stream);
                // With XmlResolver set to null, the reader does not fetch external resources named
                // in the document.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.Name == "UpdateSize")
                    {
                        // A Size value that is not a number throws FormatException, which is not
                        // caught here.
                        size = Convert.ToInt64(reader.GetAttribute("Size"), CultureInfo.InvariantCulture);
                        break;
                    }
                }

                reader.Close();
                stream.Close();
            }
            catch (WebException wex)
            {
                MeBox(wex.Message);
                // After ExitThread the method still returns, with size 0.
                Application.ExitThread();
            }

            return size;
        }

        //获取网站文件列表
        static void UpdateList()
        {
            string filePath = dirPath + "FileDownload/FileDownload.xml";

            WebClient wc = new WebClient();
            DataSet cDs = new DataSet();
            cDs.Locale = CultureInfo.InvariantCulture;

            try
            {
                Stream stream = wc.OpenRead(filePath);
                cDs.ReadXml(stream);
                // The XML must produce a table UpdateFileList with an UpdateFile column. Rows
                // "a.dll" and "b.exe" are joined into "a.dll,b.exe" and split back into two names,
                // so a name containing a comma becomes two names.
                DataTable updateTable = cDs.Tables["UpdateFileList"];
                StringBuilder updateFiles = new StringBuilder();
                // count is the row count, shown as the total in the progress label.
                count = updateTable.Rows.Count;

                for (int i = 0; i < updateTable.Rows.Count; i++)
                {
                    if (i == 0)
                        updateFiles.Append(updateTable.Rows[i]["UpdateFile"].ToString());

                    else
                        updateFiles.Append("," + updateTable.Rows[i]["UpdateFile"].ToString());
                }

                // 升级文件份件择放入一个数组中。
                fileNames = updateFiles.ToString().Split(',');

                stream.Close();
            }
            catch (WebException wex)
            {
                MeBox(wex.Message);
                Application.ExitThread();
            }
        }

        //按索引下载文件，参数对应文件数组
        private void DownloadFile(int arry)
        {
            try
            {
                // num is raised before the download so the label is 1-based: the first call, with
                // arry 0, shows 1 of count.
                num++;
                fileName = fileNames[arry];
                label1.Text = string.Format(CultureInfo.InvariantCulture,"更新进度 {0}/{1}  [ {2} ]", num, count, ConvertSize(size));
                progressBar2.Value = 0;
                string filePath = dirPath + "FileDownload/" + fileName;
                // The download runs asynchronously and this method returns at once; the completion
                // handler starts the next file. The local FileDownload folder must already exist,
                // since nothing on this path creates it.
                downWebClient.DownloadFileAsync(new Uri(filePath), (Application.StartupPath + "\\FileDownload\\" + fileName));
            }
            catch (WebException wex)
            {
                MeBox(wex.Message);
                Application.ExitThread();
            }
        }

        private static string ConvertSize(long byteSize)
        {
            float size = (float)byteSize;
            string result;
            // The thresholds are strictly above 1024: 1024 gives "1024B", 1536 gives "1.50KB" and
            // 3145728 gives "3.00MB". An unknown total of -1 gives "-1B".
            if ((size / (float)1024) > 1)
            {
                if (((size / (float)1024) / (float)1024) > 1)
                {
                    result = ((size / (float)1024) / (float)1024).ToString("##0.00", CultureInfo.InvariantCulture) + "MB";
                }
                else
                {
                    result = (size / (float)1024).ToString("##0.00", CultureInfo.InvariantCulture) + "KB";
                }
            }
            else
            {
                result = size.ToString(CultureInfo.InvariantCulture) + "B";
            }
            return result;
        }

        //自定义对话框
        static void MeBox(string txt)
        {
            // DefaultDesktopOnly shows the box on the active desktop without an owner window.
            MessageBox.Show(
                        txt,
                        "提示信息",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly
                        );
        }

        //更新完成后请求结束升级程序，并启动主程序
        static void UpdaterClose()
        {
            try
            {
                // The setup program starts only when it is present. A failure to start it is
                // shown, and Application.Exit runs in every case.
                if (File.Exists(Application.StartupPath + "\\" + SetupFileName))
                {
                    Process.Start(Application.StartupPath + "\\" + SetupFileName);
                }
            }
            catch (Win32Exception wex)
            {
                MeBox(wex.Message);
            }
            Application.Exit();
        }


        //获得目标的最新版本号
        static string GetTheLastUpdateVersion(string Dir)
        {
            string version = "";
            string filePath = Dir + "FileDownload/FileDownload.xml";
            try
            {
                WebClient wc = new WebClient();
                Stream stream = wc.OpenRead(filePath);
                XmlTextReader reader = new XmlTextReader(stream);
                reader.XmlResolver = null;
                // Takes the Version attribute of the first UpdateVersion element; the result is ""
                // when that element is absent or the request fails.
                while (reader.Read())
                {
                    if (reader.Name == "UpdateVersion")
                    {
                        version = reader.GetAttribute("Version");
                        break;
                    }
                }
                reader.Close();
                stream.Close();
            }
            catch (WebException wex)
            {
                MeBox(wex.Message);
                Application.Exit();
            }
            return version;
        }

        internal static string GetConfigValue(string path, string appKey)
        {
            if (!File.Exists(path)) { return ""; }
            XmlDocument doc = new XmlDocument();
            XmlElement element = null;
            try
            {
                doc.Load(path);
                // The second expression begins with //, so it searches the whole document for an
                // add element with that key, not only inside appSettings.
                element = (XmlElement)doc.SelectSingleNode("//appSettings").SelectSingleNode("//add[@key=\"" + appKey + "\"]");
            }
            catch (XmlException ex)
            {
                MeBox(ex.Message);
            }
            // A missing file, a parse error or an absent key all give "".
            if ((element != null))
                return element.GetAttribute("value");
            else
                return "";
        }

        internal static void SetConfigValue(string path, string appKey, string appValue)
        {
            // If the file is missing, nothing is created or written.
            if (!File.Exists(path)) { return; }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(path);
                XmlNode xNode = doc.SelectSingleNode("//appSettings");
                XmlElement xElem1 = (XmlElement)xNode.SelectSingleNode("//add[@key=\"" + appKey + "\"]");
                // An existing add element gets the new value. Otherwise a new add element carrying
                // the key and value is appended to the first appSettings. In both cases the whole
                // document is then saved back.
                if ((xElem1 != null))
                    xElem1.SetAttribute("value", appValue);
                else
                {
                    XmlElement xElem2 = doc.CreateElement("add");
                    xElem2.SetAttribute("key", appKey);
                    xElem2.SetAttribute("value", appValue);
                    xNode.AppendChild(xElem2);
                }
                doc.Save(path);
            }
            catch (XmlException ex)
            {
                MeBox(ex.Message);
            }

        }

        //获得目标的最新更新时间
        static string GetTheLastUpdateTime(string Dir)
        {
            string date = "";
            string filePath = Dir + "FileDownload/FileDownload.xml";
            try
            {
                using (WebClient wc = new WebClient())
                using (Stream stream = wc.OpenRead(filePath))
                {
                    XmlTextReader reader = new XmlTextReader(stream);
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.Name == "UpdateTime")
                        {
                            date = reader.GetAttribute("Date");
                            break;
                        }
                    }
                    reader.Close();
                }
            }
            catch (WebException wex)
            {
                // Unlike the other readers, this one does not exit on a failed request. It returns
                // "", which the completion handlers then store as UpDate.
                MeBox(wex.Message);
            }
            return date;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the labels, bars and buttons, and wires btn_down to btn_down_Click and Load to
        /// ComCirUpdate_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.btn_down = new System.Windows.Forms.Button();
            this.btn_close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 110);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "更新进度 0/0";
            this.progressBar1.Location = new System.Drawing.Point(19, 129);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(350, 13);
            this.progressBar1.TabIndex = 1;
            this.progressBar2.Location = new System.Drawing.Point(19, 183);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(350, 13);
            this.progressBar2.TabIndex = 3;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 164);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "正在下载：";
            this.btn_down.Location = new System.Drawing.Point(88, 221);
            this.btn_down.Name = "btn_down";
            this.btn_down.Size = new System.Drawing.Size(72, 30);
            this.btn_down.TabIndex = 5;
            this.btn_down.Text = "开始";
            this.btn_down.UseVisualStyleBackColor = true;
            this.btn_down.Click += new System.EventHandler(this.btn_down_Click);
            this.btn_close.Location = new System.Drawing.Point(218, 221);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(72, 30);
            this.btn_close.TabIndex = 6;
            this.btn_close.Text = "退出";
            this.btn_close.UseVisualStyleBackColor = true;

            this.ClientSize = new System.Drawing.Size(431, 263);
            this.Controls.Add(this.btn_close);
            this.Controls.Add(this.btn_down);
            this.Controls.Add(this.progressBar2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileDownloadFrm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ComCirUpdate_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        //按索引下载文件，参数对应文件数组
        private void DownloadProjectFile(int iDownIndex)
        {
            try
            {
                num++;
                DownFileInfo downinfo = (DownFileInfo)arrayDownFiles[iDownIndex];
                projectName = downinfo.projectName;
                projectKey = downinfo.projectKey;
                // projectName, projectKey and fileName are static because the completion handler
                // reads them to find where this file was saved.
                string _DownFileName = downinfo.filename;
                fileName = _DownFileName;
                // In the many-project path size is fixed at 1000000, so this label always ends in
                // "[ 976.56KB ]".
                label1.Text = string.Format(CultureInfo.InvariantCulture,"{0}:更新进度 {1}/{2}  [ {3} ]", projectKey, num, count, ConvertSize(size));
                progressBar2.Value = 0;
                string filePath = dirPath + "FileDownload/" + projectKey +"/" + _DownFileName;
                // The project's subfolder is created before the download into it starts.
                if (!Directory.Exists(Application.StartupPath + "\\FileDownload\\" + projectKey + "\\"))
                {
                    Directory.CreateDirectory(Application.StartupPath + "\\FileDownload\\" + projectKey + "\\");
                }
                downWebClient.DownloadFileAsync(new Uri(filePath), (Application.StartupPath + "\\FileDownload\\" + projectKey +"\\" + _DownFileName));
            }
            catch (WebException wex)
            {
                MeBox(wex.Message);
            }
        }

        /// <summary>
        /// 获取每个项目更新文件列表
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        private string[] GetProjectUpdateList(string project)
        {
            // For key "abc", the list is read from dirPath + "FileDownload/abcUpdate.xml". Its
            // rows are joined and split as in UpdateList.
            string filePath = dirPath + "FileDownload/" + project + "Update.xml";
            string[] tempfilenames = null;
            WebClient wc = new WebClient();
            DataSet cDs = new DataSet();
            cDs.Locale = CultureInfo.InvariantCulture;
            Stream stream = null;

            try
            {
                stream = wc.OpenRead(filePath);
                cDs.ReadXml(stream);
                DataTable updateTable = cDs.Tables["UpdateFileList"];
                StringBuilder updateFiles = new StringBuilder();
                // count is overwritten by each project's list as it is read.
                count = updateTable.Rows.Count;

                for (int i = 0; i < updateTable.Rows.Count; i++)
                {
                    if (i == 0)
                        updateFiles.Append(updateTable.Rows[i]["UpdateFile"].ToString());

                    else
                        updateFiles.Append("," + updateTable.Rows[i]["UpdateFile"].ToString());
                }

                // 升级文件份件择放入一个数组中。
                tempfilenames = updateFiles.ToString().Split(',');

                stream.Close();
            }
            catch (WebException)
            {
            }
            finally
            {
                if (stream != null)
                    stream.Close();
                wc.Dispose();
            }
            // Returns null when the list could not be fetched, for example when it is missing on
            // the server.
            return tempfilenames;
        }
        private void UpdaterManyProjectStart()
        {
            // Disposing and recreating the client drops any handlers attached by an earlier start,
            // so each completion runs exactly one handler.
            this.downWebClient.Dispose();
            this.downWebClient = new WebClient();
            float tempf = 0;
            //当前下载进度改变时的操作
            this.downWebClient.DownloadProgressChanged += (wcsender, ex) =>
            {
                label2.Text = string.Format(CultureInfo.InvariantCulture,"{0}正在下载:{1}  [ {2}/{3} ]", projectName, fileName, ConvertSize(ex.BytesReceived), ConvertSize(ex.TotalBytesToReceive));
                filesize = ex.TotalBytesToReceive;
                if (arrayDownFiles.Count >0)
                {
                    // Overall progress here counts files, not bytes: while the second of four
                    // files downloads, num is 2 and the bar shows 50. The guard avoids dividing by
                    // zero.
                    tempf = (float)num / arrayDownFiles.Count;
                }
                
                progressBar1.Value = System.Convert.ToInt32(tempf * 100);
                progressBar2.Value = ex.ProgressPercentage;
            };

            //下载完成操作
            this.downWebClient.DownloadFileCompleted += (wcsender, ex) =>
            {
                //判断是否正常下载完成
                if (ex.Error != null)
                {
                    MeBox(ex.Error.Message);
                    return;
                }

                //下来的文件替换旧程序
                if (File.Exists(Application.StartupPath + "\\" + fileName))
                {
                    File.Delete(Application.StartupPath + "\\" + fileName);
                }
                // Files land in the root of the startup folder whatever their project, so two
                // projects with a file of the same name overwrite each other there.
                File.Move(Application.StartupPath + "\\FileDownload\\" + projectKey +"\\" + fileName, Application.StartupPath + "\\" + fileName);

                upsize += filesize;
                if (arrayDownFiles.Count > num)
                {
                    //下载下一个文件
                   this.DownloadProjectFile(num);
                }
                else
                {
                    // After the last file, only the setting is written, and the form stays open.
                    SetConfigValue("conf.config", "UpDate", GetTheLastUpdateTime(dirPath));
                }
            };

            // In this path, size feeds only the label text.
            size = 1000000;
            if (arrayDownFiles.Count <= 0)
            {
                // With nothing queued, UpdaterClose starts the setup program if it is present and
                // exits.
                UpdaterClose();
                return;
            }

            //定义要更新文件数量
            num = 0;
            upsize = 0;
            

            if (arrayDownFiles.Count > 0)
            {
                //下载第一个文件
                this.DownloadProjectFile(0);
            }
        }

        void btn_down_Click(object sender, EventArgs e)
        {
            // For each checked box, the matching project is marked. Remove followed by Add moves
            // that project to the end of arrayProject, so the queue follows the order of the boxes
            // in cbList.
            foreach (CheckBox cb in cbList)
            {
                if (cb.Checked)
                {
                    for (int i =0; i < arrayProject.Count;i++)
                    {
                        ProjectInfo project = (ProjectInfo)arrayProject[i];
                        if ("cb_" + project.key == cb.Name)
                        {
                            arrayProject.Remove(project);
                            project.isDown = true;
                            arrayProject.Add(project);
                        }
                    }
                }
            }
            // The queue is rebuilt on every click.
            arrayDownFiles = new ArrayList();

            foreach(ProjectInfo pinfo in arrayProject)
            {
                if (pinfo.isDown)
                {
                    // A project whose list could not be fetched adds no files, but its processes
                    // are still ended below.
                    if (pinfo.fileNames != null)
                    {
                        foreach(string strFilename in pinfo.fileNames)
                        {
                            DownFileInfo dfileinfo = new DownFileInfo();
                            dfileinfo.projectKey = pinfo.key;
                            dfileinfo.projectName = pinfo.name;
                            dfileinfo.filename = strFilename;
                            dfileinfo.isDown = false;
                            arrayDownFiles.Add(dfileinfo);
                        }
                    }
                    Process[] p = System.Diagnostics.Process.GetProcesses();
                    foreach (Process process in p)
                    {
                        try
                        {
                        // ProcessName has no ".exe" suffix, so it is compared with the project's
                        // name attribute exactly as written in conf.config.
                        if (process.ProcessName == pinfo.name)
                        {
                           process.Kill();
                        }
                        }
                        catch (InvalidOperationException) { } // Mono reads a name only when asked (Windows keeps it from the list): a process that has exited since has none
                    }
                }
            }

            // count becomes the number of queued files, which the progress label shows as the
            // total.
            count = arrayDownFiles.Count;
            try
            {
                UpdaterManyProjectStart();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Any exception from starting the first download is shown, and then the message
                // loop of this thread ends.
                Application.ExitThread();
            }
        }

        //项目信息
        private class ProjectInfo
        {
            public string key;
            public string name;
            public string lastUpdateDate;
            public string version;
            public string updateXml;
            /// <summary>
            /// btn_down_Click sets this for each project whose box is checked.
            /// </summary>
            public bool isDown;
            /// <summary>
            /// Null when the project's list could not be fetched.
            /// </summary>
            public string[] fileNames;
        }

        //待下载文件信息
        private class DownFileInfo
        {
            /// <summary>
            /// Copies of the owning project's key and name, which DownloadProjectFile reads for
            /// paths and labels.
            /// </summary>
            public string projectKey;
            public string projectName;
            public string filename;
            public bool isDown;
        }
    }


}
