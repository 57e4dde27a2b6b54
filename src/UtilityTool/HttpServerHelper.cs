/*
 * Runs a small HTTP server on localhost through HttpListener. Start adds a prefix, starts the
 * listener and queues one asynchronous accept. Each completed accept queues the next before
 * handling the current request, so the accept loop continues while the listener runs. A POST body
 * is read as UTF-8, validated as JSON and echoed back inside an {apiStatus, apiReturn} wrapper.
 * Any other method returns the bytes of a file under the program's base directory named by the "f"
 * query parameter. The static query-string parser and decoder also work on their own.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Windows;

namespace UtilityTool
{
    public class HttpServerHelper
    {
        /// <summary>
        /// Created lazily by Setup. Close, Stop and RemovePort assume Setup or Start has already
        /// run.
        /// </summary>
        private HttpListener httpListener;

        public HttpServerHelper()
        {
          
        }

        /// <summary>
        /// 设置监听
        /// </summary>
        /// <param name="port">监听端口</param>
        public void Setup(int port = 8080)
        {
            // An existing listener is reused, but every call adds another prefix, so calling Setup
            // for several ports makes one listener answer on all of them.
            if (httpListener == null)
            {
                httpListener = new HttpListener();
            }
            httpListener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;//匿名验证授权
            httpListener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
        }
        //移除监听端口
        public void RemovePort(int port)
        {
            // The prefix string is rebuilt exactly as Setup built it, so the same port must be
            // passed to find and remove it.
            httpListener.Prefixes.Remove(string.Format("http://localhost:{0}/", port));
        }

        public void Close()
        {
            httpListener.Close();
        }

        public void Start()
        {
            // Runs Setup with the default port 8080 so the listener has a prefix before Start.
            this.Setup();
            httpListener.Start();
            Receive();
        }

        public void Start(int port) {
            this.Setup(port);
            httpListener.Start();
            Receive();
        }

        public void Stop()
        {
            // Stop ends listening but keeps the HttpListener object, unlike Close. The outstanding
            // accept then ends in an exception that EndReceive swallows.
            httpListener.Stop();
        }


        /// <summary>
        /// 开始监听请求
        /// </summary>
        private void Receive()
        {
            // Queues one asynchronous accept with no state object. EndReceive runs on a background
            // thread when a request arrives.
            httpListener.BeginGetContext(new AsyncCallback(EndReceive), null);
        }
        /// <summary>
        /// 监听完成回调
        /// </summary>
        /// <param name="ar"></param>
        private void EndReceive(IAsyncResult ar)
        {
            try
            {
                // The next accept is queued before this request is handled, so a slow Dispatch
                // does not block new requests, and several requests can be dispatched at once.
                Receive();
                // Every exception from EndGetContext, Receive or Dispatch is swallowed by the
                // empty catch. After Stop or Close, this is how the accept loop ends.
                var context = httpListener.EndGetContext(ar);
                Dispatch(context);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 调度
        /// </summary>
        /// <param name="context"></param>
        private void Dispatch(HttpListenerContext context)
        {   
            var request = context.Request;
            var response = context.Response;
            string apiResult = "";
            byte[] content=null;

            // POST bodies are treated as API data. Every other method, such as GET or OPTIONS,
            // takes the file branch.
            if (request.HttpMethod == "POST" && request.InputStream != null)
            {//处理请求数据
                List<byte> bufferList = new List<byte>();
                byte[] buffer = new byte[2048];
                int byteCount = 0;
                int byteSum = 0;
                do
                {
                    // The body is read in 2048-byte chunks until Read returns 0. A 5000-byte body
                    // arrives as 2048, 2048 and 904 bytes, leaving byteSum at 5000, equal to
                    // bufferList.Count. Take(byteCount) keeps only the filled part of each chunk.
                    byteCount = request.InputStream.Read(buffer, 0, buffer.Length);
                    byteSum += byteCount;
                    bufferList.AddRange(buffer.Take(byteCount));
                } while (byteCount != 0);
                string input = "";
                try
                {
                    input = Encoding.UTF8.GetString(bufferList.ToArray(), 0, byteSum);
                    // Invalid JSON makes HandleRequestData throw, and the catch turns that into an
                    // error wrapper carrying the exception message instead of the echo.
                    apiResult = HandleRequestData(input);
                }
                catch (Exception ex)
                {
                    var msg = string.Format("处理数据失败：{0}", ex.Message);
                    apiResult = MakeResponse(msg);
                }
                // Both outcomes are sent as UTF-8 JSON text, and no Content-Type is set on this
                // branch.
                content = Encoding.UTF8.GetBytes(apiResult);
            }
            else
            {
                try
                {
                    //只读程序目录下的文件
                    var root = AppDomain.CurrentDomain.BaseDirectory;
                    // GetFullPath resolves ".." segments, so f=../x.png lands outside root and the
                    // prefix check refuses it. An absolute f is refused too when it is outside
                    // root, because Path.Combine returns a rooted second part unchanged. A missing
                    // f gives null, which Path.Combine rejects with an exception handled below.
                    var path = Path.GetFullPath(Path.Combine(root, GetQueryString(request.Url.Query)["f"]));
                    if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new UnauthorizedAccessException(path);
                    }

                    // The MIME type is guessed from the extension alone: "logo.png" gives
                    // "image/png", and a file without an extension is sent as "image/bmp".
                    var ext = Path.GetExtension(path).Replace(".","");
                    if (string.IsNullOrEmpty(ext))
                    {
                        response.ContentType = "image/bmp";
                    }
                    else
                    {
                        response.ContentType ="image/"+ ext; 
                    }

                    content= File.ReadAllBytes(path);
                }
                catch (Exception ex)
                {
                    // Any failure, including a missing file or a refused path, becomes a JSON
                    // error body instead of an HTTP error status.
                    response.ContentType = "application/json";
                    content = Encoding.UTF8.GetBytes(MakeResponse(string.Format("读取文件失败：{0}", ex.Message)));
                }
            }

            // The status is 200 in every case, so clients tell errors apart only by apiStatus in
            // the JSON.
            response.StatusCode = 200;
            //解决跨域问题
            response.AppendHeader("Access-Control-Allow-Origin", "*");
            // content is non-null here because each branch assigns it, either on success or in its
            // catch. Closing the output stream completes the response.
            response.OutputStream.Write(content, 0, content.Length);
            response.OutputStream.Close();
           
        }

        /// <summary>
        /// 返回数据包装
        /// </summary>
        /// <param name="apiStatus"></param>
        /// <param name="apiReturn"></param>
        /// <returns></returns>
        private string MakeResponse(string apiStatus, string apiReturn = null)
        {
           // An anonymous object is serialized, giving {"apiStatus":...,"apiReturn":...}, with
           // apiReturn null when not supplied.
           return JsonConvert.SerializeObject(new { apiStatus = apiStatus, apiReturn = apiReturn });
        }

        /// <summary>
        /// 处理请求数据
        /// </summary>
        /// <param name="data">json数据</param>
        /// <returns></returns>
        private string HandleRequestData(string data)
        {
            // Parsing only validates, and the token is discarded. A body of {"a":1} returns
            // apiStatus "success" with apiReturn holding that original text as a string.
            JToken.Parse(data);
            return MakeResponse("success", data);
        }


        /// <summary>
        /// 获取QueryString
        /// QueryString = "?username={0}&pwd={1}&name={2}"
        /// </summary>
        /// <param name="queryString">传入的字符串 以"?"开头</param>
        /// <returns></returns>
        public static NameValueCollection GetQueryString(string queryString)
        {
            // Treats the query as URL-encoded and lets each part's encoding be guessed.
            return GetQueryString(queryString, null, true);
        }
        /// <summary>
        /// 获取QueryString
        /// QueryString = "?username={0}&pwd={1}&name={2}"
        /// queryString = "?cs1=我的&cs2=你的&click=这是谁的"
        /// </summary>
        /// <param name="encoding">编码,null则自动判断utf8和gb2312</param>
        /// <param name="queryString">传入的字符串,以"?"开头</param>
        /// <param name="isEncoded">字符是否编码过  若没有编码则为否</param>
        /// <returns></returns>
        public static NameValueCollection GetQueryString(string queryString, Encoding encoding, bool isEncoded)
        {
           
                // Every "?" is removed, not just the leading one, so a "?" written literally
                // inside a value is dropped too.
                queryString = queryString.Replace("?", "");
                // Keys match case-insensitively. A repeated key overwrites the earlier value, so
                // "a=1&A=2" leaves a single entry whose value is 2.
                NameValueCollection result = new NameValueCollection(StringComparer.OrdinalIgnoreCase);

                if (!string.IsNullOrEmpty(queryString))
                {
                    int count = queryString.Length;
                    for (int i = 0; i < count; i++)
                    {
                        // Each pass of the outer loop scans one "&"-separated pair. The inner loop
                        // leaves i on the "&" or at the end, and the for-loop's i++ then steps
                        // past it.
                        int startIndex = i;
                        int index = -1;
                        while (i < count)
                        {
                            char item = queryString[i];
                            if (item == '=')
                            {
                                // Only the first "=" splits key from value, so "c=x=y" gives key
                                // "c" and value "x=y".
                                if (index < 0)
                                {
                                    index = i;
                                }
                            }
                            else if (item == '&')
                            {
                                break;
                            }
                            i++;
                        }
                        string key = null;
                        string value = null;
                        if (index >= 0)
                        {
                            key = queryString.Substring(startIndex, index - startIndex);
                            value = queryString.Substring(index + 1, (i - index) - 1);
                        }
                        else
                        {
                            // A pair with no "=", such as "b", is stored with a null value.
                            key = queryString.Substring(startIndex, i - startIndex);
                        }
                        if (isEncoded)
                        {
                            // Key and value are decoded separately, each with its own guessed
                            // encoding when encoding is null.
                            result[MyUrlDeCode(key, encoding)] = MyUrlDeCode(value, encoding);
                        }
                        else
                        {
                            result[key] = value;
                        }
                        // A trailing "&" leaves no further pass for the empty pair after it, so
                        // "a=1&" yields "a"="1" plus an extra entry with an empty key and empty
                        // value.
                        if ((i == (count - 1)) && (queryString[i] == '&'))
                        {
                            result[string.Empty] = string.Empty;
                        }
                    }
                }
                return result;
           
        }

        /// <summary>
        /// 解码方法,解码猜测 encoding
        /// </summary>
        public static string MyUrlDeCode(string str, Encoding encoding)
        {
            // When no encoding is given, the text is decoded as UTF-8 and re-encoded. If the
            // upper-cased round trip equals the upper-cased input, UTF-8 is used; otherwise GB2312
            // is assumed. Upper-casing makes "%e4" and "%E4" compare equal, and plain ASCII such
            // as "abc" round-trips, so it counts as UTF-8.
            if (encoding == null && str != null)
            {
                Encoding utf8 = Encoding.UTF8;
                //首先用utf-8进行解码                    
                string code = HttpUtility.UrlDecode(str.ToUpper(), utf8);
                //将已经解码的字符再次进行编码
                string encode = HttpUtility.UrlEncode(code, utf8).ToUpper();
                if (str.ToUpper() == encode)
                    encoding = Encoding.UTF8;
                else
                    encoding = Encoding.GetEncoding("gb2312");//"GB2312"
            }
            // The final decode uses the original text rather than the upper-cased copy, so letter
            // case in the result is kept.
            return HttpUtility.UrlDecode(str, encoding);
        }
    }
}
