// Stand-in for the login server (the product's sign-in service) that Frmlogin calls at
// ResourcesConfig.DownLoadPath. It serves the captcha image and the login API (trancodes Login,
// GetLoginQrcode, CheckQrCodeLogin); GET /confirm?id=<qr id>&user=<name> stands in for the phone
// that confirms a QR code. Every captcha code, QR code and login is printed to standard output.
// Start: mono LoginServer.exe [port]   (8099 by default)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;

namespace LoginServer
{
    class Program
    {
        static readonly Dictionary<string, string> Users = new Dictionary<string, string>
        {
            { "admin", "admin123" },
            { "test", "test123" },
        };

        /// <summary>Last captcha code served to each session cookie.</summary>
        static readonly ConcurrentDictionary<string, string> Captchas = new ConcurrentDictionary<string, string>();

        /// <summary>Issued QR code ids; the value is the login once the code is confirmed.</summary>
        static readonly ConcurrentDictionary<string, object> QrCodes = new ConcurrentDictionary<string, object>();

        static readonly Random Rnd = new Random();

        static string _prefix;

        static void Main(string[] args)
        {
            _prefix = string.Format("http://localhost:{0}/", args.Length > 0 ? args[0] : "8099");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(_prefix);
            listener.Start();
            Console.WriteLine("listening on " + _prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        static void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            switch (request.Url.AbsolutePath.ToLowerInvariant())
            {
                case "/login_code_image.aspx":
                    Cookie cookie = request.Cookies["SessionId"];
                    string session = cookie != null ? cookie.Value : Guid.NewGuid().ToString("N");
                    string code = RandomCode();
                    Captchas[session] = code;
                    Console.WriteLine("captcha " + code);
                    response.AppendHeader("Set-Cookie", "SessionId=" + session + "; path=/");
                    Write(response, "image/png", CaptchaImage(code));
                    break;
                case "/wps_api/login.aspx":
                    string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    Write(response, "application/json", Encoding.UTF8.GetBytes(Api(JObject.Parse(body), request.Cookies["SessionId"])));
                    break;
                case "/confirm":
                    Write(response, "text/plain", Encoding.UTF8.GetBytes(Confirm(request.QueryString["id"] ?? "", request.QueryString["user"] ?? "")));
                    break;
                default:
                    response.StatusCode = 404;
                    break;
            }
        }

        static string Api(JObject arg, Cookie session)
        {
            switch ((string)arg["trancode"])
            {
                case "Login":
                    string expected;
                    if (session == null || !Captchas.TryGetValue(session.Value, out expected)
                        || !string.Equals(expected, (string)arg["code"], StringComparison.OrdinalIgnoreCase))
                    {
                        return Result(false, "验证码错误", null);
                    }
                    string username = (string)arg["username"];
                    string password;
                    if (username == null || !Users.TryGetValue(username, out password) || password != (string)arg["password"])
                    {
                        return Result(false, "用户名或密码错误", null);
                    }
                    Login login = new Login();
                    Console.WriteLine("login {0} mac={1} token={2} prKey={3}", username, arg["mac"], login.token, login.prKey);
                    return Result(true, "", login);
                case "GetLoginQrcode":
                    string id = Guid.NewGuid().ToString("N");
                    QrCodes[id] = null;
                    Console.WriteLine("qrcode {0} mac={1} confirm: {2}confirm?id={0}&user=admin", id, arg["mac"], _prefix);
                    byte[] png = new PngByteQRCode(new QRCodeGenerator().CreateQrCode(id, QRCodeGenerator.ECCLevel.M)).GetGraphic(6);
                    return Result(true, "", new { base64 = "data:image/png;base64," + Convert.ToBase64String(png), id = id });
                case "CheckQrCodeLogin":
                    object confirmed;
                    if (!QrCodes.TryGetValue((string)arg["qrCodeId"] ?? "", out confirmed))
                    {
                        return Result(false, "二维码不存在", null);
                    }
                    return Result(true, "", confirmed ?? new { isLogin = false });
                default:
                    return Result(false, "未知的trancode", null);
            }
        }

        static string Confirm(string id, string user)
        {
            if (!QrCodes.ContainsKey(id) || !Users.ContainsKey(user))
            {
                return "unknown qr code or user";
            }
            Login login = new Login();
            QrCodes[id] = login;
            Console.WriteLine("qrlogin {0} token={1} prKey={2}", user, login.token, login.prKey);
            return "OK";
        }

        /// <summary>The data of a successful login, with a new token and key.</summary>
        class Login
        {
            public bool isLogin = true;
            public string token = Guid.NewGuid().ToString("N");
            public string prKey = Guid.NewGuid().ToString("N");
        }

        static string Result(bool success, string msg, object data)
        {
            return JsonConvert.SerializeObject(new { success = success, msg = msg, data = data });
        }

        static string RandomCode()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            char[] code = new char[4];
            for (int i = 0; i < code.Length; i++)
            {
                code[i] = chars[Rnd.Next(chars.Length)];
            }
            return new string(code);
        }

        static byte[] CaptchaImage(string code)
        {
            using (Bitmap bitmap = new Bitmap(66, 40))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                for (int i = 0; i < 6; i++)
                {
                    g.DrawLine(Pens.LightGray, Rnd.Next(66), Rnd.Next(40), Rnd.Next(66), Rnd.Next(40));
                }
                g.DrawString(code, font, Brushes.DarkBlue, 2, 9);
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        static void Write(HttpListenerResponse response, string contentType, byte[] content)
        {
            response.ContentType = contentType;
            response.OutputStream.Write(content, 0, content.Length);
        }
    }
}
