using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using ChristmasQuotes.HelperClasses;
using Xunit;
using static ChristmasQuotes.Tests.QuoteTests;

namespace ChristmasQuotes.Tests
{
    /// <summary>
    /// The Facebook stand-in server on a free port of 127.0.0.1, with a profile file.
    /// </summary>
    public sealed class FacebookServer : IDisposable
    {
        private readonly Process m_server;

        public FacebookServer(string profile = null)
        {
            // Binding port 0 lets the system pick a free port; the listener is stopped again so
            // the server process can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            m_server = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(Phone.InstallFolder, "Facebook.dll"),
                port.ToString(), profile ?? Path.Combine(Phone.InstallFolder, "profile.json") }) { RedirectStandardOutput = true });
            // The server's first line says that it listens.
            m_server.StandardOutput.ReadLine();
        }

        public string Url { get; private set; }

        /// <summary>
        /// Stops the server and gives back what it printed.
        /// </summary>
        public string Stop()
        {
            // ReadToEnd returns only once the killed process has closed its output, so the whole
            // printout, with any posts the server logged, comes back.
            m_server.Kill();
            return m_server.StandardOutput.ReadToEnd();
        }

        public void Dispose()
        {
            if (!m_server.HasExited)
            {
                m_server.Kill();
            }
            m_server.Dispose();
        }
    }

    /// <summary>
    /// Logging into Facebook and posting a quote to the wall, against the Facebook stand-in.
    /// </summary>
    public class FacebookTests
    {
        /// <summary>
        /// With no token stored, share then facebook shows the login prompt, the first OK opens
        /// /FBPage.xaml reporting the login, and the second OK returns to the quote; screens 2 to 4
        /// below check these steps.
        /// </summary>
        private static readonly string[] s_logIn = { "appbar share", "tap facebook", "tap OK", "tap OK" };

        [Fact]
        public void LoggingInStoresTheTokenAndTheProfileAndGoesBackToTheQuote()
        {
            using (var facebook = new FacebookServer())
            {
                string output = Phone.RunWith(Phone.InstallFolder, Phone.NewStorage(), facebook.Url, s_logIn);
                string[] screens = Phone.Screens(output);

                Assert.Contains("You are not currently logged into your Facebook account.", screens[2]);
                Assert.StartsWith("/FBPage.xaml", screens[3]);
                Assert.Contains("You successfully logged into Facebook. Click OK to go back and post to Facebook again.", screens[3]);
                Assert.Equal(ShownQuote(screens[0]), ShownQuote(screens[4]));
                // The ad request is printed just before the /MainPage.xaml screen that follows the
                // login, with the gender and birth date that the profile gave.
                Assert.Contains("==\nad requested: YOUR_AD_UNIT_ID, gender Female, birth date 1985/12\n== /MainPage.xaml", output);
            }
        }

        [Fact]
        public void AfterARestartTheQuoteIsPostedToTheWall()
        {
            using (var facebook = new FacebookServer())
            {
                string storage = Phone.NewStorage();
                Phone.RunWith(Phone.InstallFolder, storage, facebook.Url, s_logIn);
                // This run uses the same storage, so the token from the first run is found, and
                // share then facebook posts at once with no login prompt.
                string[] screens = Phone.Screens(Phone.RunWith(Phone.InstallFolder, storage, facebook.Url, "appbar share", "tap facebook"));
                string[] quote = screens[0].Split('\n');

                Assert.Contains("Quote posted to your FB wall!", screens[2]);
                Assert.Contains("\nmessage: " + quote[1] + "\ncaption: A quote by \n" + quote[2] + "\nname: Christmas Quotes\n"
                    + "link: http://www.facebook.com/apps/application.php?id=YOUR_FACEBOOK_APP_ID\n"
                    + "picture: http://www.callatro.com/quotes/ChristmasTree50x50.png\n", facebook.Stop());
            }
        }

        [Fact]
        public void ARejectedPostSaysWhyAndForgetsTheToken()
        {
            string storage = Phone.NewStorage();
            using (var facebook = new FacebookServer())
            {
                Phone.RunWith(Phone.InstallFolder, storage, facebook.Url, s_logIn);
            }
            // A new server process serves the posting run. The 400 asserted below shows it rejects
            // the token stored in the first run, after which screens[5] shows the app asking to
            // log in again.
            using (var restarted = new FacebookServer())
            {
                string[] screens = Phone.Screens(Phone.RunWith(Phone.InstallFolder, storage, restarted.Url,
                    "appbar share", "tap facebook", "tap OK", "appbar share", "tap facebook"));

                Assert.Contains("Post to wall failed. Please try again. Error message returned: The remote server returned an error: (400) Bad Request.", screens[2]);
                Assert.Contains("You are not currently logged into your Facebook account.", screens[5]);
                Assert.DoesNotContain("wall post", restarted.Stop());
            }
        }

        [Fact]
        public void AProfileWithoutAHometownKeepsTheTokenTheBirthdayAndTheGender()
        {
            string profile = Path.GetTempFileName();
            File.WriteAllText(profile, "{\"id\":\"7\",\"name\":\"Ann\",\"birthday\":\"12/25/1985\",\"gender\":\"female\"}");
            using (var facebook = new FacebookServer(profile))
            {
                // The installed file holds one quote whose author is Unknown; the server's
                // printout shows its caption as " - anonymous quote".
                string output = Phone.RunWith(Phone.Install("<quotes><q id=\"1\"><d>Peace.</d><a>Unknown</a></q></quotes>"),
                    Phone.NewStorage(), facebook.Url, s_logIn.Concat(new[] { "appbar share", "tap facebook" }).ToArray());

                Assert.Contains("You successfully logged into Facebook.", output);
                Assert.Contains("==\nad requested: YOUR_AD_UNIT_ID, gender Female, birth date 1985/12\n", output);
                Assert.Contains("Quote posted to your FB wall!", output);
                Assert.Contains("\nmessage: Peace.\ncaption:  - anonymous quote\n", facebook.Stop());
            }
        }

        [Fact]
        public void TheServerReceivesEachFieldThatIsSetDecodedAndNoEmptyOne()
        {
            using (var facebook = new FacebookServer())
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                // Redirects are not followed, so the authorize reply's Location header can be
                // read. Its query is handed to access_token, whose reply starts with
                // access_token=, and the token runs up to the first &.
                Uri loggedIn = client.GetAsync(facebook.Url + "/oauth/authorize?redirect_uri=http://localhost/").Result.Headers.Location;
                string token = client.GetStringAsync(facebook.Url + "/oauth/access_token?" + loggedIn.Query.TrimStart('?')).Result
                    .Split('&')[0].Substring("access_token=".Length);
                // The message and link hold characters that a form body must escape, and the empty
                // name checks that an empty field is left out: the printout must end with the
                // decoded message and link and no name line.
                var post = new FBWallPost(false) { TheMessage = "Joy & peace = 100% + \"\u00fc\"", TheName = "", TheLink = "http://x/?a=1&b=2" };

                client.PostAsync(facebook.Url + "/me/feed", new StringContent(post.GetPostParameters(token))).Result.EnsureSuccessStatusCode();

                Assert.EndsWith("\nmessage: Joy & peace = 100% + \"\u00fc\"\nlink: http://x/?a=1&b=2\n", facebook.Stop());
            }
        }
    }
}
