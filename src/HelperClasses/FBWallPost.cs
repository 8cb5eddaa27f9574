using System;
using System.Text;

namespace ChristmasQuotes.HelperClasses
{
    /// <summary>
    /// A post to the user's Facebook wall, sent as the form body of a Graph API feed post.
    /// </summary>
    public class FBWallPost
    {
        /// <summary>
        /// When bSample is true the post is filled in with sample values.
        /// </summary>
        public FBWallPost(bool bSample)
        {
            if (bSample)
            {
                TheMessage = "Merry Christmas from " + App.AppName;
                TheCaption = "A quote by " + App.AppName;
                TheName = App.AppName;
                TheLink = App.faceBookLink;
                ThePictureLink = App.logoSmall;
            }
        }

        public String TheMessage { get; set; }
        public String TheCaption { get; set; }
        public String TheName { get; set; }
        public String TheLink { get; set; }
        public String ThePictureLink { get; set; }

        /// <summary>
        /// The access token, then each field that is set, each value URL-encoded.
        /// </summary>
        public string GetPostParameters(string accessToken)
        {
            StringBuilder sbParameters = new StringBuilder("access_token=" + Uri.EscapeDataString(accessToken));
            AppendParameter(sbParameters, "message", TheMessage);
            AppendParameter(sbParameters, "caption", TheCaption);
            AppendParameter(sbParameters, "name", TheName);
            AppendParameter(sbParameters, "link", TheLink);
            AppendParameter(sbParameters, "picture", ThePictureLink);
            return sbParameters.ToString();
        }

        private static void AppendParameter(StringBuilder sbParameters, string strName, string strValue)
        {
            if (!String.IsNullOrEmpty(strValue))
            {
                sbParameters.Append("&" + strName + "=" + Uri.EscapeDataString(strValue));
            }
        }
    }
}
