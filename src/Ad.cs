/*
 * Holds one advertisement as a link string paired with an image string.
 */
using System;

namespace ChristmasQuotes
{
    public class Ad
    {
        public String AdLink { get; set; }
        public String AdImage { get; set; }

    }
}
