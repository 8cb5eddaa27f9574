/*
 * Static session state shared across pages. App fills the quote list at launch and carries the
 * list and its index through deactivation and reactivation.
 */
using System.Collections.Generic;

namespace ChristmasQuotes
{
    public static class sessionQuotes
    {
        public static List<Quotation> currentQuotes { get; set; }
        public static int currentQuoteIndex { get; set; }
        public static List<Ad> ads { get; set; }
        public static int currentAdIndex { get; set; }

    }
}
