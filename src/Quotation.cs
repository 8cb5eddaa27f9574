/*
 * Holds one quote, parsed at launch from its id, text and author.
 */
using System;

namespace ChristmasQuotes
{
    public class Quotation
    {
        public String QuoteId { get; set; }
        public String Quote { get; set; }
        public String Author { get; set; }

    }
}
