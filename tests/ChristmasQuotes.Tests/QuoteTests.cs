using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ChristmasQuotes.Tests
{
    /// <summary>
    /// Launching, next and previous, driven through the phone stand-in.
    /// </summary>
    public class QuoteTests
    {
        private static readonly XElement[] s_quotes =
            XDocument.Load(Path.Combine(Phone.InstallFolder, "ChristmasQuotes.xml")).Descendants("q").ToArray();

        /// <summary>
        /// The quote a screen shows, checked to be one of the file's with "- author" under it.
        /// </summary>
        internal static string ShownQuote(string screen)
        {
            string[] lines = screen.Split('\n');
            // Single throws unless exactly one quote in the file has this text, so a screen
            // showing no quote, or text that two quotes share, fails here.
            XElement quote = s_quotes.Single(q => q.Element("d").Value == lines[1]);
            Assert.Equal("- " + quote.Element("a").Value, lines[2]);
            return lines[1];
        }

        [Fact]
        public void LaunchShowsAQuoteWithItsAuthorAndTheAppBar()
        {
            string screen = Phone.Screens(Phone.Run(Phone.NewStorage()))[0];

            ShownQuote(screen);
            Assert.Contains("appbar: previous | share | next\nmenu: review app | other apps", screen);
        }

        [Fact]
        public void NextGoesThroughEveryQuoteThenSaysItIsTheLast()
        {
            // With N quotes, N nexts give N + 1 screens. The first N show every quote once, and
            // the last next, already at the last quote, shows the message over that same quote.
            string[] screens = Phone.Screens(Phone.Run(Phone.NewStorage(),
                Enumerable.Repeat("appbar next", s_quotes.Length).ToArray()));

            var shown = screens.Take(s_quotes.Length).Select(ShownQuote).ToList();
            Assert.Equal(s_quotes.Length, shown.Distinct().Count());
            Assert.Contains("You have reached  the last of the Christmas quotes.\n[OK]", screens.Last());
            Assert.Equal(shown.Last(), ShownQuote(screens.Last()));
        }

        [Fact]
        public void PreviousStopsAtTheFirstQuoteAndStepsBack()
        {
            string[] screens = Phone.Screens(Phone.Run(Phone.NewStorage(),
                "appbar previous", "tap OK", "appbar next", "appbar previous"));

            string first = ShownQuote(screens[0]);
            Assert.Contains("No previous quote\n[OK]", screens[1]);
            Assert.DoesNotContain("No previous quote", screens[2]);
            Assert.NotEqual(first, ShownQuote(screens[3]));
            Assert.Equal(first, ShownQuote(screens[4]));
        }

        [Fact]
        public void SimpleStreamAxisReadsAQuoteThatDirectlyFollowsAnother()
        {
            string file = Path.GetTempFileName();
            // Quote 2 begins right where quote 1 ends, which is the case this test covers.
            File.WriteAllText(file, "<quotes><q id=\"1\"><d>A</d></q><q id=\"2\"><d>B</d></q><q id=\"3\"><d>C</d></q></quotes>");

            var ids = Utilities.SimpleStreamAxis(file, "q").Select(q => q.Attribute("id").Value);

            Assert.Equal(new[] { "1", "2", "3" }, ids);
        }
    }
}
