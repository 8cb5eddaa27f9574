using System;
using System.Net;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ChristmasQuotes.HelperClasses;

namespace ChristmasQuotes
{
    public partial class FBPage : PhoneApplicationPage
    {
        private AppSettings ap;
        public FBPage()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Navigate to the Url
            wbLogin.Navigate(FBUris.GetLoginUri());
        }
        private void wbLogin_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The lower-cased copy is used only for the prefix test. The prefix is 56 characters,
            // so Substring(56) on the original string keeps everything after "code=" in its own
            // case.
            string FBLoginUri = e.Uri.OriginalString.ToLower();

            // If the Uri begin with this text, we know that we had successfully logged in
            if (FBLoginUri.StartsWith("http://www.facebook.com/connect/login_success.html?code="))
            {
                // Create a new Uri with the token code
                wbLogin.Navigate(FBUris.GetTokenLoadUri(e.Uri.OriginalString.Substring(56)));
            }
            else
            {
                // Get access to the access_token of the user
                //get page source
                string strPageSource = wbLogin.SaveToString();
                if (strPageSource.Contains("access_token"))
                {
                    int CutStart = strPageSource.IndexOf("access_token");
                    // Adding 13 skips "access_token" (12 characters) plus the one character after
                    // it, normally "=".
                    string txtAppend = strPageSource.Substring(CutStart + 13);
                    // The token ends at the closing pre tag. The upper-case form is tried first,
                    // then lower-case; with neither, the rest of the page is kept.
                    CutStart = txtAppend.IndexOf("</PRE>");
                    if (CutStart == -1)
                    {
                        CutStart = txtAppend.IndexOf("</pre>");
                    }

                    if (CutStart != -1)
                    {
                        txtAppend = txtAppend.Substring(0, CutStart);
                    }
                    // The page source encodes & as &amp;, so an expiry suffix is cut off here. For
                    // example, "abc&amp;expires=5183" becomes "abc".
                    CutStart = txtAppend.IndexOf("&amp;expires=");
                    if (CutStart != -1)
                    {
                        txtAppend = txtAppend.Substring(0, CutStart);
                    }

                    if (ap == null)
                    {
                        ap = new AppSettings();
                    }
                    // The setter saves to isolated storage at once, and the profile request below
                    // reads the token back from there.
                    ap.FBAccessToken = txtAppend;


                     //get user information from the Facebook account
                        WebClient m_wcGetUserData = new WebClient();
                        m_wcGetUserData.DownloadStringCompleted +=
                            new DownloadStringCompletedEventHandler(m_wcGetUserData_DownloadStringCompleted);
                        try
                        {
                            // The reply arrives later in m_wcGetUserData_DownloadStringCompleted.
                            // The notification below is shown without waiting for it.
                            m_wcGetUserData.DownloadStringAsync(FBUris.GetQueryUserUri(ap.FBAccessToken));
                        }
                        catch (Exception)
                        { }
                 
                        txtNotificationText.Text = "You successfully logged into Facebook. Click OK to go back and post to Facebook again.";
                        stackNotification.Visibility = Visibility.Visible;
                    


                }
            }
        }

        //the current Facebook user
        static FBUser m_CurFacebookUser = null;

        //Get data from the Facebook account that was completely downloaded
        void m_wcGetUserData_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // If there is an error, set the current user to null
            if (e.Error != null)
            {
                m_CurFacebookUser = null;
            }
            else
            {
                // deserialize the result into the object using the JSON Serializer
                try
                {
                    // A parse failure lands in the catch and leaves the user null. A profile
                    // without a home town stores none.
                    m_CurFacebookUser = JsonStringSerializer.Deserialize<FBUser>(e.Result);

                    //save the user data into isolated storage
                    if (ap == null)
                    {
                        ap = new AppSettings();
                    }

                    ap.UserBirthday = m_CurFacebookUser.Birthday;
                    ap.UserHomeTown = m_CurFacebookUser.HomeTown != null ? m_CurFacebookUser.HomeTown.Name : null;
                    ap.UserGender = m_CurFacebookUser.Gender;
                }
                catch (Exception)
                {
                    m_CurFacebookUser = null;
                }

            }
        }

        private void btnNotification_Click(object sender, RoutedEventArgs e)
        {
            stackNotification.Visibility = Visibility.Collapsed;
            NavigationService.GoBack();
        }
    }
}
