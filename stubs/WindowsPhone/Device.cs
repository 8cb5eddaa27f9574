// Stand-in of the phone itself: starts the app from its install folder, drives its frame, runs
// its UI thread, prints the current page as text after each command and reads the user's
// commands, one a line, from standard input: tap NAME-OR-CONTENT, appbar TEXT, flick DX DY,
// rotate ORIENTATION, back, deactivate, quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Numerics;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Input.Touch;

namespace WindowsPhone
{
    internal static class Device
    {
        internal static PhoneApplicationFrame Frame;
        private static readonly UiThread s_uiThread = new UiThread();

        private static void Main()
        {
            // The install folder is the working directory, as on the phone.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            SynchronizationContext.SetSynchronizationContext(s_uiThread);

            Type app = typeof(Device).Assembly.GetTypes().First(type => type.IsSubclassOf(typeof(Application)));
            Network.Start();
            Run(() => Activator.CreateInstance(app));
            string page;
            if (File.Exists(TombstonePath))
            {
                // Resuming a tombstoned app: its State and page come back, and the file goes.
                XElement tombstone = XElement.Load(TombstonePath);
                File.Delete(TombstonePath);
                foreach (XElement entry in tombstone.Elements("Entry"))
                {
                    var serializer = new DataContractSerializer(Type.GetType((string)entry.Attribute("Type")));
                    PhoneApplicationService.Current.State[(string)entry.Attribute("Key")] = serializer.ReadObject(entry.Elements().First().CreateReader());
                }
                page = (string)tombstone.Attribute("Page");
                Run(() => PhoneApplicationService.Current.RaiseActivated());
            }
            else
            {
                page = "/" + (string)XDocument.Load(Path.Combine("Properties", "WMAppManifest.xml"))
                    .Descendants().First(task => task.Name.LocalName == "DefaultTask").Attribute("NavigationPage");
                Run(() => PhoneApplicationService.Current.RaiseLaunching());
            }
            Run(() => Frame.Navigate(new Uri(page, UriKind.Relative)));
            Settle();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 2);
                string argument = words.Length > 1 ? words[1].Trim() : "";
                switch (words[0])
                {
                    case "tap":
                        Run(() => Tap(argument));
                        break;
                    case "appbar":
                        Run(() => AppBar(argument));
                        break;
                    case "flick":
                        Run(() => Flick(argument));
                        break;
                    case "rotate":
                        Frame.Orientation = Enum.Parse<PageOrientation>(argument);
                        break;
                    case "back":
                        Run(Back);
                        break;
                    case "deactivate":
                        Run(Deactivate);
                        break;
                    case "quit":
                        return;
                    case "":
                        continue;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        continue;
                }
                Settle();
            }
        }

        /// <summary>
        /// Runs the app's code; an exception goes to Application.UnhandledException, and the app
        /// ends unless a handler marks it handled.
        /// </summary>
        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                if (Application.Current == null || !Application.Current.RaiseUnhandledException(exception))
                {
                    Console.WriteLine("The app ended on an unhandled exception: " + exception);
                    Environment.Exit(1);
                }
            }
        }

        private static void Settle()
        {
            s_uiThread.RunQueued(TimeSpan.FromSeconds(30));
            Print();
        }

        private static IEnumerable<UIElement> Visible(UIElement element)
        {
            if (element == null || element.Visibility == Visibility.Collapsed)
            {
                return Enumerable.Empty<UIElement>();
            }
            return new[] { element }.Concat(element.VisualChildren.SelectMany(Visible));
        }

        private static void Print()
        {
            PhoneApplicationPage page = Frame.CurrentPage;
            Console.WriteLine("== " + Frame.Source + " ==");
            foreach (UIElement element in Visible(page))
            {
                string text = element is TextBlock textBlock ? textBlock.Text
                    : element is TextBox textBox ? textBox.Text
                    : element is Button button ? "[" + button.Content + "]"
                    : element is WebBrowser browser ? "browser: " + browser.Source
                    : "";
                if (text.Trim() != "")
                {
                    Console.WriteLine(text.Trim('\n'));
                }
            }
            if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
            {
                Console.WriteLine("appbar: " + string.Join(" | ", page.ApplicationBar.Buttons.Select(item => item.Text)));
                Console.WriteLine("menu: " + string.Join(" | ", page.ApplicationBar.MenuItems.Select(item => item.Text)));
            }
            Console.WriteLine("==");
        }

        private static void Tap(string name)
        {
            Button button = Visible(Frame.CurrentPage).OfType<Button>()
                .FirstOrDefault(element => element.Name == name || element.Content as string == name);
            if (button == null)
            {
                Console.WriteLine("nothing to tap: " + name);
                return;
            }
            button.RaiseClick();
        }

        private static void AppBar(string text)
        {
            var bar = Frame.CurrentPage.ApplicationBar;
            ApplicationBarMenuItem item = bar?.Buttons.Concat(bar.MenuItems).FirstOrDefault(candidate => candidate.Text == text);
            if (item == null)
            {
                Console.WriteLine("no app bar item: " + text);
                return;
            }
            item.RaiseClick();
        }

        /// <summary>
        /// A flick with that delta: the gesture is queued on the touch panel, then the page's
        /// manipulation ends.
        /// </summary>
        private static void Flick(string delta)
        {
            float[] xy = delta.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
            TouchPanel.Gestures.Enqueue(new GestureSample { GestureType = GestureType.Flick, Delta = new Vector2(xy[0], xy[1]) });
            Frame.CurrentPage.RaiseManipulationCompleted();
        }

        private static string TombstonePath => Path.Combine(IsolatedStorageSettings.Folder, "Tombstone.xml");

        /// <summary>
        /// Leaving the app: Deactivated, then its State and current page are kept in the phone's
        /// storage for the next start, and the app ends.
        /// </summary>
        private static void Deactivate()
        {
            PhoneApplicationService.Current.RaiseDeactivated();
            var tombstone = new XElement("Tombstone", new XAttribute("Page", Frame.Source));
            foreach (var entry in PhoneApplicationService.Current.State)
            {
                var value = new XDocument();
                using (var writer = value.CreateWriter())
                {
                    new DataContractSerializer(entry.Value.GetType()).WriteObject(writer, entry.Value);
                }
                tombstone.Add(new XElement("Entry", new XAttribute("Key", entry.Key),
                    new XAttribute("Type", entry.Value.GetType().AssemblyQualifiedName), value.Root));
            }
            Directory.CreateDirectory(IsolatedStorageSettings.Folder);
            tombstone.Save(TombstonePath);
            Console.WriteLine("The app was deactivated.");
            Environment.Exit(0);
        }

        /// <summary>
        /// The back key: unless the page cancels it, goes back a page, or on the first page
        /// closes the app.
        /// </summary>
        private static void Back()
        {
            if (Frame.CurrentPage.RaiseBackKeyPress())
            {
                return;
            }
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
                return;
            }
            Run(() => PhoneApplicationService.Current.RaiseClosing());
            Console.WriteLine("The app closed.");
            Environment.Exit(0);
        }
    }

    /// <summary>
    /// The UI thread's queue: completions of asynchronous operations are posted here and run by
    /// the phone after each command, until none is outstanding or the time bound is reached.
    /// </summary>
    internal sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
        private int m_outstanding;

        public override void Post(SendOrPostCallback callback, object state)
        {
            m_queue.Add(() => callback(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref m_outstanding);
        }

        public override void OperationCompleted()
        {
            // Wakes the phone when the last operation ends without posting its completion.
            if (Interlocked.Decrement(ref m_outstanding) == 0)
            {
                m_queue.Add(() => { });
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        internal void RunQueued(TimeSpan bound)
        {
            DateTime deadline = DateTime.UtcNow + bound;
            while (true)
            {
                TimeSpan wait = m_outstanding > 0 && DateTime.UtcNow < deadline ? deadline - DateTime.UtcNow : TimeSpan.Zero;
                if (m_queue.TryTake(out Action work, wait))
                {
                    Device.Run(work);
                }
                else if (m_outstanding == 0 || DateTime.UtcNow >= deadline)
                {
                    return;
                }
            }
        }
    }
}
