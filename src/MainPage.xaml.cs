/*
 * Shows one Christmas quote at a time from the shared sessionQuotes list and lets the user step
 * through it with app bar buttons or flicks, then share the current quote by email, SMS or a
 * Facebook wall post. Moving between quotes only changes sessionQuotes.currentQuoteIndex and then
 * calls loadNewQuote, which copies the quote at that index into the page and requests a new ad.
 * The share, notification and Facebook login panels are overlays toggled through Visibility, and
 * the back key closes them one at a time before it lets the page go. Posting to Facebook sends the
 * access token stored in AppSettings through one reused WebClient, and a failed post clears that
 * token so the next share attempt shows the login prompt. On load the page passes the stored
 * birthday and gender to ad targeting before showing the first quote.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Net;
using Microsoft.Phone.Tasks;
using System.Windows.Resources;
using Microsoft.Phone.Shell;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone;
using Microsoft.Xna.Framework.Input.Touch;
using ChristmasQuotes.HelperClasses;

namespace ChristmasQuotes
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Wall post built from the quote on screen; each Facebook share replaces it with a new
        /// one.
        /// </summary>
        FBWallPost m_fbPost;
        /// <summary>
        /// Created on the first Facebook share and reused afterwards, so the completion handler is
        /// attached only once.
        /// </summary>
        WebClient m_wcPostMessage;

        // Constructor
        public MainPage()
        {
            InitializeComponent();

            // Flick must be enabled here, or TouchPanel never queues the flick samples that the
            // ManipulationCompleted handler reads.
            TouchPanel.EnabledGestures = GestureType.Flick;

            // String for non-test ad
            String myAppId1 = "YOUR_AD_UNIT_ID";
            

            adControl1.AdUnitId = myAppId1;

            // Set the page application bar
            ApplicationBar = new ApplicationBar();
            // The icon buttons appear in the order they are added: previous, share, next.
            ApplicationBar.IsMenuEnabled = true;
            ApplicationBar.IsVisible = true;
            ApplicationBar.Opacity = 1.0;
            // Create a new button and set the text value
            ApplicationBarIconButton btnPrevQuote = new ApplicationBarIconButton(new Uri("/Images/quote.back.png", UriKind.Relative));
            btnPrevQuote.Text = "previous";
            btnPrevQuote.Click += new EventHandler(appBarPrevButton_Click);
            ApplicationBar.Buttons.Add(btnPrevQuote);

            // Create a new button and set the text value
            ApplicationBarIconButton btnShare = new ApplicationBarIconButton(new Uri("/Images/quote.share.png", UriKind.Relative));
            btnShare.Text = "share";
            btnShare.Click += new EventHandler(appBarShareButton_Click);
            ApplicationBar.Buttons.Add(btnShare);

            // Create a new button and set the text value
            ApplicationBarIconButton btnNewQuote = new ApplicationBarIconButton(new Uri("/Images/quote.next.png", UriKind.Relative));
            btnNewQuote.Text = "next";
            btnNewQuote.Click += new EventHandler(appBarNextButton_Click);
            ApplicationBar.Buttons.Add(btnNewQuote);

            // Create a new menu item and set the text value
            ApplicationBarMenuItem appBarMenuItem = new ApplicationBarMenuItem("review app");
            appBarMenuItem.Click += new EventHandler(appBarReviewButton_Click);
            ApplicationBar.MenuItems.Add(appBarMenuItem);

            // Create a new menu item and set the text value
            ApplicationBarMenuItem appBarMenuItemApps = new ApplicationBarMenuItem("other apps");
            appBarMenuItemApps.Click += new EventHandler(appBarOtherAppsButton_Click);
            ApplicationBar.MenuItems.Add(appBarMenuItemApps);
        }

        #region Share on social networks event handlers
        /// <summary>
        /// Opens the mail composer with the quote, a run of newlines and a fixed promotional line;
        /// the author text is not included, and the user picks the recipient and sends.
        /// </summary>
        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            var emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = "";

            string strSecondaryText = "Christmas Gifts for everyone at the Discovery Store: http://www.jdoqocy.com/click-YOUR_PUBLISHER_ID-YOUR_AD_ID" + Environment.NewLine;

            emailComposeTask.Body = textQuote.Text + Environment.NewLine + Environment.NewLine + Environment.NewLine + strSecondaryText;

            emailComposeTask.Subject = "Christmas quotation by Christmas Quotes";

            emailComposeTask.Show();
        }

        private void btnSMS_Click(object sender, RoutedEventArgs e)
        {
            var smsComposeTask = new SmsComposeTask();
            // The author text already starts with a newline and a dash from loadNewQuote, so the
            // message shows the author on its own line after the quote.
            string smsbody = textQuote.Text + textQuoteAuthor.Text;
            smsComposeTask.Body = smsbody;
            smsComposeTask.Show();
        }

        private void btnFacebook_Click(object sender, RoutedEventArgs e)
        {
            stackShare.Visibility = Visibility.Collapsed;

            AppSettings appSettings = new AppSettings();
            m_fbPost = new FBWallPost(false);
            m_fbPost.TheMessage = textQuote.Text;
            // Case-insensitive substring test on the author text: "- Unknown" or "- Anonymous
            // Poet" gets the anonymous caption, while a named author gets "A quote by " plus the
            // whole author text, leading newline and dash included.
            if (textQuoteAuthor.Text.ToLower().IndexOf("anonymous") == -1 && textQuoteAuthor.Text.ToLower().IndexOf("unknown") == -1)
            {
                m_fbPost.TheCaption = "A quote by " + textQuoteAuthor.Text;
            }
            else
            {
                m_fbPost.TheCaption = " - anonymous quote";
            }
            m_fbPost.TheName = App.AppName;
            m_fbPost.TheLink = App.faceBookLink;
            m_fbPost.ThePictureLink = "http://www.callatro.com/quotes/ChristmasTree50x50.png";

            // An empty stored token shows the login prompt instead of posting.
            if (appSettings.FBAccessToken != "")
            {
                if (m_wcPostMessage == null)
                {
                    m_wcPostMessage = new WebClient();
                    m_wcPostMessage.UploadStringCompleted += new UploadStringCompletedEventHandler(m_wcPostMessage_UploadStringCompleted);
                }

                try
                {
                    // The upload finishes asynchronously in m_wcPostMessage_UploadStringCompleted;
                    // only an exception thrown while starting it, such as WebClient refusing a
                    // second upload while one is still running, reaches the catch below.
                    m_wcPostMessage.UploadStringAsync(FBUris.GetPostMessageUri(), "POST", m_fbPost.GetPostParameters(appSettings.FBAccessToken));
                }
                catch (Exception ex)
                {

                    // Clearing the token makes the next share attempt show the login prompt.
                    appSettings.FBAccessToken = "";
                    UpdateNotificationStack("Post to wall failed", ex.Message);
                }
            }
            else
            {
                txtFBText.Text = "You are not currently logged into your Facebook account. Login and then try again to post to Facebook.\n\nClick OK to login to Facebook account.";
                stackFacebookLogin.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs when the wall post finishes. Whatever the error message says, an error clears the
        /// stored token and shows the message text; a success only shows a confirmation.
        /// </summary>
        void m_wcPostMessage_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                AppSettings appSettings = new AppSettings();

                if (e.Error.Message.ToLower().IndexOf("notfound") != -1)
                {
                    UpdateNotificationStack("Post to wall failed. Please try again. Error message returned: ", e.Error.Message);

                    appSettings.FBAccessToken = "";
                }
                else
                {
                    UpdateNotificationStack("Post to wall failed. Please try again. Error message returned: ", e.Error.Message);
                    appSettings.FBAccessToken = "";
                }

                // Returning here keeps the success message from replacing the error.
                return;
            }

            try
            {
                UpdateNotificationStack("Quote posted to your FB wall!", "");
            }
            catch (Exception ex)
            {
                UpdateNotificationStack("Error handling post result", ex.Message);
            }
        }

        private void btnCloseShare_Click(object sender, RoutedEventArgs e)
        {
            if (stackShare.Visibility == Visibility.Visible)
            {
                stackShare.Visibility = Visibility.Collapsed;
            }
        }

        private void btnNotification_Click(object sender, RoutedEventArgs e)
        {
            txtNotificationText.Text = "";
            stackNotification.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Status and error are joined with no separator, so callers end the status with a space or
        /// colon when error text follows; the panel stays visible until the user dismisses it or
        /// presses back.
        /// </summary>
        private void UpdateNotificationStack(string strStatus, string strError)
        {
            txtNotificationText.Text = strStatus + strError;
            stackNotification.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Hides the login prompt and opens the Facebook login page; the post is not retried, so
        /// the user shares again after returning.
        /// </summary>
        private void btnFBOK_Click(object sender, RoutedEventArgs e)
        {
            stackFacebookLogin.Visibility = Visibility.Collapsed;

            var uri = new Uri("/FBPage.xaml", UriKind.Relative);
            NavigationService.Navigate(uri);
        }

        #endregion

        /// <summary>
        /// Copies the quote at sessionQuotes.currentQuoteIndex into the detail and author text
        /// blocks and requests a new ad. Callers must keep the index inside currentQuotes, as the
        /// previous and next handlers do. The index is turned into a string and parsed back; an
        /// int's ToString never returns null, so the lookup always runs.
        /// </summary>
        void loadNewQuote()
        {
            string strQuoteText = "";
            string strAuthor = "";

            string key;
            key = sessionQuotes.currentQuoteIndex.ToString();
            if (key != null)
            {
                strQuoteText = sessionQuotes.currentQuotes[Int32.Parse(key)].Quote;
                strAuthor = sessionQuotes.currentQuotes[Int32.Parse(key)].Author;
            }

            textQuoteDetail.Text = strQuoteText;
            // The leading newline and dash become part of the author text, and the SMS and
            // Facebook handlers reuse that text unchanged.
            textQuoteAuthor.Text = "\n" + "- " + strAuthor;
            textQuoteId.Visibility = Visibility.Collapsed;

            // Each quote change, including the first one on page load, requests a new ad.
            adControl1.RequestNextAd();
        }

        void appBarResetFBTokenButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Steps back one quote; at index 0 it shows a notice and leaves the index unchanged.
        /// </summary>
        void appBarPrevButton_Click(object sender, EventArgs e)
        {
            if (sessionQuotes.currentQuoteIndex > 0)
            {
                sessionQuotes.currentQuoteIndex--;
                loadNewQuote();
            }
            else
            {
                txtNotificationText.Text = "No previous quote";
                stackNotification.Visibility = Visibility.Visible;

            }
        }
        void appBarShareButton_Click(object sender, EventArgs e)
        {
            stackShare.Visibility = Visibility.Visible;
        }

        void appBarNextButton_Click(object sender, EventArgs e)
        {
            // With 5 quotes and index 4, 4 + 1 < 5 fails, so the index stays on the last quote and
            // the end notice appears instead.
            if ((sessionQuotes.currentQuoteIndex + 1) < sessionQuotes.currentQuotes.Count<Quotation>())
            {
                sessionQuotes.currentQuoteIndex++;
                loadNewQuote();
            }
            else
            {
                txtNotificationText.Text = "You have reached  the last of the Christmas quotes.";
                stackNotification.Visibility = Visibility.Visible;

            }
        }

        void appBarReviewButton_Click(object sender, EventArgs e)
        {
            // Opens the store review page for this app.
            var _mrsTask = new MarketplaceReviewTask();
            _mrsTask.Show();
        }

        void appBarOtherAppsButton_Click(object sender, EventArgs e)
        {
            var _mrTask =
                new Microsoft.Phone.Tasks.MarketplaceSearchTask()
                {
                    SearchTerms = "Callatro"
                };

            _mrTask.Show();
        }

        /// <summary>
        /// Hides the system tray, passes any stored birthday and gender to the ad control's
        /// targeting, then shows the current quote.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            SystemTray.IsVisible = false;

            var appSettings = new AppSettings();

            // Gender is read only inside this block, so a stored gender without a birthday is not
            // applied.
            if (appSettings.UserBirthday != null && appSettings.UserBirthday != "")
            {
                DateTime userBirthday;
                // A birthday that fails to parse skips the birth date but still lets gender be
                // applied below.
                bool tryDate = DateTime.TryParse(appSettings.UserBirthday.ToString(), out userBirthday);

                if (tryDate == true)
                {
                    int year = userBirthday.Year;

                    // Year and month go through a string round trip to become unsigned values.
                    BirthDate userbirth = new BirthDate(System.UInt32.Parse(year.ToString()), System.UInt32.Parse(userBirthday.Month.ToString()));
                    // A stored birthday of 1985-06-15 gives year 1985 and month 6; the day is not
                    // passed on.
                    AdControl.BirthDate = userbirth;
                }

                if (appSettings.UserGender != null && appSettings.UserGender != "")
                {
                    // The comparison ignores case, so "Male" and "MALE" both match; any other
                    // value leaves the ad gender untouched.
                    if (appSettings.UserGender.ToLowerInvariant() == "male" || appSettings.UserGender.ToLowerInvariant() == "female")
                    {
                        if (appSettings.UserGender.ToLowerInvariant() == "male")
                        {
                            AdControl.Gender = Microsoft.Advertising.Mobile.UI.Gender.Male;
                        }
                        else
                        {
                            AdControl.Gender = Microsoft.Advertising.Mobile.UI.Gender.Female;
                        }
                    }
                }
            }

            loadNewQuote();
        }

        /// <summary>
        /// Each press closes one overlay, checked in the order notification, share, Facebook login,
        /// and cancels the navigation; only when all three are hidden does back leave the page as
        /// usual.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (stackNotification.Visibility == Visibility.Visible)
            {
                stackNotification.Visibility = Visibility.Collapsed;
                e.Cancel = true;

                return;
            }
            if (stackShare.Visibility == Visibility.Visible)
            {
                stackShare.Visibility = Visibility.Collapsed;
                e.Cancel = true;

                return;
            }
            if (stackFacebookLogin.Visibility == Visibility.Visible)
            {
                stackFacebookLogin.Visibility = Visibility.Collapsed;
                e.Cancel = true;

                return;
            }

        }

        /// <summary>
        /// Reads every queued gesture when a manipulation ends. For a flick, Delta is its velocity
        /// in screen pixels per second, and a component past 250 in either direction changes the
        /// quote, with the same bounds and notices as the app bar buttons. Slower flicks, and
        /// flicks in orientations other than the three handled here, change nothing.
        /// </summary>
        private void PhoneApplicationPage_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample sample = TouchPanel.ReadGesture();

                if (sample.GestureType == GestureType.Flick)
                {
                    //check Orientation and then navigate to different quote based on gesture
                    if ((Application.Current.RootVisual as PhoneApplicationFrame).Orientation == PageOrientation.PortraitUp)
                    {
                        // In portrait, Delta.X = 400 goes to the previous quote, Delta.X = -400 to
                        // the next, and Delta.X = 120 does nothing.
                        if (sample.Delta.X > 250.0f)
                        {
                            //need to go to previous quote
                            if (sessionQuotes.currentQuoteIndex > 0)
                            {
                                sessionQuotes.currentQuoteIndex--;
                                loadNewQuote();
                            }
                            else
                            {
                                txtNotificationText.Text = "No previous quote";
                                stackNotification.Visibility = Visibility.Visible;
                            }
                        }
                        else if (sample.Delta.X < -250.0f)
                        {
                            if ((sessionQuotes.currentQuoteIndex + 1) < sessionQuotes.currentQuotes.Count<Quotation>())
                            {
                                sessionQuotes.currentQuoteIndex++;
                                loadNewQuote();
                            }
                            else
                            {
                                txtNotificationText.Text = "You have reached  the last of the Christmas quotes.";
                                stackNotification.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    else if ((Application.Current.RootVisual as PhoneApplicationFrame).Orientation == PageOrientation.LandscapeLeft)
                    {
                        //need to swap delta.x and delta.y since delta is relative to phone's screen orientation
                        if (sample.Delta.Y > 250.0f)
                        {
                            //need to go to previous quote
                            if (sessionQuotes.currentQuoteIndex > 0)
                            {
                                // In LandscapeLeft a positive Delta.Y past 250 goes back and a
                                // negative one goes forward; LandscapeRight below uses the
                                // opposite signs because the screen is turned the other way.
                                sessionQuotes.currentQuoteIndex--;
                                loadNewQuote();
                            }
                            else
                            {
                                txtNotificationText.Text = "No previous quote";
                                stackNotification.Visibility = Visibility.Visible;
                            }
                        }
                        else if (sample.Delta.Y < -250.0f)
                        {
                            if ((sessionQuotes.currentQuoteIndex + 1) < sessionQuotes.currentQuotes.Count<Quotation>())
                            {
                                sessionQuotes.currentQuoteIndex++;
                                loadNewQuote();
                            }
                            else
                            {
                                txtNotificationText.Text = "You have reached  the last of the Christmas quotes.";
                                stackNotification.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    else if ((Application.Current.RootVisual as PhoneApplicationFrame).Orientation == PageOrientation.LandscapeRight)
                    {
                        //need to swap delta.x and delta.y since delta is relative to phone's screen orientation
                        if (sample.Delta.Y < -250.0f)
                        {
                            //need to go to previous quote
                            if (sessionQuotes.currentQuoteIndex > 0)
                            {
                                sessionQuotes.currentQuoteIndex--;
                                loadNewQuote();
                            }
                            else
                            {
                                txtNotificationText.Text = "No previous quote";
                                stackNotification.Visibility = Visibility.Visible;
                            }
                        }
                        else if (sample.Delta.Y > 250.0f)
                        {
                            if ((sessionQuotes.currentQuoteIndex + 1) < sessionQuotes.currentQuotes.Count<Quotation>())
                            {
                                sessionQuotes.currentQuoteIndex++;
                                loadNewQuote();
                            }
                            else
                            {
                                txtNotificationText.Text = "You have reached  the last of the Christmas quotes.";
                                stackNotification.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            }
        }
    }
}
