/*
 * Drives the login dialog end to end against the LoginServer program, run as a separate mono
 * process. LoginServerProcess is a class fixture shared by every test in LoginTests; it gathers
 * the server's printed lines so that a test can read the captcha code, QR id and token the server
 * issued. LoginDialog runs Frmlogin modally on its own STA thread and works it by control name,
 * through Invoke and reflection, the way a user would click and type. Parallel runs are turned off
 * for the assembly because the tests share one server, its line queue and the static
 * Control.CheckForIllegalCrossThreadCalls.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Setup.Tests
{
    /// <summary>
    /// The login stand-in (stubs/LoginServer), started on the port that DownLoadPath names; its
    /// printed lines tell the captcha codes, QR codes and logins it issued.
    /// </summary>
    public sealed class LoginServerProcess : IDisposable
    {
        private readonly Process _process;

        /// <summary>
        /// Filled on the process's output-reading thread and emptied by Next and Clear on the test
        /// thread; the blocking collection makes that hand-off thread-safe.
        /// </summary>
        private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();

        public LoginServerProcess()
        {
            // Takes the port from the configured login address, so that the dialog, which the
            // tests point back at DownLoadPath, reaches this process.
            string port = new Uri(Properties.ResourcesConfig.DownLoadPath).Port.ToString();
            _process = Process.Start(new ProcessStartInfo("mono", "LoginServer.exe " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            });
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) _lines.Add(e.Data); };
            _process.BeginOutputReadLine();
            // Blocks until the server prints its listening line, so no test sends a request before
            // it accepts them; throws TimeoutException if that line never comes.
            Next("listening");
        }

        /// <summary>The words of the next printed line that starts with kind.</summary>
        public string[] Next(string kind)
        {
            string line;
            // Lines of other kinds are taken and dropped while searching, so a caller must ask for
            // kinds in the order the server prints them. For example, "login admin mac=M token=T
            // prKey=K" gives [login, admin, mac=M, token=T, prKey=K].
            while (_lines.TryTake(out line, Wait.Timeout))
            {
                // The added space makes kind match a whole first word, so Next("login") passes
                // over a qrlogin line.
                if (line.StartsWith(kind + " "))
                {
                    return line.Split(' ');
                }
            }
            throw new TimeoutException("no line " + kind);
        }

        /// <summary>Drops the lines printed for earlier tests.</summary>
        public void Clear()
        {
            string line;
            while (_lines.TryTake(out line))
            {
            }
        }

        public void Dispose()
        {
            // Waits after Kill so that the process has really ended by the time the fixture is
            // disposed.
            _process.Kill();
            _process.WaitForExit();
        }
    }

    /// <summary>
    /// Frmlogin shown as a dialog the way Program.Main shows it, on a UI thread of its own.
    /// </summary>
    public sealed class LoginDialog : IDisposable
    {
        public readonly Frmlogin Form;

        private readonly Thread _thread;

        private DialogResult _result;

        public LoginDialog()
        {
            // Set from Shown, so the constructor returns only once the form is on screen and has
            // the handle that Invoke and BeginInvoke need.
            ManualResetEventSlim shown = new ManualResetEventSlim();
            Frmlogin form = null;
            _thread = new Thread(() =>
            {
                // form is assigned on the dialog's thread; the wait on shown orders that write
                // before Form = form reads it.
                using (form = new Frmlogin())
                {
                    form.Shown += (s, e) => shown.Set();
                    // ShowDialog runs this thread's message loop and returns only when the dialog
                    // closes; Result reads the value it returns.
                    _result = form.ShowDialog();
                }
            });
            // Windows Forms needs its UI thread in a single-threaded apartment.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            Assert.True(shown.Wait(Wait.Timeout));
            Form = form;
        }

        public T Ui<T>(Func<T> func)
        {
            // Runs func on the dialog's UI thread and waits for its result, so controls are only
            // touched on that thread.
            return (T)Form.Invoke(func);
        }

        public T Find<T>(string name) where T : Control
        {
            // Searches nested controls too; Single throws unless exactly one control has this
            // name.
            return Ui(() => (T)Form.Controls.Find(name, true).Single());
        }

        public void Type(string name, string text)
        {
            // Find calls Ui again from inside Ui; Invoke on the UI thread itself runs the delegate
            // at once, so the nesting cannot deadlock.
            Ui(() => Find<TextBox>(name).Text = text);
        }

        /// <summary>Raises the control's Click without waiting, since a handler may show a modal box.</summary>
        public void Click(string name)
        {
            Control control = Find<Control>(name);
            // OnClick is protected, so it is reached by reflection; this raises Click on controls
            // such as PictureBox, which have no PerformClick.
            MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            // BeginInvoke queues the click and returns at once, whereas Invoke would block the
            // test until a message box shown by the handler was closed.
            Form.BeginInvoke(new Action(() => onClick.Invoke(control, new object[] { EventArgs.Empty })));
        }

        /// <summary>Closes the message box the dialog shows and returns its text (Mono's MessageBoxForm).</summary>
        public string CloseMessageBox()
        {
            Form box = null;
            // Polls the open forms on the UI thread until the message box appears, matching it by
            // Mono's type name.
            Wait.For(() => (box = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"))) != null);
            // msgbox_text is a private field of Mono's MessageBoxForm.
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            // Closing the box lets the handler that showed it continue; the 0 is returned only
            // because Ui takes a Func.
            Ui(() => { box.Close(); return 0; });
            return text;
        }

        public void SetField(string name, object value)
        {
            // Writes a private Frmlogin field; the tests use it to point the dialog at another
            // server address or to move the QR expiry time.
            typeof(Frmlogin).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value);
        }

        public DialogResult Result()
        {
            // Once the thread has ended, _result has been written; if the dialog is still open
            // after the timeout, the assertion fails.
            Assert.True(_thread.Join(Wait.Timeout), "the dialog did not close");
            return _result;
        }

        /// <summary>Closes the dialog; disposing it ends its QR poller.</summary>
        public void Dispose()
        {
            // Skips the close when a test has already seen the dialog close.
            if (_thread.IsAlive)
            {
                Form.BeginInvoke(new Action(Form.Close));
                _thread.Join(Wait.Timeout);
            }
            // Fails the test if the form's _threadTimer thread is still running once the timeout
            // has passed.
            Assert.True(((Thread)typeof(Frmlogin).GetField("_threadTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form)).Join(Wait.Timeout));
        }
    }

    public class LoginTests : IClassFixture<LoginServerProcess>
    {
        private readonly LoginServerProcess _server;

        /// <summary>An address where no server listens.</summary>
        private static string DeadUrl()
        {
            // The port is read after Stop; it was free a moment ago and nothing listens on it now,
            // so a request to it is refused.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            free.Stop();
            return "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        }

        public LoginTests(LoginServerProcess server)
        {
            _server = server;
            // xUnit builds this class anew for each test, but every test shares the fixture, so
            // this empties its queue before each test.
            _server.Clear();
        }

        [Fact]
        public void PasswordLogin_WithTheNewestCaptcha_ReturnsTheIssuedToken()
        {
            using (LoginDialog dialog = new LoginDialog())
            {
                // The dialog fetches one captcha when it opens; that line is read and discarded.
                _server.Next("captcha");
                Assert.True(dialog.Ui(() => dialog.Find<Panel>("pnlPwd").Visible && !dialog.Find<Panel>("pnlSmdl").Visible));
                Assert.NotNull(dialog.Find<PictureBox>("picYzm").Image);

                // A click on the image fetches a new captcha, and the server keeps only the newest
                // code for each session, so typing the first code would be refused.
                dialog.Click("picYzm");
                // The printed line is "captcha CODE", so index 1 is the code.
                string code = _server.Next("captcha")[1];
                // The spaces around admin check that the user name is trimmed before it is sent,
                // since the server knows only admin without spaces.
                dialog.Type("txtUser", " admin ");
                dialog.Type("txtPwd", "admin123");
                dialog.Type("txtYzm", code);
                dialog.Click("btnLogin");

                // For "login admin mac=M token=T prKey=K", index 2 is the mac, 3 the token and 4
                // the key.
                string[] login = _server.Next("login");
                Assert.Equal(DialogResult.OK, dialog.Result());
                Assert.Equal("token=" + dialog.Form.Token, login[3]);
                Assert.Equal("prKey=" + dialog.Form.PiKey, login[4]);
                Assert.NotEqual("mac=", login[2]);
                // The mac the server logged must be non-empty and equal to the dialog's own
                // machine identifier.
                Assert.Equal("mac=" + Frmlogin.GetMachineIdentifier(), login[2]);
            }
        }

        [Fact]
        public void PasswordLogin_WithAnEmptyField_IsRefusedWithAMessage()
        {
            using (LoginDialog dialog = new LoginDialog())
            {
                // Each click made while the next field is still empty shows that field's message;
                // the checks run in the order user, password, captcha.
                dialog.Click("btnLogin");
                Assert.Equal("请输入用户名", dialog.CloseMessageBox());
                dialog.Type("txtUser", "admin");
                dialog.Click("btnLogin");
                Assert.Equal("请输入密码", dialog.CloseMessageBox());
                dialog.Type("txtPwd", "admin123");
                dialog.Click("btnLogin");
                Assert.Equal("请输入验证码", dialog.CloseMessageBox());
            }
        }

        [Fact]
        public void PasswordLogin_WithAWrongCode_ShowsTheServerMessageAndANewCaptcha()
        {
            using (LoginDialog dialog = new LoginDialog())
            {
                _server.Next("captcha");
                dialog.Type("txtUser", "admin");
                dialog.Type("txtPwd", "admin123");
                // The server can never issue 0000, because its captcha alphabet has no 0, so the
                // server refuses this code.
                dialog.Type("txtYzm", "0000");
                dialog.Click("btnLogin");

                Assert.Equal("验证码错误", dialog.CloseMessageBox());
                // After the refusal the dialog must fetch a new captcha, which shows up as a new
                // captcha line.
                _server.Next("captcha");
                Assert.True(dialog.Ui(() => dialog.Find<Panel>("btnLogin").Enabled));
            }
        }

        [Fact]
        public void PasswordLogin_WhenTheServerIsDown_ShowsTheFailureAndReenablesTheButton()
        {
            using (LoginDialog dialog = new LoginDialog())
            {
                // A port nobody listens on makes the login request fail without any reply from a
                // server.
                dialog.SetField("_serverUrl", DeadUrl());
                dialog.Type("txtUser", "admin");
                dialog.Type("txtPwd", "admin123");
                dialog.Type("txtYzm", "0000");
                dialog.Click("btnLogin");

                Assert.Equal("连接", dialog.CloseMessageBox());
                Assert.True(dialog.Ui(() => dialog.Find<Panel>("btnLogin").Enabled));
            }
        }

        [Fact]
        public void QrLogin_OnceTheCodeIsConfirmed_ReturnsThatLoginsToken()
        {
            // As under a debugger: a control touched off its UI thread throws.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (LoginDialog dialog = new LoginDialog())
                {
                    // While the server is down the fetch fails; a click on the code fetches again.
                    dialog.SetField("_serverUrl", DeadUrl());
                    dialog.Click("btnSmdl");
                    // Gives the failed fetch time to finish before the address is restored, so the
                    // next qrcode line comes from the click on picEwm.
                    Thread.Sleep(1000);
                    dialog.SetField("_serverUrl", Properties.ResourcesConfig.DownLoadPath);
                    dialog.Click("picEwm");
                    // The line is "qrcode ID mac=M confirm: URL", so qrcode[4] is the confirm
                    // address, which names user admin.
                    string[] qrcode = _server.Next("qrcode");
                    Assert.True(dialog.Ui(() => dialog.Find<Panel>("pnlSmdl").Visible && !dialog.Find<Panel>("pnlPwd").Visible));
                    Wait.For(() => dialog.Find<PictureBox>("picEwm").Image != null);
                    // Switches to password login while the code is pending; confirming the code
                    // below must still close the dialog, so polling goes on behind the password
                    // panel.
                    dialog.Click("btnMmdl");
                    Wait.For(() => dialog.Ui(() => dialog.Find<Panel>("pnlPwd").Visible && !dialog.Find<Panel>("pnlSmdl").Visible));

                    // Checks that fail while the server is down are tried again.
                    dialog.SetField("_serverUrl", DeadUrl());
                    // Checks made during this pause go to the dead address and fail, and the test
                    // expects polling to continue after them.
                    Thread.Sleep(2500);
                    dialog.SetField("_serverUrl", Properties.ResourcesConfig.DownLoadPath);
                    // Opening the confirm address plays the phone's part; the server then answers
                    // the next check with the login.
                    Assert.Equal("OK", new WebClient().DownloadString(qrcode[4]));
                    // "qrlogin USER token=T prKey=K" has no mac field, so the token and key sit at
                    // indexes 2 and 3, one lower than in a password login line.
                    string[] login = _server.Next("qrlogin");
                    Assert.Equal(DialogResult.OK, dialog.Result());
                    Assert.Equal("token=" + dialog.Form.Token, login[2]);
                    Assert.Equal("prKey=" + dialog.Form.PiKey, login[3]);
                }
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        [Fact]
        public void QrCode_OnceExpired_IsDarkenedAndAClickFetchesANewOne()
        {
            using (LoginDialog dialog = new LoginDialog())
            {
                dialog.Click("btnSmdl");
                string first = _server.Next("qrcode")[1];
                Wait.For(() => dialog.Find<PictureBox>("picEwm").Image != null);
                Image fresh = dialog.Find<PictureBox>("picEwm").Image;

                // Stands in for the minute after which the code expires.
                dialog.SetField("_ewmYxq", DateTime.Now.AddSeconds(-1));
                // The dialog replaces the image once it sees that the expiry has passed; a
                // different image reference is the sign.
                Wait.For(() => dialog.Find<PictureBox>("picEwm").Image != fresh);
                Bitmap darkened = (Bitmap)dialog.Find<PictureBox>("picEwm").Image;
                // GetPixel runs on the UI thread so the bitmap is not read while the picture box
                // paints it; a red value under 160 in the corner means the image was darkened.
                Assert.True(dialog.Ui(() => darkened.GetPixel(0, 0).R < 160));

                dialog.Click("picEwm");
                // The click must fetch a code with a new id, not show the expired one again.
                Assert.NotEqual(first, _server.Next("qrcode")[1]);
                Wait.For(() => dialog.Find<PictureBox>("picEwm").Image != darkened);
            }
        }
    }
}
