/*
 * Runs a login dialog with two modes: a username, password and captcha form, and a QR code that is
 * fetched on demand and polled by a background thread once per second. Both modes post JSON to the
 * server's login endpoint and, on success, store Token and PiKey and set DialogResult to OK.
 * Worker threads reach the controls only through MyInvoke. The QR state (_qrCodeId, _ewm, _ewmYxq,
 * _isSetGqEwm, _isStartEwm) is shared by the request thread, the polling thread and the 200 ms UI
 * timer, which also animates the loading message and marks an expired code.
 */
using Code;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using UtilityTool;

using CrawlerLib;

using System.Net;

using System.Threading;
using System.Management;

namespace Setup
{
    public partial class Frmlogin : Form
    {
        public Frmlogin()
        {
            InitializeComponent();
            // The captcha image is first downloaded on Shown, after the form is displayed, rather
            // than in the constructor.
            this.Shown += Frmlogin_Shown;
            // The same cookie container is used for the captcha download and the password Login
            // request; the QR requests pass null instead.
            cookies = new CookieContainer();
            _serverUrl = Properties.ResourcesConfig.DownLoadPath;
            // Polling starts at once, but CheckQrCodeLogin does nothing until a QR code id has
            // been received.
            InitTimer();
        }

        private CookieContainer cookies = null;

        private string _serverUrl = string.Empty;

        /// <summary>
        /// Machine identifier sent with login requests; SetMac fills it the first time it is needed
        /// and later calls reuse it.
        /// </summary>
        private string _mac = "";

        /// <summary>
        /// Loop flag for the polling thread; Dispose clears it to end the loop.
        /// </summary>
        private bool _isRunTimer = false;

        private Thread _threadTimer = null;

        private void InitTimer()
        {
            _isRunTimer = true;
            _threadTimer = new Thread(ProcessTimer);
            _threadTimer.IsBackground = true;
            _threadTimer.Start();
        }

        private void ProcessTimer()
        {
            // Because the polling thread is a background thread, it also ends when the process
            // exits.
            while(_isRunTimer)
            {
                try
                {
                    CheckQrCodeLogin();
                }
                catch (Exception)
                {
                    // A failed check is retried on the next pass.
                }
                Thread.Sleep(1000);
            }
        }

        private void Frmlogin_Shown(object sender, EventArgs e)
        {
            RefreshYzm();
        }

        private void RefreshYzm()
        {
            HttpGetClient httpGetClient = new HttpGetClient(cookies);
            // Ticks are appended as a query value so each request has a distinct URL.
            string url = HttpHelper.UrlCombine(_serverUrl, "/login_code_image.aspx?rn=" + DateTime.Now.Ticks.ToString());
            var stream = httpGetClient.DownloadStream(url);
            Image img = Image.FromStream(stream);
            // The previous image is disposed only after the new one is assigned, so the picture
            // box never holds a disposed image.
            Image old = picYzm.Image;
            picYzm.Image = img;
            if (old != null)
            {
                old.Dispose();
            }
        }

        /// <summary>
        /// Taken from the server's token on a successful password or QR login, before DialogResult
        /// becomes OK.
        /// </summary>
        public string Token { get; set; }

        public string PiKey { get; set; }

        /// <summary>
        /// Id of the current QR code; while it is empty, polling stays idle.
        /// </summary>
        private string _qrCodeId = "";

        private Image _ewm = null;

        /// <summary>
        /// Expiry of the current QR code, set to one minute after it was received.
        /// </summary>
        private DateTime _ewmYxq = DateTime.Now;

        /// <summary>
        /// True while no valid QR code is shown, both initially and after the timer marks one
        /// expired; RefreshQrCode requests a new code only in this state.
        /// </summary>
        private bool _isSetGqEwm = true;

        /// <summary>
        /// Set while a QR request is in progress so that RefreshQrCodeAsync does not start another.
        /// </summary>
        private bool _isStartEwm = false;

        public void RefreshQrCode()
        {
            if (_isSetGqEwm)
            {
                _isStartEwm = true;
                try
                {
                    string url = HttpHelper.UrlCombine(_serverUrl, "wps_api/login.aspx");
                    SetMac();
                    var arg = new { appName = "WPS", mac = _mac, trancode = "GetLoginQrcode" };
                    string argJson = JsonConvert.SerializeObject(arg);
                    var resultJson = HttpHelper.PostHtml(url, argJson, System.Text.Encoding.UTF8, null, null, true, 60);
                    var resultObj = JsonConvert.DeserializeObject<ResultModel<QrCodeModel>>(resultJson);
                    if (resultObj.success)
                    {
                        string base64 = resultObj.data.base64;
                        // Strips a data-URI prefix such as "data:image/png;base64," and keeps only
                        // the Base64 payload.
                        if (base64.Contains(","))
                        {
                            base64 = base64.Substring(base64.IndexOf(",") + 1);
                        }

                        _ewm = ToImage(base64);
                        // Both the UI timer and CheckQrCodeLogin compare against this one-minute
                        // expiry.
                        _ewmYxq = DateTime.Now.AddMinutes(1);
                        _isSetGqEwm = false;
                        // This runs on a worker thread, so the picture box is updated through
                        // MyInvoke.
                        MyInvoke(new MyAction(() => {
                            picEwm.Image = _ewm;
                        }));
                        // The id is stored after the image and expiry are set, so polling starts
                        // only for a fully prepared code.
                        _qrCodeId = resultObj.data.id;
                    }
                }
                catch (Exception)
                {
                }

                // Cleared even after a failure so that a later click can retry; a failed request
                // leaves _isSetGqEwm true.
                _isStartEwm = false;
            }
        }
        public void CheckQrCodeLogin()
        {
            if (!string.IsNullOrEmpty(_qrCodeId))
            {
                // Polling stops once the code expires; the old id stays set but is ignored until a
                // new code resets the expiry.
                if (_ewmYxq > DateTime.Now)// 过期时间没过
                {
                    string qrCodeId = _qrCodeId;
                    string url = HttpHelper.UrlCombine(_serverUrl, "wps_api/login.aspx");
                    var arg = new { qrCodeId = qrCodeId, trancode = "CheckQrCodeLogin" };
                    string argJson = JsonConvert.SerializeObject(arg);
                    var resultJson = HttpHelper.PostHtml(url, argJson, System.Text.Encoding.UTF8, null, null, true, 60);
                    var resultObj = JsonConvert.DeserializeObject<ResultModel<LoginUserModel>>(resultJson);
                    if (resultObj.success)
                    {
                        // success alone does not close the dialog; isLogin must also be true,
                        // otherwise the next pass checks again.
                        if (resultObj.data.isLogin)
                        {
                            this.Token = resultObj.data.token;
                            this.PiKey = resultObj.data.prKey;

                            // Setting DialogResult on a modal form closes it with OK.
                            MyInvoke(new MyAction(() => {
                                this.DialogResult = DialogResult.OK;
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new bitmap of the same size: the original drawn under a half-transparent black
        /// layer, with the text centred in white over a black shadow offset by 2 pixels; returns
        /// null if drawing throws.
        /// </summary>
        public static Image AddTransparentOverlayAndText(Image originalImage, string overlayText)
        {
            try
            {
                Bitmap watermarkedImage = new Bitmap(
              originalImage.Width,
              originalImage.Height);

                using (Graphics g = Graphics.FromImage(watermarkedImage))
                {
                    // 设置高质量绘图选项
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                    // 绘制原始图片
                    g.DrawImage(originalImage, 0, 0);

                    // 添加半透明黑色遮罩
                    using (Brush overlayBrush = new System.Drawing.SolidBrush(Color.FromArgb(128, 0, 0, 0)))
                    {
                        g.FillRectangle(overlayBrush, 0, 0,
                            watermarkedImage.Width,
                            watermarkedImage.Height);
                    }

                    // 添加文字

                    Font font = new Font("Microsoft YaHei", 24, FontStyle.Bold);
                    Brush textBrush = Brushes.White;

                    SizeF textSize = g.MeasureString(overlayText, font);
                    // For example, a 200-pixel-wide image and text measured at 150 pixels give x =
                    // (200 - 150) / 2 = 25.
                    float x = (watermarkedImage.Width - textSize.Width) / 2;
                    float y = (watermarkedImage.Height - textSize.Height) / 2;

                    // 添加文字阴影
                    Brush shadowBrush = new System.Drawing.SolidBrush(Color.FromArgb(192, 0, 0, 0));
                    g.DrawString(overlayText, font, shadowBrush, x + 2, y + 2);

                    // 绘制文字
                    g.DrawString(overlayText, font, textBrush, x, y);
                    font.Dispose();
                    shadowBrush.Dispose();

                    return watermarkedImage;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        public void RefreshQrCodeAsync()
        {
            // Skips starting a thread while a request is already running.
            if (!_isStartEwm)
            {
                Thread thread = new Thread(RefreshQrCode);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {

        }

        private void transparentPanel1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Switches to password login by showing its panel and background image.
        /// </summary>
        private void btnMmdl_Click(object sender, EventArgs e)
        {
            this.pictureBox1.Image = Properties.Resources.login1;
            pnlPwd.Visible = true;
            pnlSmdl.Visible = false;
        }

        private void btnSmdl_Click(object sender, EventArgs e)
        {
            pnlPwd.Visible = false;
            pnlSmdl.Visible = true;
            this.pictureBox1.Image = Properties.Resources.login2;
            // Only the first switch to QR login requests a code; after that, a new code is
            // requested by clicking the expired picture.
            if (_ewm == null)
            {
                RefreshQrCodeAsync();
            }
        }

        /// <summary>
        /// Concatenates the first processor's processorID with the volume serial number of drive
        /// C:; either part stays empty if it is not found.
        /// </summary>
        public static string GetMachineIdentifier()
        {
            string processorId = string.Empty;
            string volumeSerialNumber = string.Empty;

            // 获取CPU序列号
            ManagementClass cpuClass = new ManagementClass("win32_processor");
            ManagementObjectCollection cpuCollection = cpuClass.GetInstances();
            foreach (ManagementObject managementObject in cpuCollection)
            {
                processorId = managementObject.Properties["processorID"].Value.ToString();
                break; // 只需要第一个CPU的ID
            }

            // 获取磁盘序列号
            ManagementClass diskClass = new ManagementClass("win32_logicaldisk");
            ManagementObjectCollection diskCollection = diskClass.GetInstances();
            foreach (ManagementObject managementObject in diskCollection)
            {
                if (managementObject["DeviceID"].ToString() == "C:") // 检查盘符是否为C盘
                {
                    volumeSerialNumber = managementObject["VolumeSerialNumber"].ToString();
                    break; // 已经找到了C盘的序列号
                }
            }

            // 组合CPU ID和磁盘序列号，以获取唯一标识符
            return processorId + volumeSerialNumber;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            string username = this.txtUser.Text.Trim();
            // Unlike the username, the password is not trimmed, so any spaces in it are sent as
            // typed.
            string pwd = this.txtPwd.Text;
            string code = this.txtYzm.Text;
            if (string.IsNullOrEmpty(username))
            {
                this.txtUser.Focus();
                MessageBox.Show(this, "请输入用户名", this.Text, MessageBoxButtons.OK);
            }
            else if (string.IsNullOrEmpty(pwd))
            {
                this.txtPwd.Focus();
                MessageBox.Show(this, "请输入密码", this.Text, MessageBoxButtons.OK);
            }
            else if (string.IsNullOrEmpty(code))
            {
                this.txtYzm.Focus();
                MessageBox.Show(this, "请输入验证码", this.Text, MessageBoxButtons.OK);
            }
            else
            {
                // Stays disabled until Login finishes; each outcome of Login, whether success,
                // failure or exception, re-enables it on the UI thread.
                this.btnLogin.Enabled = false;
                Thread thread = new Thread(() => {
                    this.Login(username, pwd, code);
                });
                thread.IsBackground = true;
                thread.Start();
            }
        }
        /// <summary>
        /// Runs the action on the UI thread, synchronously via Invoke when called from another
        /// thread; any exception, including one thrown by the action, is swallowed.
        /// </summary>
        public void MyInvoke(MyAction action)
        {
            try
            {
                if (action != null)
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(action);
                    }
                    else
                    {
                        action();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public static Image ToImage(string base64)
        {
            // The memory stream is left open because an image loaded by Image.FromStream needs its
            // source stream for its whole lifetime.
            byte[] arr = Convert.FromBase64String(base64);
            MemoryStream ms = new MemoryStream(arr, 0, arr.Length);
            return Image.FromStream(ms);
        }

        private void SetMac()
        {
            // WMI is queried only while _mac is empty, so an empty identifier is looked up again
            // on the next call.
            if (string.IsNullOrEmpty(_mac))
            {
                _mac = GetMachineIdentifier();
            }
        }

        private void Login(string username, string pwd, string code)
        {
            // Any non-empty _msg makes the UI timer show it with animated dots; here it is a
            // single space, so only the dots appear while the request runs.
            _msg = " ";

            try
            {
                string url = HttpHelper.UrlCombine(_serverUrl, "wps_api/login.aspx");

                SetMac();
                var arg = new { username = username, password = pwd, code = code, mac = _mac, trancode = "Login" };
                string argJson = JsonConvert.SerializeObject(arg);
                var resultJson = HttpHelper.PostHtml(url, argJson, System.Text.Encoding.UTF8, cookies, null, true, 60);
                var resultObj = JsonConvert.DeserializeObject<ResultModel<LoginUserModel>>(resultJson);
                // Cleared as soon as the response arrives, so the next tick hides the label.
                _msg = "";
                if (resultObj.success)
                {
                    MyInvoke(new MyAction(() => {
                        this.Token = resultObj.data.token;
                        this.PiKey = resultObj.data.prKey;
                        this.btnLogin.Enabled = true;
                        this.DialogResult = DialogResult.OK;
                    })) ;
                }
                else
                {
                    MyInvoke(new MyAction(() => {
                        this.btnLogin.Enabled = true;
                        MessageBox.Show(this, resultObj.msg, this.Text, MessageBoxButtons.OK);
                        // After a failed login a fresh captcha is fetched; this also runs on the
                        // UI thread inside the invoked action.
                        RefreshYzm();
                    }));
                }
            }
            catch (Exception ex)
            {
                _msg = "";
                MyInvoke(new MyAction(() => {
                    this.btnLogin.Enabled = true;
                    MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK);
                }));
            }
        }


        private void picYzm_Click(object sender, EventArgs e)
        {
            RefreshYzm();
        }

        private string _msg = "";

        private string _loadMsg = "";

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_msg))
            {
                this.lblMsg.Text = "";
                this.lblMsg.Visible = false;
            }
            else
            {
                // Cycles the dots from one to four: ".", "..", "...", "....", then back to ".".
                if (_loadMsg.Length > 3)
                {
                    _loadMsg = ".";
                }
                else
                {
                    _loadMsg += ".";
                }
                this.lblMsg.Visible = true;
                this.lblMsg.Text = _msg + _loadMsg;
            }

            // Once the expiry passes, the shown code is replaced by a darkened copy with a refresh
            // prompt, and _isSetGqEwm lets the next click request a new code.
            if (_ewm != null)
            {
                if (!_isSetGqEwm)
                {
                    if (_ewmYxq < DateTime.Now)
                    {
                        var img = AddTransparentOverlayAndText(_ewm, "刷新二维码");
                        this.picEwm.Image = img;
                        // The old image is disposed only after picEwm shows the new one; if the
                        // overlay returns null, the box and _ewm both become empty, so switching
                        // to QR login requests a code again.
                        _ewm.Dispose();
                        _ewm = img;
                        _isSetGqEwm = true;
                    }
                }
            }
        }

        private void picEwm_Click(object sender, EventArgs e)
        {
            // RefreshQrCode ignores the click until the current code has been marked expired.
            RefreshQrCodeAsync();
        }
    }
}
