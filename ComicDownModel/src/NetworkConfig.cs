/*
 * Sets the process-wide default proxy in WebRequest.DefaultWebProxy, which later WebRequest and
 * WebClient requests use unless they set their own. It also offers an asynchronous connection
 * check against Config.TestConnectionUrl.
 */
using System;
using System.Net.NetworkInformation;
using System.Net;

namespace ComicDown.Model
{
    public static class NetworkConfig
    {
        /// <summary>
        /// 无代理连接
        /// </summary>
        public static void SetProxyToNull()
        {
            WebRequest.DefaultWebProxy = null;
        }

        /// <summary>
        /// 使用系统代理设置
        /// </summary>
        public static void SetProxyAsSystemProxy()
        {
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
        }

        /// <summary>
        /// 设置代理
        /// </summary>
        /// <param name="url">代理服务器Url</param>
        /// <param name="username">代理认证的用户名</param>
        /// <param name="password">代理认证的用户密码</param>
        public static void SetProxy(string url, string port, string username, string password)
        {
            //配置代理信息
            
            Uri proxyUri = null;
            try
            {
                proxyUri = new Uri(string.Format(@"http://{0}:{1}", url, port));
            }
            catch(Exception)
            {
                throw new Exception("服务器地址或端口有误！");
            }

            var proxy = new WebProxy(proxyUri);

            // Credentials are attached when either the user name or the password is non-empty, so
            // a password alone is still sent, with an empty user name.
            if (!string.IsNullOrEmpty(username) || !string.IsNullOrEmpty(password))
            {
                proxy.Credentials = new NetworkCredential(username, password);
            }

            WebRequest.DefaultWebProxy = proxy;
        }

        public static void TestConnection(System.Net.DownloadStringCompletedEventHandler client_DownloadStringCompleted)
        {
            System.Net.WebClient client = new System.Net.WebClient();
            
            Uri testUri = new Uri(Config.TestConnectionUrl);
            // The downloaded result is delivered through the given handler once the download
            // finishes.
            client.DownloadStringAsync(testUri);
            client.DownloadStringCompleted += client_DownloadStringCompleted;
        }
    }
}
