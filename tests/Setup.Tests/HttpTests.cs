/*
 * Starts an HttpServerHelper on a loopback port that was free a moment earlier, then checks what
 * it answers through HttpHelper's GET and POST calls. It should return the bytes of a file named
 * by the f field when that file lies inside the program folder, and a failure text in apiStatus
 * otherwise. A posted JSON body should come back wrapped under apiReturn. xUnit builds a new
 * instance for each test, so each test gets its own server and its own scratch folder under the
 * base directory, and Dispose removes both. The last test calls the static query parser directly,
 * without the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using UtilityTool;
using Xunit;

namespace Setup.Tests
{
    /// <summary>
    /// HttpHelper's requests against HttpServerHelper, started on a free port.
    /// </summary>
    public sealed class HttpTests : IDisposable
    {
        private readonly HttpServerHelper _server = new HttpServerHelper();

        private readonly string _url;

        /// <summary>
        /// A fresh folder under the base directory, so the files the tests serve lie inside the
        /// program folder, which the second test expects to be required.
        /// </summary>
        private readonly string _dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Guid.NewGuid().ToString("N"));

        public HttpTests()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so that
            // HttpServerHelper can bind the same port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _server.Start(port);
            _url = "http://localhost:" + port + "/";
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            _server.Close();
            // Deletes recursively, so the files the tests wrote go with the folder.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void Get_OfAFile_AnswersItsBytesAsAnImageWithCors()
        {
            string path = Path.Combine(_dir, "a.png");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });

            // The file path travels as the f field; the test expects the three bytes back
            // unchanged, with an image/png type and a header allowing any origin.
            using (HttpWebResponse response = HttpHelper.GetResponsePostHtml(_url + "?x=1", new Dictionary<string, string> { { "f", path } },
                Encoding.UTF8, new CookieContainer(), new Dictionary<string, string>(), false, 10000))
            {
                Assert.Equal("image/png", response.ContentType);
                Assert.Equal("*", response.Headers["Access-Control-Allow-Origin"]);
                MemoryStream body = new MemoryStream();
                response.GetResponseStream().CopyTo(body);
                Assert.Equal(new byte[] { 1, 2, 3 }, body.ToArray());
            }
        }

        [Fact]
        public void Get_OutsideTheProgramFolderOrWithoutAFile_AnswersTheFailure()
        {
            // GetTempFileName creates a real file outside the base directory, so the request names
            // a file that exists but lies outside the program folder; the finally removes it even
            // if an assertion fails.
            string outside = Path.GetTempFileName();
            try
            {
                foreach (string query in new[] { "?f=" + Uri.EscapeDataString(outside), "?x=1" })
                {
                    // Both the outside path and a query with no f field must give an apiStatus
                    // that starts with the read-failure text.
                    JObject failed = JObject.Parse(HttpHelper.PostHtml(_url + query, "", Encoding.UTF8, null, null, false, 2));
                    Assert.StartsWith("读取文件失败：", (string)failed["apiStatus"]);
                }
            }
            finally
            {
                File.Delete(outside);
            }
        }

        [Fact]
        public void PostHtmlOfT_AsAGet_AppendsTheFieldsAndParsesTheAnswer()
        {
            string path = Path.Combine(_dir, "a.json");
            File.WriteAllText(path, "{\"name\":\"值\"}");

            // The value 值 checks that non-ASCII text survives the round trip from file to parsed
            // JObject.
            JObject answer = HttpHelper.PostHtml<JObject>(_url, new Dictionary<string, string> { { "f", path } }, null, null, false, 10);

            Assert.Equal("值", (string)answer["name"]);
        }

        [Fact]
        public void Post_OfJson_AnswersTheWrappedDataOrTheFailure()
        {
            string json = "{\"a\":1}";
            // A well-formed body comes back unchanged as the apiReturn string next to apiStatus
            // success, while the cut-off body {"a": must give a processing-failure status instead.
            JObject ok = JObject.Parse(HttpHelper.PostHtml(_url, json, Encoding.UTF8, null, null, true, 10));
            Assert.Equal("success", (string)ok["apiStatus"]);
            Assert.Equal(json, (string)ok["apiReturn"]);

            JObject failed = JObject.Parse(HttpHelper.PostHtml(_url, "{\"a\":", Encoding.UTF8, null, null, true, 10));
            Assert.StartsWith("处理数据失败：", (string)failed["apiStatus"]);
        }

        [Fact]
        public void GetQueryString_DecodesUtf8AndGb2312()
        {
            // Each value is percent-encoded differently: u is UTF-8 in upper-case hex, l is the
            // same bytes in lower-case hex followed by plain ab, and g is the GB2312 bytes C4E3
            // and BAC3; all must decode to 你好.
            var query = HttpServerHelper.GetQueryString("?u=%E4%BD%A0%E5%A5%BD&l=%e4%bd%a0%e5%a5%bdab&g=%C4%E3%BA%C3");

            Assert.Equal("你好", query["u"]);
            Assert.Equal("你好ab", query["l"]);
            Assert.Equal("你好", query["g"]);
        }
    }
}
