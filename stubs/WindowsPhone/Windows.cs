// Stand-in of Silverlight's System.Windows for the phone stand-in: only the types and members
// that the app's files call. Nothing is drawn; the phone prints the visible elements as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using WindowsPhone;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        /// <summary>
        /// The lifetime objects of App.xaml, PhoneApplicationService among them.
        /// </summary>
        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Builds the component's elements from its XAML, as the generated InitializeComponent asks.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal bool RaiseUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        /// <summary>
        /// Setting this only stores the flag here, whereas on the phone it shows the frame-rate
        /// counters over the app.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }

        /// <summary>
        /// The elements that the phone's screen walks into.
        /// </summary>
        internal virtual IEnumerable<UIElement> VisualChildren => Enumerable.Empty<UIElement>();

        /// <summary>
        /// Takes a content child of the XAML.
        /// </summary>
        internal virtual void AddChild(object child)
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> NameScope = new Dictionary<string, object>();

        public string Name { get; set; }

        public event EventHandler<RoutedEventArgs> Loaded;

        public object FindName(string name)
        {
            return NameScope.TryGetValue(name, out object element) ? element : null;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }
}

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();

        internal override IEnumerable<UIElement> VisualChildren => Children;

        internal override void AddChild(object child)
        {
            Children.Add((UIElement)child);
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }

        internal override IEnumerable<UIElement> VisualChildren =>
            Content is UIElement element ? new[] { element } : Enumerable.Empty<UIElement>();

        internal override void AddChild(object child)
        {
            Content = child;
        }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class Button : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class TextBlock : FrameworkElement
    {
        private string m_text = "";

        public List<Run> Inlines { get; } = new List<Run>();

        /// <summary>
        /// The text of the Run children when there are any, else the text set.
        /// </summary>
        public string Text
        {
            get { return Inlines.Count > 0 ? string.Concat(Inlines.Select(run => run.Text)) : m_text; }
            set { Inlines.Clear(); m_text = value; }
        }

        internal override void AddChild(object child)
        {
            Inlines.Add((Run)child);
        }
    }

    public class TextBox : FrameworkElement
    {
        public string Text { get; set; } = "";
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
        public string Text { get; set; } = "";
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame m_frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            m_frame = frame;
        }

        /// <summary>
        /// Returns true every time here, even where Silverlight would report false for a navigation
        /// that does not start.
        /// </summary>
        public bool Navigate(Uri source)
        {
            m_frame.Navigate(source);
            return true;
        }

        public void GoBack()
        {
            m_frame.GoBack();
        }
    }
}

namespace System.Windows.Input
{
    public class ManipulationCompletedEventArgs : EventArgs
    {
    }
}

// Namespaces that the app's files name in a using but take nothing from.
namespace System.Windows.Ink { }
namespace System.Windows.Media.Animation { }
namespace System.Windows.Resources { }
namespace System.Windows.Threading { }
namespace Microsoft.Phone.Net.NetworkInformation { }
