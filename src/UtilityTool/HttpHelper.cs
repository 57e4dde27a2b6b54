/*
 * Static helpers that send one HTTP request through HttpWebRequest and return the body as a
 * string, the open HttpWebResponse, or the body parsed as JSON. The dictionary overloads first
 * turn their pairs into an "a=1&b=2" string with URL-encoded values. They then delegate to the
 * string overloads, which append that string to the URL for a GET or write it as the request body
 * for a POST. Errors raised while building or sending a request are rethrown as a new Exception
 * whose InnerException holds the original error.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace UtilityTool
{
    public class HttpHelper
    {   
        /// <summary>
        /// 合并路径
        /// </summary>
        /// <param name="path1">追加在前的路径</param>
        /// <param name="path2">追加在后面的路径</param>
        /// <returns></returns>
        public static string UrlCombine(string path1, string path2)
        {
            return path1.Trim('/') + "/" + path2.Trim('/');
        }

        /// <summary>
        /// 初始化HTTP请求工作-基础参数
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postStr"></param>
        /// <param name="encode"></param>
        /// <param name="cookie"></param>
        /// <param name="heads"></param>
        /// <param name="isPost"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static string PostHtml(string url, string postStr, byte[] postBytes, Encoding encode, CookieContainer cookie, Dictionary<string, string> heads, bool isPost, int timeout, string contentType = "application/json", string reqMethod = "POST")
        {
            // This sets the process-wide protocol to TLS 1.2 only, so it affects every later
            // HttpWebRequest in the process, not just this call.
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            try
            {
                if (!isPost)
                {
                    //拼接
                    if (url.Contains("?"))
                    {
                        if (url.EndsWith("?"))
                        {
                            url += postStr;
                        }
                        else
                        {
                            url += "&" + postStr;
                        }
                    }
                    else
                    {
                        url += "?" + postStr;
                    }
                }

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

                if (cookie != null)
                {
                    req.CookieContainer = cookie;
                }

                HttpWebResponse resp;
                string html;

                //添加其它参数
                if (heads != null)
                {
                    // Headers are added as given. Headers.Add rejects names that HttpWebRequest
                    // exposes as properties, such as Content-Type, and the catch below wraps that
                    // error.
                    foreach (KeyValuePair<string, string> item in heads)
                    {
                        req.Headers.Add(item.Key, item.Value);
                    }
                };

                // Turning off Expect: 100-continue makes the body go out with the headers instead
                // of waiting for the server's interim 100 reply.
                req.ServicePoint.Expect100Continue = false;
                req.ContentType = contentType;
                // timeout is in seconds here, so 30 becomes 30000 ms. GetResponsePostHtml takes
                // milliseconds instead.
                req.Timeout = timeout * 1000;

                if (isPost)
                {
                    // reqMethod defaults to POST but lets a caller send a body with another verb.
                    // contentType, which defaults to application/json, labels whatever is written.
                    req.Method = reqMethod;

                    // The string body is encoded with encode, and ContentLength is set before the
                    // request stream is opened. A null or empty postStr sends nothing from this
                    // branch.
                    if (!string.IsNullOrEmpty(postStr))
                    {
                        //先转换为流
                        byte[] postData = encode.GetBytes(postStr);

                        //设置长度
                        req.ContentLength = postData.Length;

                        //把流放进内存

                        using (Stream reqStream = req.GetRequestStream())
                        {
                            reqStream.Write(postData, 0, postData.Length);
                        }
                    }

                    // The raw bytes are written exactly as given, without going through encode.
                    if (postBytes != null)
                    {
                        //设置长度
                        req.ContentLength = postBytes.Length;

                        //把流放进内存

                        using (Stream reqStream = req.GetRequestStream())
                        {
                            reqStream.Write(postBytes, 0, postBytes.Length);
                        }
                    }
                }
                else
                {
                    req.Method = "GET";
                }

                //发送完成

                resp = (HttpWebResponse)req.GetResponse();

                // GetResponse throws WebException for error statuses, so only successful replies
                // reach this read. A StreamReader with no encoding argument decodes as UTF-8
                // (honouring a byte-order mark), so encode only affects the request body.
                html = new StreamReader(resp.GetResponseStream()).ReadToEnd();
                resp.Close();

                return html;
            }
            catch (Exception ex)
            {
                //发生错误
                throw new Exception("连接", ex);
            }
        }

        public static string PostHtml(string url, string postStr, Encoding encode, CookieContainer cookie, Dictionary<string, string> heads, bool isPost, int timeout)
        {
            // Convenience form with no byte body, the default application/json content type, and
            // the POST verb when isPost is true.
            return PostHtml(url, postStr, null, encode, cookie, heads, isPost, timeout);
        }

        /// <summary>
        /// 返回HttpWebResponse
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postStr"></param>
        /// <param name="encode"></param>
        /// <param name="cookie"></param>
        /// <param name="heads"></param>
        /// <param name="isPost"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static HttpWebResponse GetResponsePostHtml(string url, string postStr, Encoding encode, CookieContainer cookie, Dictionary<string, string> heads, bool isPost, int timeout)
        {
            // The request is built much like PostHtml's, but the live HttpWebResponse is returned
            // unread. The caller owns it and must close it after using its stream, headers or
            // cookies.
            try
            {
                if (!isPost)
                {
                    //拼接
                    if (url.Contains("?"))
                    {
                        if (url.EndsWith("?"))
                        {
                            url += postStr;
                        }
                        else
                        {
                            url += "&" + postStr;
                        }
                    }
                    else
                    {
                        url += "?" + postStr;
                    }
                }

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

                // cookie is assigned even when null. A shared CookieContainer collects the
                // response's Set-Cookie values for later calls.
                req.CookieContainer = cookie;

                req.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/65.0.3325.181 Safari/537.36";

                HttpWebResponse resp;


                //添加其它参数
                foreach (KeyValuePair<string, string> item in heads)
                {
                    // heads must not be null here because there is no null check. The resulting
                    // exception is wrapped by the catch below.
                    req.Headers.Add(item.Key, item.Value);
                }

                req.ServicePoint.Expect100Continue = false;
                // The body is always declared as form-urlencoded UTF-8, matching the
                // "key=value&..." strings built by the dictionary overload.
                req.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
                // Unlike PostHtml, timeout is passed straight through as milliseconds.
                req.Timeout = timeout;

                // On POST, postStr must be non-null because it is encoded unconditionally. The
                // verb is always POST.
                if (isPost)
                {                    
                    //先转换为流
                    byte[] postData = encode.GetBytes(postStr);

                    //设置长度
                    req.ContentLength = postData.Length;
                    req.Method = "POST";

                    //把流放进内存

                    using (Stream reqStream = req.GetRequestStream())
                    {
                        reqStream.Write(postData, 0, postData.Length);
                    }
                }
                else
                {
                    req.Method = "GET";
                }

                //发送完成

                resp = (HttpWebResponse)req.GetResponse();

                return resp;
            }
            catch (Exception ex)
            {
                //发生错误
                throw new Exception("连接", ex);
            }
        }

        public static HttpWebResponse GetResponsePostHtml(string url, Dictionary<string, string> ps, Encoding encode, CookieContainer cookie, Dictionary<string, string> heads, bool isPost, int timeout)
        {
            List<string> strs = new List<string>();
            foreach (var m in ps)
            {
                // Keys are copied as-is, while values go through HttpUtility.UrlEncode. Pairs are
                // joined with "&" in dictionary enumeration order, so {name:"a b", id:"7"} gives
                // "name=a+b&id=7" and an empty dictionary gives an empty string.
                strs.Add($"{m.Key}={System.Web.HttpUtility.UrlEncode(m.Value)}");
            }

            string ps1 = string.Join("&", strs.ToArray());

            return GetResponsePostHtml(url, ps1, encode, cookie, heads, isPost, timeout);
        }


        public static string PostHtml(string url, Dictionary<string, string> ps, Encoding encode, CookieContainer cookie, Dictionary<string, string> heads, bool isPost, int timeout)
        {
            List<string> strs = new List<string>();
            foreach (var m in ps)
            {
                strs.Add($"{m.Key}={System.Web.HttpUtility.UrlEncode(m.Value)}");
            }
         
            string ps1 = string.Join("&", strs.ToArray());

            // ps is encoded the same way as in the GetResponsePostHtml overload, but it is sent
            // through the PostHtml path. There, timeout is in seconds and the Content-Type is the
            // default application/json.
            return PostHtml(url, ps1, encode, cookie, heads, isPost, timeout);
        }       

        public static T PostHtml<T>(string url, Dictionary<string, string> ps, Encoding encode, CookieContainer cookie, Dictionary<string, string> heads, bool isPost, int timeout)
        {
            string htm = PostHtml(url, ps, encode, cookie, heads, isPost, timeout);
            // Json.NET parses the body into T. A parse failure here surfaces as Json.NET's own
            // exception, not wrapped like request errors.
            return JsonConvert.DeserializeObject<T>(htm);
        }



        /// <summary>
        /// 发起POST请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="ps"></param>
        /// <param name="cookie"></param>
        /// <param name="heads"></param>
        /// <param name="isPost"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static T PostHtml<T>(string url, Dictionary<string, string> ps, CookieContainer cookie, Dictionary<string, string> heads, bool isPost, int timeout)
        {  
          // Fixes the body encoding to UTF-8.
          return PostHtml<T>(url, ps, Encoding.UTF8, cookie, heads, isPost, timeout);
        }

        public static JObject PostHtml(string url, Dictionary<string, string> ps, CookieContainer cookie, Dictionary<string, string> heads, bool isPost, int timeout)
        {
            // Returns the reply as a JObject for callers that read fields by name instead of
            // through a typed model.
            return PostHtml<JObject>(url, ps, Encoding.UTF8, cookie, heads, isPost, timeout);
        }
    }
}
