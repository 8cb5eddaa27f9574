// Stand-in of the Windows Phone SDK's Microsoft.Phone.Controls and Microsoft.Phone.Shell: only the
// types and members that the app's files call. The frame and its pages are driven by the phone
// stand-in (Device.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation
    {
        None,
        Portrait,
        Landscape,
        PortraitUp,
        PortraitDown,
        LandscapeLeft,
        LandscapeRight
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> m_backStack = new Stack<PhoneApplicationPage>();
        private readonly NavigationService m_navigationService;

        public PhoneApplicationFrame()
        {
            m_navigationService = new NavigationService(this);
            // The phone drives the frame that the app creates.
            Device.Frame = this;
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public PageOrientation Orientation { get; set; } = PageOrientation.PortraitUp;

        /// <summary>
        /// The current page's address; setting it navigates there.
        /// </summary>
        public Uri Source
        {
            get { return CurrentPage?.Source; }
            set { Navigate(value); }
        }

        internal PhoneApplicationPage CurrentPage => Content as PhoneApplicationPage;

        internal bool CanGoBack => m_backStack.Count > 0;

        internal void Navigate(Uri source)
        {
            var assembly = Application.Current.GetType().Assembly;
            Type type;
            try
            {
                type = assembly.GetType(XamlLoader.ClassOf(XamlLoader.Read(assembly, source)), true);
            }
            catch (Exception)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                throw;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.Source = source;
            if (CurrentPage != null)
            {
                m_backStack.Push(CurrentPage);
            }
            Show(page);
        }

        internal void GoBack()
        {
            Show(m_backStack.Pop());
        }

        /// <summary>
        /// The page being left gets no OnNavigatedFrom in this stub, unlike the SDK, which calls it
        /// on the old page before the new page's OnNavigatedTo.
        /// </summary>
        private void Show(PhoneApplicationPage page)
        {
            Content = page;
            page.NavigationService = m_navigationService;
            var args = new NavigationEventArgs(page.Source);
            Navigated?.Invoke(this, args);
            page.RaiseNavigatedTo(args);
            page.RaiseLoaded();
        }
    }

    public class PhoneApplicationPage : ContentControl
    {
        public ApplicationBar ApplicationBar { get; set; }

        public NavigationService NavigationService { get; internal set; }

        internal Uri Source { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        internal void RaiseNavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void RaiseManipulationCompleted()
        {
            ManipulationCompleted?.Invoke(this, new ManipulationCompletedEventArgs());
        }

        internal bool RaiseBackKeyPress()
        {
            var args = new CancelEventArgs();
            BackKeyPress?.Invoke(this, args);
            return args.Cancel;
        }
    }

    /// <summary>
    /// The phone's browser: loads a page asynchronously, following redirects, and raises
    /// LoadCompleted on the UI thread with the final address as the app would see it.
    /// </summary>
    public class WebBrowser : FrameworkElement
    {
        private string m_page = "";

        public Uri Source { get; private set; }

        public event EventHandler<NavigationEventArgs> LoadCompleted;

        public void Navigate(Uri uri)
        {
            Source = uri;
            SynchronizationContext uiThread = SynchronizationContext.Current;
            uiThread.OperationStarted();
            Task.Run(async () =>
            {
                // If a request throws, nothing is raised and LoadCompleted never comes, unlike the
                // SDK's browser, which raises NavigationFailed when a page can't be loaded.
                try
                {
                    using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                    {
                        HttpResponseMessage response = await client.GetAsync(Network.Map(uri));
                        while (response.Headers.Location != null)
                        {
                            uri = new Uri(uri, response.Headers.Location);
                            response = await client.GetAsync(Network.Map(uri));
                        }
                        string page = await response.Content.ReadAsStringAsync();
                        if (response.Content.Headers.ContentType?.MediaType == "text/plain")
                        {
                            page = "<html><body><pre>" + page.Replace("&", "&amp;") + "</pre></body></html>";
                        }
                        uiThread.Post(state =>
                        {
                            Source = uri;
                            m_page = page;
                            LoadCompleted?.Invoke(this, new NavigationEventArgs(uri));
                        }, null);
                    }
                }
                finally
                {
                    uiThread.OperationCompleted();
                }
            });
        }

        /// <summary>
        /// The page as the browser holds it.
        /// </summary>
        public string SaveToString()
        {
            return m_page;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        /// <summary>
        /// Any number of buttons can be added here, unlike the SDK, whose application bar throws
        /// when a fifth icon button is added.
        /// </summary>
        public List<ApplicationBarIconButton> Buttons { get; } = new List<ApplicationBarIconButton>();
        public List<ApplicationBarMenuItem> MenuItems { get; } = new List<ApplicationBarMenuItem>();
        /// <summary>
        /// IsMenuEnabled and IsVisible start false and Opacity starts at 0 here, unlike the SDK,
        /// where a new application bar is visible, has its menu enabled and is opaque.
        /// </summary>
        public bool IsMenuEnabled { get; set; }
        public bool IsVisible { get; set; }
        public double Opacity { get; set; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
        }

        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        /// <summary>
        /// Setting it has no effect in this stub, while on the phone it shows or hides the system
        /// tray.
        /// </summary>
        public static bool IsVisible { get; set; }
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseActivated()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        internal void RaiseDeactivated()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }

        internal void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }
}
