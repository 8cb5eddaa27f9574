/*
 * Shows the message of an exception kept in a static field. The app's unhandled-exception handler
 * sets that field, marks the exception handled, then points the root frame at this page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace ChristmasQuotes
{
    public partial class ErrorPage : PhoneApplicationPage
    {
        public static Exception Exception;

        public ErrorPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Reads the static field, so it must be set before navigation reaches this page.
            textError.Text = "The app returned the following error:" + Environment.NewLine + ErrorPage.Exception.Message +  Environment.NewLine;


        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
