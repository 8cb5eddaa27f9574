// Stand-in of the phone's network: when the setting FACEBOOK_URL is set (for example
// http://127.0.0.1:8099), requests to Facebook's addresses, from WebClient and from WebBrowser
// alike, go to that address (the Facebook stand-in) instead. The app still sees the addresses it
// asked for.
using System;
using System.Linq;
using System.Net;

namespace WindowsPhone
{
    internal sealed class Network : IWebRequestCreate
    {
        private static readonly string[] s_facebook = { "https://graph.facebook.com/", "http://www.facebook.com/", "https://www.facebook.com/" };

        private static string FacebookUrl => Environment.GetEnvironmentVariable("FACEBOOK_URL");

        /// <summary>
        /// Sends WebClient's requests to Facebook's addresses through Map.
        /// </summary>
        internal static void Start()
        {
            if (FacebookUrl != null)
            {
                foreach (string prefix in s_facebook)
                {
                    WebRequest.RegisterPrefix(prefix, new Network());
                }
            }
        }

        /// <summary>
        /// The address that a request to this address goes to.
        /// </summary>
        internal static Uri Map(Uri address)
        {
            string prefix = s_facebook.FirstOrDefault(facebook => address.AbsoluteUri.StartsWith(facebook));
            return FacebookUrl == null || prefix == null ? address
                : new Uri(FacebookUrl.TrimEnd('/') + "/" + address.AbsoluteUri.Substring(prefix.Length));
        }

        public WebRequest Create(Uri address)
        {
            return WebRequest.CreateHttp(Map(address));
        }
    }
}
