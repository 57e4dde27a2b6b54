using System.IO;
using System.Net;

namespace CrawlerLib
{
    /// <summary>
    /// GET requests that send and keep the cookies of one CookieContainer.
    /// </summary>
    public class HttpGetClient
    {
        private CookieContainer _cookies;

        public HttpGetClient(CookieContainer cookies)
        {
            _cookies = cookies;
        }

        /// <summary>
        /// The whole body of the answer, read into memory.
        /// </summary>
        public Stream DownloadStream(string url)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.CookieContainer = _cookies;
            req.Method = "GET";
            MemoryStream ms = new MemoryStream();
            using (WebResponse resp = req.GetResponse())
            using (Stream stream = resp.GetResponseStream())
            {
                stream.CopyTo(ms);
            }
            ms.Position = 0;
            return ms;
        }
    }
}
