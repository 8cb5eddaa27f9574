using Xunit;
using static ChristmasQuotes.Tests.QuoteTests;

namespace ChristmasQuotes.Tests
{
    /// <summary>
    /// The phone's other jobs: sharing, the marketplace, flicks, the back key, leaving and
    /// resuming, and the error page, driven through the phone stand-in.
    /// </summary>
    public class PhoneTests
    {
        [Fact]
        public void ShareShowsTheShareButtonsAndCloseHidesThem()
        {
            string[] screens = Phone.Screens(Phone.Run(Phone.NewStorage(), "appbar share", "tap close"));

            Assert.Contains("[email]\n[sms]\n[facebook]\n[close]\n", screens[1]);
            Assert.DoesNotContain("[email]", screens[2]);
        }

        [Fact]
        public void EmailOpensTheComposerWithTheQuoteAndTheStoreLine()
        {
            string output = Phone.Run(Phone.NewStorage(), "appbar share", "tap email");

            Assert.Contains("email composer: To: \nSubject: Christmas quotation by Christmas Quotes\nBody: "
                + ShownQuote(Phone.Screens(output)[0]) + "\n\n\nChristmas Gifts for everyone at the Discovery Store: "
                + "http://www.jdoqocy.com/click-YOUR_PUBLISHER_ID-YOUR_AD_ID\n\n", output);
        }

        [Fact]
        public void SmsOpensTheComposerWithTheQuoteAndTheAuthorLine()
        {
            string output = Phone.Run(Phone.NewStorage(), "appbar share", "tap sms");
            string[] lines = Phone.Screens(output)[0].Split('\n');

            // lines[1] and lines[2] of the launch screen are the quote and its "- author" line,
            // and the SMS body is exactly those two lines.
            Assert.Contains("sms composer: " + lines[1] + "\n" + lines[2] + "\n", output);
        }

        [Fact]
        public void ReviewAndOtherAppsOpenTheMarketplace()
        {
            string output = Phone.Run(Phone.NewStorage(), "appbar review app", "appbar other apps");

            Assert.Contains("marketplace: review of ChristmasQuotes\n", output);
            Assert.Contains("marketplace search: Callatro\n", output);
        }

        /// <summary>
        /// Past 250 the flick moves, at 250 it does not, and only along the axis that the
        /// orientation gives; back at the first quote, the message.
        /// </summary>
        [Theory]
        [InlineData("PortraitUp", "251 0", "-250 0", "-251 0", "0 -400")]
        [InlineData("LandscapeLeft", "0 251", "0 -250", "0 -251", "-400 0")]
        [InlineData("LandscapeRight", "0 -251", "0 250", "0 251", "-400 0")]
        public void FlicksPastTheThresholdMoveThroughTheQuotes(string orientation, string back, string slowForward, string forward, string across)
        {
            // Traced for PortraitUp: 251 0 goes back, so at the first quote screens[2] shows the
            // message. After OK, -250 0 leaves the quote and -251 0 goes forward. Then 0 -400 lies
            // across the axis and leaves it, and 251 0 returns to the first quote.
            string[] screens = Phone.Screens(Phone.Run(Phone.NewStorage(), "rotate " + orientation,
                "flick " + back, "tap OK", "flick " + slowForward, "flick " + forward, "flick " + across, "flick " + back));

            string first = ShownQuote(screens[0]);
            Assert.Contains("No previous quote", screens[2]);
            Assert.Equal(first, ShownQuote(screens[4]));
            string second = ShownQuote(screens[5]);
            Assert.NotEqual(first, second);
            Assert.Equal(second, ShownQuote(screens[6]));
            Assert.Equal(first, ShownQuote(screens[7]));
        }

        [Fact]
        public void BackClosesTheNotificationThenTheShareButtonsThenTheLoginPromptThenLeaves()
        {
            // Screen 2 shows the login prompt, 3 the share buttons over it and 4 the message. Each
            // back then removes one layer: the message, then the share buttons, then the prompt,
            // and the fourth back closes the app.
            string output = Phone.Run(Phone.NewStorage(),
                "appbar share", "tap facebook", "appbar share", "appbar previous", "back", "back", "back", "back");
            string[] screens = Phone.Screens(output);

            Assert.Contains("No previous quote", screens[4]);
            Assert.DoesNotContain("No previous quote", screens[5]);
            Assert.Contains("[close]\nYou are not currently logged in", screens[5]);
            Assert.DoesNotContain("[email]", screens[6]);
            Assert.Contains("You are not currently logged in", screens[6]);
            Assert.DoesNotContain("You are not currently logged in", screens[7]);
            Assert.EndsWith("==\nThe app closed.\n", output);
        }

        [Fact]
        public void DeactivateKeepsTheQuotesAndThePositionForTheNextStartOnly()
        {
            string storage = Phone.NewStorage();
            string[] left = Phone.Screens(Phone.Run(storage, "appbar next", "appbar next", "deactivate"));
            string[] resumed = Phone.Screens(Phone.Run(storage, "appbar previous", "appbar next"));
            string[] launched = Phone.Screens(Phone.Run(storage, "appbar previous"));

            // The second run resumes at the quote that the first run showed last, then steps back
            // and forth from there. The third run starts fresh at the first quote, so previous
            // gives the message.
            Assert.Equal(ShownQuote(left[2]), ShownQuote(resumed[0]));
            Assert.Equal(ShownQuote(left[1]), ShownQuote(resumed[1]));
            Assert.Equal(ShownQuote(left[2]), ShownQuote(resumed[2]));
            Assert.Contains("No previous quote", launched[1]);
        }

        [Fact]
        public void AnErrorOpensTheErrorPageWithItsMessage()
        {
            // No commands are given, so only quit is typed; with an empty quotes file the launch
            // itself fails with the index error.
            string screen = Phone.Screens(Phone.RunWith(Phone.Install("<quotes></quotes>"), Phone.NewStorage(), null))[0];

            Assert.StartsWith("/ErrorPage.xaml ==\nCHRISTMAS QUOTES\nerror\nThe app returned the following error:\nIndex was out of range.", screen);
        }
    }
}
