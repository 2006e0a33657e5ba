/*
 * A Windows Forms dialog drives a fingerprint reader through the zkfp2 API: a background thread
 * polls for captures and hands each one to the UI thread with a synchronous window message.
 * Templates saved in the SQLite file are loaded into the SDK's in-memory cache when the form
 * loads. In login mode, each capture is identified against that cache to fill in the user's ID, name
 * and photo. In register mode, three matching presses are merged into one template, which is added
 * to the cache and optionally written to the file. The public fields userid and fingerBase64 carry
 * the result back to the caller once the dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Zalriza.DBUtility;
using System.Data.SQLite;
using libzkfpcsharp;

namespace Zalriza.Common
{
    public class FingerIdentifyFrm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Handle from OpenDevice(0); it stays IntPtr.Zero when Load stops early.
        /// </summary>
        private IntPtr mDevHandle = IntPtr.Zero;
        /// <summary>
        /// In-memory template cache from DBInit, keyed by fid; stored rows are added under their
        /// SQLite id, and new merged templates under iFidTemplateNum.
        /// </summary>
        private IntPtr mDBHandle = IntPtr.Zero;
        /// <summary>
        /// Copied from Handle in Load so the capture thread can address the window without touching
        /// the control itself.
        /// </summary>
        private IntPtr FormHandle = IntPtr.Zero;

        private StatusBar statusBar1;
        private StatusBarPanel statusbar0;

        /// <summary>
        /// Set to true in the initializer and again in Load; when true, login does a 1:N identify
        /// against the cache, otherwise a 1:1 match against RegTmp.
        /// </summary>
        private bool bIdentify = true;
        /// <summary>
        /// Ends the DoCapture loop; FormClosing sets it to true.
        /// </summary>
        private bool bIsTimeToDie = false;
        /// <summary>
        /// Raw image buffer of mfpWidth * mfpHeight bytes, allocated in Load once the sensor size
        /// is known, and filled by AcquireFingerprint.
        /// </summary>
        private byte[] FPBuffer;

        /// <summary>
        /// Presses accepted in the current registration round, from 0 to 2; it is reset to 0 as
        /// soon as the third press arrives.
        /// </summary>
        private int RegisterCount = 0;
        private const int REGISTER_FINGER_COUNT = 3;

        /// <summary>
        /// One template slot per registration press; each slot is given 2048 bytes in Load before
        /// capture starts.
        /// </summary>
        private byte[][] RegTmps = new byte[REGISTER_FINGER_COUNT][];
        /// <summary>
        /// Merged registration template written by DBMerge, with its length in cbRegTmp.
        /// </summary>
        private byte[] RegTmp = new byte[2048];
        /// <summary>
        /// Template of the latest capture, overwritten by the capture thread on every successful
        /// acquire.
        /// </summary>
        private byte[] CapTmp = new byte[2048];

        /// <summary>
        /// In/out length for AcquireFingerprint: it is reset to the buffer size before each call
        /// and holds the real template size afterwards.
        /// </summary>
        private int cbCapTmp = 2048;
        private int cbRegTmp = 0;
        /// <summary>
        /// Next fid to use for a merged template. Load sets it to the last row id added to the
        /// cache, plus one; for example, rows 1, 2 and 5 give 6, and an empty table gives 1.
        /// </summary>
        private int iFidTemplateNum = 0;

        private int mfpWidth = 0;
        private int mfpHeight = 0;
        private System.Windows.Forms.PictureBox pic_finger;
        private System.Windows.Forms.Label lbl_name;
        private System.Windows.Forms.Label label00;
        private System.Windows.Forms.Label lbl_id;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pic_userimg;
        private System.Windows.Forms.Button btn_login;
        private System.Windows.Forms.Button btn_exit;
        /// <summary>
        /// Private message id that the capture thread sends to this form; DefWndProc handles it.
        /// </summary>
        private const int MESSAGE_CAPTURED_OK = 1030;
        /// <summary>
        /// SendMessage does not return until the window's thread has handled the message, so the
        /// capture thread waits and cannot overwrite CapTmp or FPBuffer while a capture is being
        /// handled.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        public FingerIdentifyFrm()
        {
            InitializeComponent();
        }



        /// <summary>
        /// 用户ID
        /// </summary>
        public string userid = "";
        /// <summary>
        /// The database file sits beside the executable; it is read on login and written on
        /// register.
        /// </summary>
        public string dataBasePath = string.Format("{0}\\finger.db", System.Windows.Forms.Application.StartupPath);

        /// <summary>
        /// 是否是注册指纹。 如果false，则为登录
        /// </summary>
        public bool IsRegister = false;

        /// <summary>
        /// 是否将手指信息保存到本地，true则保存
        /// </summary>
        public bool IsRegisterLocalDB = true;

        /// <summary>
        /// 指纹信息生成的base64 
        /// </summary>
        public string fingerBase64 = "";

        /// <summary>
        /// 创建指纹数据库（本地SQLite）
        /// </summary>
        /// <param name="dbPath"></param>
        private void CreateDB(string dbPath)
        {
            // Opens the new file without a password, sets one with ChangePassword, then reconnects
            // with that password to create the table. Creating the table on the first, unprotected
            // connection would fail once the password is set.
            try
            {
                SQLiteConnection sqlconn = new SQLiteConnection(string.Format("Data Source={0}", dataBasePath));//数据库文件名
                sqlconn.Open();
                sqlconn.ChangePassword("CHANGE_ME_DB_PASSWORD");
                sqlconn.Close();

                string connStr = string.Format("Data Source={0};password={1}", dataBasePath, "CHANGE_ME_DB_PASSWORD");//如果有密码就是这样表示
                // id is given explicitly on insert, so it doubles as the fid in the SDK cache;
                // template_10 holds the template as base64 text.
                string sql = @"CREATE TABLE [finger] (
                    [id] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
                    [userid] INTEGER  NULL,
                    [username] TEXT  NULL,
                    [userpic] TEXT  NULL,
                    [fingerindex] INTEGER  NULL,
                    [template_10] TEXT  NOT NULL
                    );";
                SQLiteHelper.ExecuteNonQuery(connStr, sql);
            }
            catch (Exception Error)
            {
                // Any failure is shown in a message box and the method returns normally, leaving
                // the file without a table.
                MessageBox.Show(Error.Message + "\n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);

            }
        }
        /// <summary>
        /// 指纹识别界面Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FingerIdentifyFrm_Load(object sender, EventArgs e)
        {
            // Stays empty when the local database is off, so the cache starts empty and
            // iFidTemplateNum ends at 1.
            DataTable dt = new DataTable();
            if (this.IsRegisterLocalDB)
            {
                try
                {

                    // On the first run there is no file yet, so the file and its finger
                    // table are created first, and the query below then reads zero rows.
                    if (!File.Exists(dataBasePath))
                    {
                        SQLiteHelper.CreateFile(dataBasePath);
                        CreateDB(dataBasePath);
                    }

                    SQLiteConnection sqlconn = new SQLiteConnection(string.Format("Data Source={0};password={1}", dataBasePath, "CHANGE_ME_DB_PASSWORD"));//如果有密码就是这样表示
                    sqlconn.Open();
                    SQLiteCommand cmd = sqlconn.CreateCommand();
                    cmd.CommandText = "select * from finger order by id;";
                    SQLiteDataReader dr = cmd.ExecuteReader();//返回一个SQLiteDataReader对象，它提供从查询结果取记录的方法
                    // Load is only called when rows exist; otherwise dt keeps no columns and the
                    // loop below does nothing.
                    if (dr.HasRows)
                    {
                        dt.Load(dr);
                    }
                    dr.Close();
                    sqlconn.Close();
                }
                catch (SQLiteException Error)
                {
                    MessageBox.Show(Error.Message + " \n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);
                }
                catch (ArgumentException Error)
                {
                    MessageBox.Show(Error.Message + " \n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);

                }
                catch (Exception Error)
                {
                    MessageBox.Show(Error.Message + "\n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);

                }
            }

            FormHandle = this.Handle;
            int ret = zkfp.ZKFP_ERR_OK;
            // SDK start-up must succeed and find at least one device; otherwise the method returns
            // before any handle is opened or any thread is started.
            if ((ret = zkfp2.Init()) == zkfp.ZKFP_ERR_OK)
            {
                int nCount = zkfp2.GetDeviceCount();
                if (nCount <= 0)
                {
                    zkfp2.Terminate();
                    statusBar1.Panels[0].Text = "No device connected!";
                    return;
                }
            }
            else
            {
                MessageBox.Show("Initialize fail, ret=" + ret + " !");
                statusBar1.Panels[0].Text = "Initialize fail, ret=" + ret + " !";
                return;
            }
            if (IntPtr.Zero == (mDevHandle = zkfp2.OpenDevice(0)))
            {
                MessageBox.Show("OpenDevice fail");
                return;
            }
            // If the cache cannot be created, the device opened above is closed again so that no
            // handle is left open.
            if (IntPtr.Zero == (mDBHandle = zkfp2.DBInit()))
            {
                MessageBox.Show("Init DB fail");
                zkfp2.CloseDevice(mDevHandle);
                mDevHandle = IntPtr.Zero;
                return;
            }
            RegisterCount = 0;
            // Each stored base64 template is added under its row id. Rows that fail to parse or
            // decode are skipped without notice, and only successful adds move iFidTemplateNum.
            // Rows arrive in ascending id order, so it ends at the largest loaded id.
            foreach (DataRow r in dt.Rows)
            {
                string template = r["template_10"].ToString();
                try
                {
                    int id = int.Parse(r["id"].ToString());
                    byte[] tempByte = Convert.FromBase64String(template);
                    ret = zkfp2.DBAdd(mDBHandle, id, tempByte);
                    if (zkfp.ZKFP_ERR_OK == ret)
                    {
                        iFidTemplateNum = id;
                    }

                }
                catch (Exception)
                {
                }
            }

            // Next free fid, one above the last loaded id.
            iFidTemplateNum++;
            cbRegTmp = 0;
            for (int i = 0; i < REGISTER_FINGER_COUNT; i++)
            {
                RegTmps[i] = new byte[2048];
            }
            // Sensor parameters 1 and 2 are read as 4-byte integers into width and height. size is
            // passed by ref, so it is reset to 4 before the second call.
            byte[] paramValue = new byte[4];
            int size = 4;
            zkfp2.GetParameters(mDevHandle, 1, paramValue, ref size);
            zkfp2.ByteArray2Int(paramValue, ref mfpWidth);

            size = 4;
            zkfp2.GetParameters(mDevHandle, 2, paramValue, ref size);
            zkfp2.ByteArray2Int(paramValue, ref mfpHeight);

            // Example: a 300×400 sensor gives a 120000-byte buffer.
            FPBuffer = new byte[mfpWidth * mfpHeight];

            // Started only after the handles and buffers are ready; as a background thread, it
            // does not keep the process alive.
            Thread captureThread = new Thread(new ThreadStart(DoCapture));
            captureThread.IsBackground = true;
            captureThread.Start();
            bIsTimeToDie = false;
            statusBar1.Panels[0].Text = "Open succ";
            bIdentify = true;
            statusBar1.Panels[0].Text = "请按下手指!";
            // The same button confirms either mode, so its caption follows IsRegister.
            if (this.IsRegister)
            {
                btn_login.Text = "注册";
            }
            else
            {
                btn_login.Text = "登录";
            }
            lbl_id.Text = "";
            lbl_name.Text = "";

        }

        /// <summary>
        /// 打印指纹线程
        /// </summary>
        private void DoCapture()
        {
            // Polls the reader about every 200 ms until bIsTimeToDie is set.
            while (!bIsTimeToDie)
            {
                cbCapTmp = 2048;
                // On success, FPBuffer holds the image and CapTmp holds cbCapTmp bytes of
                // template.
                int ret = zkfp2.AcquireFingerprint(mDevHandle, FPBuffer, CapTmp, ref cbCapTmp);
                if (ret == zkfp.ZKFP_ERR_OK)
                {
                    Invoke(new Action(() => { Message m = Message.Create(FormHandle, MESSAGE_CAPTURED_OK, IntPtr.Zero, IntPtr.Zero); DefWndProc(ref m); })); // user32 SendMessage has no Linux counterpart; Invoke waits the same way
                }
                Thread.Sleep(200);
            }
        }
        /// <summary>
        /// 注册指纹 写指纹到数据库表
        /// </summary>
        /// <param name="finger">finger为指纹模板，存储二进制数据形式，存储到sqlte 的数据库要将 指纹转换为base64文本进行存储。 </param>
        /// <param name="id">id 为系统内置的自动编号的唯一标识。</param>
        /// <param name="userid">userid 为指纹所属的用户ID。</param>
        /// <param name="fingerindex">fingerindex为手指的索引，进入存     储在SQLite数据库的finger表中，以便识别指纹时，自动识别出指纹的归属、以及手指。 </param>
        private void InsertFingerToDB(byte[] finger, int id, int userid, int fingerindex)
        {

            // Load creates the file when the local database is on, so a missing file means
            // nothing is saved.
            if (!File.Exists(dataBasePath))
            {

                return;
            }
            try
            {
                string connStr = string.Format("Data Source={0};password={1}", dataBasePath, "CHANGE_ME_DB_PASSWORD");//如果有密码就是这样表示
                // Encodes the whole array and not just the merged length; a 2048-byte buffer gives
                // 2732 characters.
                string fingerBase64 = Convert.ToBase64String(finger);//存储到数据库需要把 “指纹”转成base64文本形
                SQLiteConnection sqlconn = new SQLiteConnection(connStr);

                sqlconn.Open();

                SQLiteCommand cmd = sqlconn.CreateCommand();

                // The explicit id keeps the row key equal to the fid used in the cache; inserting
                // an id that already exists breaks the primary key and ends in the message box
                // below.
                cmd.CommandText = "insert into finger(id, userid,fingerindex,template_10) values(@id, @userid,@fingerindex,@template)";
                cmd.Parameters.Add(new SQLiteParameter("id", id));
                cmd.Parameters.Add(new SQLiteParameter("userid", userid));
                cmd.Parameters.Add(new SQLiteParameter("fingerindex", fingerindex));
                cmd.Parameters.Add(new SQLiteParameter("template", fingerBase64));

                cmd.ExecuteNonQuery();
                sqlconn.Close();

            }
            catch (SQLiteException Error)
            {
                MessageBox.Show(Error.Message + " \n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);
            }
            catch (ArgumentException Error)
            {
                MessageBox.Show(Error.Message + " \n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);

            }
            catch (Exception Error)
            {
                MessageBox.Show(Error.Message + "\n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);

            }

        }

        /// <summary>
        /// Looks up the row whose id equals the fid returned by DBIdentify, fills the labels and
        /// photo, and sets userid and fingerBase64 so the login button can return OK.
        /// </summary>
        public void ShowUserInfo(int id, byte[] finger)
        {
            try
            {
                string connStr = string.Format("Data Source={0};password={1}", dataBasePath, "CHANGE_ME_DB_PASSWORD");//如果有密码就是这样表示
                SQLiteConnection sqlconn = new SQLiteConnection(connStr);

                sqlconn.Open();
                SQLiteCommand cmd = sqlconn.CreateCommand();
                cmd.CommandText = "select userid,username,userpic,fingerindex,template_10 from finger where id=@id;";
                cmd.Parameters.Add(new SQLiteParameter("id", id));
                SQLiteDataReader dr = cmd.ExecuteReader();
                // If no row has that id, the labels and result fields stay as they were cleared at
                // the start of the capture.
                if (dr.Read())
                {
                    if (!dr.IsDBNull(0))
                    {
                        this.userid = dr.GetInt32(0).ToString();
                    }
                    lbl_id.Text = dr.GetInt32(0).ToString();  //注意 dr.GetInt32(0) 中的 “0” 必须是 字段userid；若填写为“1”、“2”，则报错
                    // The result is the live capture template, not the stored one.
                    fingerBase64 = Convert.ToBase64String(finger);
                    if (!dr.IsDBNull(1))
                    {
                        lbl_name.Text = dr.GetString(1);
                    }
                    if (!dr.IsDBNull(2))
                    {
                        // userpic is a base64-encoded image; decoding or image errors are ignored,
                        // and the previous picture stays.
                        string userpic = dr.GetString(2);
                        try
                        {
                            byte[] imgByte = Convert.FromBase64String(userpic);
                            MemoryStream stream = new MemoryStream(imgByte, 0, imgByte.Length);
                            pic_userimg.Image = Image.FromStream(stream);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                dr.Close();
                sqlconn.Close();

            }
            catch (SQLiteException Error)
            {
                MessageBox.Show(Error.Message + " \n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);
            }
            catch (ArgumentException Error)
            {
                MessageBox.Show(Error.Message + " \n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);

            }
            catch (Exception Error)
            {
                MessageBox.Show(Error.Message + "\n\n" + Error.Source + "\n\n" + Error.StackTrace + "\n\n" + Error.Data);

            }

        }
        /// <summary>
        /// Runs on the UI thread because the capture thread sends the message to the form's handle;
        /// every other message falls through to the base class.
        /// </summary>
        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case MESSAGE_CAPTURED_OK:
                    {
                        // Earlier results are cleared for every capture, so a failed press never
                        // leaves an old user or template for the login button.
                        userid = "";
                        fingerBase64 = "";
                        MemoryStream ms = new MemoryStream();
                        // FPBuffer is written into the stream as a bitmap, so the captured image
                        // can be shown for every press in both modes.
                        BitmapFormat.GetBitmap(FPBuffer, mfpWidth, mfpHeight, ref ms);
                        Bitmap bmp = new Bitmap(ms);

                        pic_finger.Image = bmp;
                        if (IsRegister)
                        {
                            //Register
                            int ret1 = zkfp.ZKFP_ERR_OK;
                            int fid1 = 0, score1 = 0;
                            // Refuses a finger that is already in the cache: one saved in the
                            // file or merged earlier in the same session.
                            ret1 = zkfp2.DBIdentify(mDBHandle, CapTmp, ref fid1, ref score1);
                            if (zkfp.ZKFP_ERR_OK == ret1)
                            {
                                statusBar1.Panels[0].Text = "这个手指已经注册 " + fid1 + "!";
                                return;
                            }

                            // Each press after the first must match the one before it; a score of
                            // 0 or below counts as a different finger, and the press is dropped
                            // without changing RegisterCount.
                            if (RegisterCount > 0 && zkfp2.DBMatch(mDBHandle, CapTmp, RegTmps[RegisterCount - 1]) <= 0)
                            {
                                statusBar1.Panels[0].Text = "注册时，请按下同一个手指3次.";
                                return;
                            }

                            Array.Copy(CapTmp, RegTmps[RegisterCount], cbCapTmp);
                            String strBase64 = zkfp2.BlobToBase64(CapTmp, cbCapTmp);
                            byte[] blob = zkfp2.Base64ToBlob(strBase64);
                            RegisterCount++;
                            // The count is reset before the merge, so a new round of three presses
                            // starts whether the merge succeeds or not.
                            if (RegisterCount >= REGISTER_FINGER_COUNT)
                            {
                                RegisterCount = 0;
                                // The three slots are merged into RegTmp, which is added to the
                                // cache under the next fid, so the same finger is refused later in
                                // this session.
                                if (zkfp.ZKFP_ERR_OK == (ret1 = zkfp2.DBMerge(mDBHandle, RegTmps[0],
                                    RegTmps[1], RegTmps[2], RegTmp, ref cbRegTmp)))
                                {
                                    if (zkfp.ZKFP_ERR_OK == (ret1 = zkfp2.DBAdd(mDBHandle, iFidTemplateNum, RegTmp)))
                                    {
                                        if (IsRegisterLocalDB)
                                        {
                                            // The row is saved with userid 1 and fingerindex 1 and
                                            // under the same fid as in the cache.
                                            InsertFingerToDB(RegTmp, iFidTemplateNum, 1, 1);
                                        }
                                        // In register mode the merged template is what the dialog
                                        // returns; iFidTemplateNum then moves on, ready for
                                        // another finger.
                                        fingerBase64 = Convert.ToBase64String(RegTmp);
                                        iFidTemplateNum++;
                                        statusBar1.Panels[0].Text = "指纹识别完成，请执行注册!";
                                        return;
                                    }
                                }
                                // A failed merge or add clears the result, so the login button
                                // returns Cancel.
                                statusBar1.Panels[0].Text = "指纹识别失败，错误码:" + ret1;
                                fingerBase64 = "";
                                return;
                            }
                            else
                            {
                                statusBar1.Panels[0].Text = "您还需要按下" + (REGISTER_FINGER_COUNT - RegisterCount) + " 次手指!";
                                return;
                            }
                        }
                        else
                        {
                            // iFidTemplateNum stays at 1 when no stored row was loaded. The raw
                            // capture is then returned with an empty userid, so the caller can
                            // identify it elsewhere.
                            if (iFidTemplateNum <= 1)
                            {
                                statusBar1.Panels[0].Text = "指纹库为空,需进入服务器后台识别!";
                                fingerBase64 = Convert.ToBase64String(CapTmp);
                                userid = "";
                                return;
                            }
                            if (bIdentify)
                            {
                                //Identify
                                int ret1 = zkfp.ZKFP_ERR_OK;
                                int fid1 = 0, score1 = 0;
                                // A 1:N search of the whole cache; fid1 is the SQLite row id of
                                // the best match.
                                ret1 = zkfp2.DBIdentify(mDBHandle, CapTmp, ref fid1, ref score1);
                                if (zkfp.ZKFP_ERR_OK == ret1)
                                {
                                    statusBar1.Panels[0].Text = "指纹识别成功, fid= " + fid1 + ",准确率:" + score1 + "!";
                                    ShowUserInfo(fid1, CapTmp);
                                    return;
                                }

                                statusBar1.Panels[0].Text = "指纹识别失败, 错误码: " + ret1;
                                userid = "";
                                return;
                            }
                            else
                            {
                                // A 1:1 match against the last merged template; DBMatch returns a
                                // score, and 0 or below means no match.
                                int score1 = zkfp2.DBMatch(mDBHandle, CapTmp, RegTmp);
                                if (0 < score1)
                                {
                                    statusBar1.Panels[0].Text = "指纹匹配成功, 准确率:" + score1 + "!";
                                    return;
                                }
                                statusBar1.Panels[0].Text = "指纹匹配失败, 错误码= " + score1;
                                return;
                            }
                        }
                    }
                default:
                    base.DefWndProc(ref m);
                    return;
            }
        }


        private void FingerIdentifyFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops the capture loop and then waits 1 s, well over the 200 ms poll, so the thread
            // is out of AcquireFingerprint before the device is closed. The device is closed and
            // the cache freed before the SDK is terminated.
            bIsTimeToDie = true;
            RegisterCount = 0;
            Thread.Sleep(1000);
            zkfp2.CloseDevice(mDevHandle);
            zkfp2.DBFree(mDBHandle);
            zkfp2.Terminate();
        }

        /// <summary>
        /// Any held template gives OK, in either mode. In login mode userid may be empty when the
        /// cache was empty or the matched row was not found. With no template, the result is
        /// cleared and Cancel is returned.
        /// </summary>
        private void btn_login_Click(object sender, EventArgs e)
        {
            if (!IsRegister && userid != "" && fingerBase64 != "")
            {
                base.DialogResult = DialogResult.OK;
            }
            else if (!IsRegister && fingerBase64 != "")
            {
                base.DialogResult = DialogResult.OK;
            }
            else if (IsRegister && fingerBase64 != "")
            {
                base.DialogResult = DialogResult.OK;
            }
            else
            {
                fingerBase64 = "";
                base.DialogResult = DialogResult.Cancel;
            }
            this.Close();
        }

        /// <summary>
        /// Close without setting a result, so a modal caller gets Cancel; fingerBase64 keeps
        /// whatever the last capture left.
        /// </summary>
        private void btn_exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }



        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.statusbar0 = new System.Windows.Forms.StatusBarPanel();
            this.pic_finger = new System.Windows.Forms.PictureBox();
            this.lbl_name = new System.Windows.Forms.Label();
            this.label00 = new System.Windows.Forms.Label();
            this.lbl_id = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pic_userimg = new System.Windows.Forms.PictureBox();
            this.btn_login = new System.Windows.Forms.Button();
            this.btn_exit = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.statusbar0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_finger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_userimg)).BeginInit();
            this.SuspendLayout();
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 310);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusbar0});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(422, 24);
            this.statusBar1.TabIndex = 23;
            // 
            // statusbar0
            // 
            this.statusbar0.Name = "statusbar0";
            this.statusbar0.Text = "Status:";
            this.statusbar0.Width = 450;
            // 
            // pic_finger
            // 
            this.pic_finger.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.pic_finger.Dock = System.Windows.Forms.DockStyle.Left;
            this.pic_finger.Location = new System.Drawing.Point(0, 0);
            this.pic_finger.Name = "pic_finger";
            this.pic_finger.Size = new System.Drawing.Size(239, 310);
            this.pic_finger.TabIndex = 24;
            this.pic_finger.TabStop = false;
            // 
            // lbl_name
            // 
            this.lbl_name.Location = new System.Drawing.Point(271, 79);
            this.lbl_name.Name = "lbl_name";
            this.lbl_name.Size = new System.Drawing.Size(133, 23);
            this.lbl_name.TabIndex = 28;
            this.lbl_name.Text = "ID：";
            // 
            // label00
            // 
            this.label00.AutoSize = true;
            this.label00.Location = new System.Drawing.Point(271, 67);
            this.label00.Name = "label00";
            this.label00.Size = new System.Drawing.Size(53, 12);
            this.label00.TabIndex = 27;
            this.label00.Text = "用户名：";
            // 
            // lbl_id
            // 
            this.lbl_id.Location = new System.Drawing.Point(271, 33);
            this.lbl_id.Name = "lbl_id";
            this.lbl_id.Size = new System.Drawing.Size(133, 25);
            this.lbl_id.TabIndex = 26;
            this.lbl_id.Text = "ID：";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(271, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 25;
            this.label1.Text = "用户ID：";
            // 
            // pic_userimg
            // 
            this.pic_userimg.Location = new System.Drawing.Point(254, 122);
            this.pic_userimg.Name = "pic_userimg";
            this.pic_userimg.Size = new System.Drawing.Size(150, 138);
            this.pic_userimg.TabIndex = 29;
            this.pic_userimg.TabStop = false;
            // 
            // btn_login
            // 
            this.btn_login.Location = new System.Drawing.Point(254, 268);
            this.btn_login.Name = "btn_login";
            this.btn_login.Size = new System.Drawing.Size(70, 32);
            this.btn_login.TabIndex = 30;
            this.btn_login.Text = "登录";
            this.btn_login.UseVisualStyleBackColor = true;
            this.btn_login.Click += new System.EventHandler(this.btn_login_Click);
            // 
            // btn_exit
            // 
            this.btn_exit.Location = new System.Drawing.Point(334, 268);
            this.btn_exit.Name = "btn_exit";
            this.btn_exit.Size = new System.Drawing.Size(70, 32);
            this.btn_exit.TabIndex = 31;
            this.btn_exit.Text = "退出";
            this.btn_exit.UseVisualStyleBackColor = true;
            this.btn_exit.Click += new System.EventHandler(this.btn_exit_Click);
            // 
            // FingerIdentifyFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(422, 334);
            this.Controls.Add(this.btn_exit);
            this.Controls.Add(this.btn_login);
            this.Controls.Add(this.lbl_name);
            this.Controls.Add(this.label00);
            this.Controls.Add(this.lbl_id);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pic_userimg);
            this.Controls.Add(this.pic_finger);
            this.Controls.Add(this.statusBar1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FingerIdentifyFrm";
            this.Text = "指纹识别系统";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FingerIdentifyFrm_FormClosing);
            this.Load += new System.EventHandler(this.FingerIdentifyFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.statusbar0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_finger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_userimg)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
