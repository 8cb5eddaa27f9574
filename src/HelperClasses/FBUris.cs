using System;

namespace ChristmasQuotes.HelperClasses
{
    /// <summary>
    /// The Facebook addresses that the app's login and wall posts use.
    /// </summary>
    public static class FBUris
    {
        private const string m_strAppID = "YOUR_FACEBOOK_APP_ID";
        private const string m_strAppSecret = "YOUR_FACEBOOK_APP_SECRET";
        private const string m_strGraphUri = "https://graph.facebook.com/";
        // FBPage tests for this address to know that the login succeeded
        private const string m_strLoginSuccessUri = "http://www.facebook.com/connect/login_success.html";
        // Post to the wall, read the birthday and home town
        private const string m_strScope = "publish_stream,user_birthday,user_hometown";

        public static Uri GetLoginUri()
        {
            return new Uri(m_strGraphUri + "oauth/authorize?client_id=" + m_strAppID + "&redirect_uri=" + Uri.EscapeDataString(m_strLoginSuccessUri) + "&scope=" + m_strScope + "&display=touch");
        }

        public static Uri GetTokenLoadUri(string strCode)
        {
            return new Uri(m_strGraphUri + "oauth/access_token?client_id=" + m_strAppID + "&redirect_uri=" + Uri.EscapeDataString(m_strLoginSuccessUri) + "&client_secret=" + m_strAppSecret + "&code=" + strCode);
        }

        public static Uri GetQueryUserUri(string strAccessToken)
        {
            return new Uri(m_strGraphUri + "me?access_token=" + strAccessToken);
        }

        public static Uri GetPostMessageUri()
        {
            return new Uri(m_strGraphUri + "me/feed");
        }
    }
}
