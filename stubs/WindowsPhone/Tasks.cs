// Stand-in of the phone SDK's choosers and marketplace tasks, its ad control and XNA's touch panel:
// only the types and members that the app's files call. A task's Show() prints what the phone
// would open; no ad server is asked.
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows;

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("email composer: To: " + To + Environment.NewLine + "Subject: " + Subject + Environment.NewLine + "Body: " + Body);
        }
    }

    public class SmsComposeTask
    {
        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("sms composer: " + Body);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("marketplace: review of " + AppDomain.CurrentDomain.FriendlyName);
        }
    }

    public class MarketplaceSearchTask
    {
        public string SearchTerms { get; set; }

        public void Show()
        {
            Console.WriteLine("marketplace search: " + SearchTerms);
        }
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    public class BirthDate
    {
        public BirthDate(uint year, uint month)
        {
            Year = year;
            Month = month;
        }

        public uint Year { get; private set; }
        public uint Month { get; private set; }
    }

    public class AdControl : FrameworkElement
    {
        public static bool TestMode { get; set; }
        public static Gender Gender { get; set; }
        public static BirthDate BirthDate { get; set; }

        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }

        public void RequestNextAd()
        {
            Console.WriteLine("ad requested: " + AdUnitId
                + (Gender != Gender.Unknown ? ", gender " + Gender : "")
                + (BirthDate != null ? ", birth date " + BirthDate.Year + "/" + BirthDate.Month : ""));
        }
    }
}

namespace Microsoft.Xna.Framework.Input.Touch
{
    [Flags]
    public enum GestureType
    {
        None = 0,
        Tap = 1,
        Flick = 128
    }

    public struct GestureSample
    {
        public GestureType GestureType { get; set; }
        public Vector2 Delta { get; set; }
    }

    public static class TouchPanel
    {
        internal static readonly Queue<GestureSample> Gestures = new Queue<GestureSample>();

        public static GestureType EnabledGestures { get; set; }

        public static bool IsGestureAvailable => Gestures.Count > 0;

        public static GestureSample ReadGesture()
        {
            // EnabledGestures is never read: every queued sample comes back, while XNA reports
            // only the enabled gesture types.
            return Gestures.Dequeue();
        }
    }
}
