// Stand-in of the phone's XAML loader: builds the stand-in elements of a page's or App's XAML,
// which the build embeds in the app's assembly. Plain attribute values are set, event attributes
// are hooked to the root's own methods, children are added and names registered. Styles,
// resources, layout and attached properties are ignored: nothing is drawn.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace WindowsPhone
{
    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Reads the XAML that an address such as /MainPage.xaml or
        /// /ChristmasQuotes;component/MainPage.xaml names.
        /// </summary>
        internal static XElement Read(Assembly assembly, Uri address)
        {
            string path = address.OriginalString;
            int component = path.IndexOf(";component/");
            path = component == -1 ? path.TrimStart('/') : path.Substring(component + ";component/".Length);
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("No XAML at " + address.OriginalString);
                }
                return XDocument.Load(stream).Root;
            }
        }

        internal static string ClassOf(XElement xaml)
        {
            return (string)xaml.Attribute(X + "Class");
        }

        internal static void Load(object component, Uri address)
        {
            Fill(component, Read(component.GetType().Assembly, address), component);
        }

        private static void Fill(object target, XElement xaml, object root)
        {
            foreach (var attribute in xaml.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    (root as FrameworkElement)?.NameScope.Add(attribute.Value, target);
                    if (target is FrameworkElement element)
                    {
                        element.Name = attribute.Value;
                    }
                }
                else if (!attribute.IsNamespaceDeclaration && attribute.Name.Namespace == XNamespace.None
                    && !name.Contains('.') && !attribute.Value.StartsWith("{"))
                {
                    Set(target, name, attribute.Value, root);
                }
            }

            foreach (var child in xaml.Elements())
            {
                string name = child.Name.LocalName;
                // A property element that names no list property, such as Button.Content written
                // as an element, is dropped here, whereas the phone's loader sets that property
                // from it.
                if (name.Contains('.'))
                {
                    // A property element: only list properties, such as ApplicationLifetimeObjects.
                    var property = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1));
                    if (property?.GetValue(target) is IList list)
                    {
                        foreach (var item in child.Elements())
                        {
                            list.Add(Create(item, root));
                        }
                    }
                }
                else
                {
                    (target as UIElement)?.AddChild(Create(child, root));
                }
            }
        }

        private static object Create(XElement xaml, object root)
        {
            string ns = xaml.Name.NamespaceName;
            string[] namespaces = ns == Presentation
                ? new[] { "System.Windows.Controls", "System.Windows.Documents" }
                : new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] };
            Type type = namespaces.Select(n => typeof(XamlLoader).Assembly.GetType(n + "." + xaml.Name.LocalName))
                .First(t => t != null);
            object element = Activator.CreateInstance(type);
            Fill(element, xaml, root);
            return element;
        }

        private static void Set(object target, string name, string value, object root)
        {
            var handler = target.GetType().GetEvent(name);
            if (handler != null)
            {
                var method = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                handler.AddEventHandler(target, method.CreateDelegate(handler.EventHandlerType, root));
                return;
            }

            var property = target.GetType().GetProperty(name);
            if (property == null || !property.CanWrite)
            {
                return;
            }
            // Only enum, string, object and primitive properties are set here. Others, such as
            // brushes, margins or sizes, keep their defaults, whereas the phone's loader converts
            // them from the text.
            Type type = property.PropertyType;
            if (type.IsEnum)
            {
                property.SetValue(target, Enum.Parse(type, value));
            }
            else if (type == typeof(string) || type == typeof(object))
            {
                property.SetValue(target, value);
            }
            else if (type.IsPrimitive)
            {
                property.SetValue(target, Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            }
        }
    }
}
