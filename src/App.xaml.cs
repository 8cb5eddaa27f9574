using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;




namespace ChristmasQuotes
{
    public partial class App : Application
    {
        public const String faceBookLink = "http://www.facebook.com/apps/application.php?id=YOUR_FACEBOOK_APP_ID";
        public const String logoSmall = "http://www.quotes-app.example/quotes/ChristmasTree50x50.png";
        public const String AppName = "Christmas Quotes";

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions
            UnhandledException += Application_UnhandledException;

            // Show graphics profiling information while debugging
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
        }

        /// <summary>
        /// This method is called when the application is finished launching.
        /// </summary>
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            //log to deploy version
            AdControl.TestMode = false;

            //save 123 daily quotes into RAM
            Int32 dailyQuotes = 123;
            List<Quotation> dailyQuotesList = new List<Quotation>();
            Uri fileUri = new Uri("ChristmasQuotes.xml", UriKind.Relative);
            String filePath = fileUri.ToString();

            //randomize the quotes
            Random rnd = new Random();
            Int32[] numbers = new Int32[dailyQuotes];
            for (Int32 i = 0; i < numbers.Length; ++i)
            {
                numbers[i] = rnd.Next(1, dailyQuotes);
            }

            // Each quote gets a random Guid as its sort key, which shuffles the whole file. Take
            // then keeps the first 123, or all of them if the file has fewer.
            var quotes =
                from quote in Utilities.SimpleStreamAxis(filePath, "q")
                orderby Guid.NewGuid()
                select new Quotation
                {
                    // Each q element needs d and a children and an id attribute. If one is
                    // missing, a NullReferenceException is thrown when the loop below runs the
                    // query.
                    Quote = quote.Element("d").Value,
                    QuoteId = (quote.Attribute("id").Value),
                    Author = quote.Element("a").Value
                };

            IEnumerable<Quotation> result = quotes.Take(dailyQuotes);
            foreach (var quote in result)
            {
                dailyQuotesList.Add(quote);
            }

            // The list lives only in memory. Application_Deactivated copies it into the service
            // state so it can be restored after tombstoning.
            sessionQuotes.currentQuotes = dailyQuotesList;
        }

        /// <summary>
        /// This code will run when the application is activated (is in RAM), whether first launch
        /// or resuming from being tombstoned. If restoring from tombstoned state restore session data
        /// from the page state dictionary. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Both keys are removed after reading. The Add calls in Application_Deactivated throw
            // if a key is already present.
            if (PhoneApplicationService.Current.State.ContainsKey("currentQuotes"))
            {
                // "as" yields null if the stored object is not a List<Quotation>.
                sessionQuotes.currentQuotes =
                    PhoneApplicationService.Current.State["currentQuotes"]
                    as List<Quotation>;
                PhoneApplicationService.Current.State.Remove("currentQuotes");
            }

            if (PhoneApplicationService.Current.State.ContainsKey("currentQuoteIndex"))
            {
                // The index was stored as an int, so the ToString and Parse round trip gives back
                // the same number.
                sessionQuotes.currentQuoteIndex =
                  int.Parse(PhoneApplicationService.Current.State["currentQuoteIndex"].ToString());
                PhoneApplicationService.Current.State.Remove("currentQuoteIndex");
            }

        }

        /// <summary>
        /// For tombstoning, whether the user is deliberately closing the app or navigates away to 
        /// a another app, save state to the page state dictionary. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Add needs these keys to be absent. Application_Activated removes them on each
            // resume.
            PhoneApplicationService.Current.State.Add("currentQuotes",
                            sessionQuotes.currentQuotes);


            PhoneApplicationService.Current.State.Add("currentQuoteIndex",
                                sessionQuotes.currentQuoteIndex);

        }

        /// <summary>
        /// Code to execute when the application is closing (eg, user hit Back)
        /// 
        /// Use this code to save settings from the page state dictionary  for the next time
        /// the app runs and to perform any clean up routines. This code will run every time a person
        /// switches away from the app. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
            // Marking the exception handled keeps the app running, so the error page is shown
            // instead of the app closing.
            e.Handled = true;
            // This must be set before navigating, because ErrorPage reads it in OnNavigatedTo.
            ErrorPage.Exception = e.ExceptionObject;
            RootFrame.Source =
                new Uri("/ErrorPage.xaml", UriKind.Relative);

        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // RootVisual is assigned on the first navigation, which keeps the splash screen up
            // until then.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
